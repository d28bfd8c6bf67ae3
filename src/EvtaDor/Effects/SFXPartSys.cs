/*
 * Pools ParticleSystem players for SFXBase, each on its own child of the container. Activating and
 * deactivating those children is how set, onInit and onFree turn players on and off. setSpeed
 * rescales playbackSpeed by the ratio of new to current speed, and getProps fixes one ambient
 * player and five each of looping and one-shot players.
 */
using UnityEngine;

namespace EvtaDor.Effects
{
    public sealed class SFXPartSys : SFXBase<ParticleSystem> 
    {

        protected override void set(bool on, BaseType astype)
        {
            var list = TList[(byte)astype];
            for (byte i = 0; i < list.Count; i++)
            {
                // Deactivating the object hides every particle of the type, including ones already
                // emitted.
                list[i].gameObject.SetActive(on);
            }
        }

        protected override void setSpeed(byte newSpeed, BaseType astype)
        {
            var list = TList[(byte)astype];
            for (int i = list.Count; i-- > 0;)
            {
                
                // Example: playbackSpeed 0.5 at speed 1 becomes 1.5 at newSpeed 3.
                var newto = list[i].playbackSpeed / speed;
                list[i].playbackSpeed = newto * newSpeed;


            }
        }


        protected override ParticleSystem createT(BaseType asType, bool loop)
        {

            GameObject go = new GameObject();
            go.transform.SetParent(container);
            // The object is inactive before the ParticleSystem is added and stopped afterwards, so
            // each player starts idle until onInit activates it.
            go.SetActive(false);
            var ps = go.AddComponent<ParticleSystem>();
            ps.playOnAwake = false;
            ps.loop = loop;
            ps.Stop();
            return ps;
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
                    count = 5;
                    loop = true;
                    break;
                case BaseType.OneShoot:
                    count = 5;
                    loop = false;
                    break;
                default:
                    throw new System.NotImplementedException();

            }
        }

        protected override void onInit(ParticleSystem ps)
        {
            ps.gameObject.SetActive(true);
        }

        protected override void onFree(ParticleSystem ps)
        {
            ps.gameObject.SetActive(false);
        }
    }
}
