/*
 * Pools AudioSource players for SFXBase, all added to the container's GameObject. Each source
 * starts muted according to the ambient or SFX setting for its type, set mutes or unmutes a whole
 * type, and setSpeed rescales pitch. Changing the SFX or ambient setting also saves it through an
 * AudioConfig on the same object when one is present.
 */
using UnityEngine;
using System;

namespace EvtaDor.Effects
{
    public sealed class SFXAudioSys : SFXBase<AudioSource> 
    {

        public SWFShared SWFShared;

        protected override void Awake()
        {
            base.Awake();

            SWFShared = new SWFShared();

            // The scene's AudioListener is placed on the container during Awake.
            container.gameObject.AddComponent<AudioListener>();
        }

        protected override void set(bool on, BaseType astype)
        {

            var list = TList[(byte)astype];
            for (byte i = 0; i < list.Count; i++)
            {
                // Muting keeps sources playing silently instead of stopping them.
                list[i].mute = !on;
            }
        }

        protected override void setSpeed(byte newSpeed, BaseType astype)
        {

            var list = TList[(byte)astype];
            for (int i = list.Count; i-- > 0;)
            {

                // Example: pitch 1 at speed 1 becomes 2 at newSpeed 2; in Unity, pitch also
                // changes playback rate.
                var newto = list[i].pitch / speed;
                list[i].pitch = newto * newSpeed;


            }
        }
       
        protected override AudioSource createT(BaseType asType, bool loop)
        {
           
            // Sources are components on the shared container object, not separate child objects.
            AudioSource a = container.gameObject.AddComponent<AudioSource>();          
            a.playOnAwake = false;
            a.loop = loop;
            // Ambient sources follow isAmbientOn; Looping and OneShoot sources follow isSFXOn.
            a.mute = asType == BaseType.Ambient ? !isAmbientOn() : !isSFXOn();
            
            return a;
        }

        protected override void getProps(BaseType psType, out int count, out bool loop)
        {
            switch (psType)
            {
                case BaseType.Ambient:
                    count = 1;
                    loop = true;
                    break;
                case BaseType.Looping:
                    count = 3; 
                    loop = true;
                    break;
                case BaseType.OneShoot:
                    count = 6;
                    loop = false;
                    break;
                default:
                    throw new NotImplementedException();

            }
        }

        public override void setSFXOn(bool on)
        {
            // The base setting changes first, so the saved value reflects the new state.
            base.setSFXOn(on);
            var config = GetComponent<AudioConfig>();
            if (config != null)
            {
                config.saveSFX();
            }

        }

        public override void setAmbientOn(bool on)
        {
            base.setAmbientOn(on);
            var config = GetComponent<AudioConfig>();
            if (config != null)
            {
                config.saveAmbient();
            }
        }
      
    }
}
