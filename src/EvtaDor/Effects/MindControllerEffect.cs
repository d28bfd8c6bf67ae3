/*
 * Draws a static "ray" sprite between an owner entity and a target entity, both given by ids in
 * the effect arguments. Position, length and angle are computed once, on the first process call.
 * Later movement of either entity is not followed. The effect then stays active until its owner
 * terminates it, and pause and argument updates do nothing.
 */
using Cocos2D;
using UnityEngine;

namespace EvtaDor.Effects
{
    public class MindControllerEffect : EffectSimple
    {
        private BattleMapGameEntity target;
        private int phase;
        private Regulator regulator;
        private UnityEngine.Vector2 from;
        private AnimationEffect parent;

        public MindControllerEffect(int id, EffectModel effectModel, EffectArgs args, bool paused, AnimationEffect parent) 
            : base(id, effectModel, args, paused)
        {
            this.parent = parent;
        }

        public override void activate()
        {
            parent.AEOb.sprAE.sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName("ray", "textures/upc");

            int ownerId = (int)effectArgs[EffKey.owner_id];
            int targetId = (int)effectArgs[EffKey.target_id];
            BattleMapGameEntity owner = (BattleMapGameEntity) Singleton<EntityManager>.Instance.getEntityFromID(ownerId);
            BattleMapGameEntity target = (BattleMapGameEntity) Singleton<EntityManager>.Instance.getEntityFromID(targetId);
            float angle = Vector2Utils.angleDegree(target.getPos(), owner.getPos());
            UnityEngine.Vector2 diff = target.getBlockingCenter() - owner.getBlockingCenter();
            // The ray sits at the midpoint of the two blocking centers, raised 0.1 units.
            UnityEngine.Vector2 pos = owner.getBlockingCenter() + diff / 2 + new Vector2(0,0.1f); 
            CSTransform.setPosition(parent.AEOb.transAE, pos);
            UnityEngine.Vector2 dif = target.getPos() - owner.getPos();
            // The length scale is the position distance times 40, and the thickness is 4. For
            // example, owner (0,0) and target (3,4) give a magnitude of about 5 and an x scale of
            // about 200.
            CSTransform.setScale(parent.AEOb.transAE, Utils.fastMagnitude(dif.x, dif.y) * 40, 4);
            CSTransform.setRotationZ(parent.AEOb.transAE, angle);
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

        public override void onEffectArgsPairUpdated(EffectArgsPair args)
        {
        }

        public override void onEffectPause(bool pause)
        {
        }
    }
}
