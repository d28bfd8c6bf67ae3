/*
 * Spawns a particle system on a worker's building the first time the effect is processed. It looks
 * the building up by the owner id in the effect arguments, instantiates the cached prefab named by
 * the effect model, and parents it to the building. The new component is handed to the parent
 * ParticleEffect through PSEOb. Terminate, pause and argument updates do nothing here.
 */
using Cocos2D;
using EvtaDor.Messages;
using UnityEngine;

namespace EvtaDor.Effects
{
    public class WorkerSleepPartSysEffect : EffectSimple
    {
        private ParticleEffect parent;

        public WorkerSleepPartSysEffect(int id,
                                     EffectModel effectModel,
                                     EffectArgs args,
                                     bool paused,
                                     ParticleEffect parent) : base(id, effectModel, args, paused)
        {
            this.parent = parent;
        }

        public override void activate()
        {
            // owner_id must hold the id of an entity that is a WorkerBuilding, or the cast on the
            // next line throws.
            int id = (int)(effectArgs[EffKey.owner_id]);
            WorkerBuilding building = (WorkerBuilding) Singleton<EntityManager>.Instance.getEntityFromID(id);


            GameObject partSysGameOb = GameObject.Instantiate(PartSystemCache.Instance.particleSystemByFileName(effectModel.ParticleEmitter));
            partSysGameOb.name = effectModel.Name;

            PSEffectComp pec = partSysGameOb.GetComponent<PSEffectComp>();
            // The parent ParticleEffect gets a reference to the spawned component so it can reach
            // the particle system later.
            parent.PSEOb = pec;


            pec.transAE.SetParent(building.transform);
            // Parented first, so the emitter follows the building, 0.4 units above its center.
            pec.transAE.setPosition(building.getCenter() + new Vector2(0, 0.4f));
            pec.psAE.Play();                

            status = EffectStatus.active;
        }

        public override EffectStatus process()
        {
            activateIfInactive();
            return status;
        }
        
        public override void terminate() 
        {
        }
        
        public override void onEffectPause(bool pause) 
        {
        }

        public override void onEffectArgsPairUpdated(EffectArgsPair argsPair)
        {
        }
    }
}
