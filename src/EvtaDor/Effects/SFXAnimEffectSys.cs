/*
 * Pools AnimEffectComp sprite players for SFXBase. getProps gives each BaseType a player count and
 * looping flag, and createT makes each player a hidden child of the container. onInit shows a
 * player's sprite and onFree hides it, while set shows or hides every sprite of one type. setSpeed
 * rescales each player's speed from the current speed to the new one.
 */
using UnityEngine;


namespace EvtaDor.Effects
{
    public sealed class SFXAnimEffectSys : SFXBase<AnimEffectComp> 
    {
     

        protected override void set(bool on, BaseType astype)
        {
            var list = TList[(byte)astype];
            for (byte i = 0; i < list.Count; i++)
            {
                list[i].sprAE.enabled = on;
            }
        }

        protected override void setSpeed(byte newSpeed, BaseType astype)
        {
            var list = TList[(byte)astype];
            for (int i = list.Count; i-- > 0;)
            {

                // Dividing by the current speed and multiplying by newSpeed keeps each player's
                // ratio. Example: player speed 2 at speed 1 becomes 6 at newSpeed 3.
                var newto = list[i].speed / speed;
                list[i].speed = newto * newSpeed;


            }
        }

        protected override AnimEffectComp createT(BaseType asType, bool loop)
        {

            GameObject go = new GameObject();
            go.transform.SetParent(container);
            var ais = go.AddComponent<AnimEffectComp>();
            // AddComponent runs Awake immediately on the active new object, so sprAE already
            // exists here.
            ais.sprAE.enabled = false;
            return ais;
        }

        protected override void  getProps(BaseType psType, out int count, out bool loop)
        {

            // Any BaseType without a case throws NotImplementedException.
            switch (psType)
            {
                case BaseType.Ambient:
                    count = 1;
                    loop = true;
                    break;
                case BaseType.Looping:
                    count = 2;
                    loop = true;
                    break;
                case BaseType.OneShoot:
                    count = 7;
                    loop = false;
                    break;
                default:
                    throw new System.NotImplementedException();
                    
            }

        }

        protected override void onInit(AnimEffectComp aec)
        {
            aec.sprAE.enabled = true;
        }

        protected override void onFree(AnimEffectComp aec)
        {
           aec.sprAE.enabled = false;
        }

    }
}
