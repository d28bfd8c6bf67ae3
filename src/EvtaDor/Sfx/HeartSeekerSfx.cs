/*
 * Shows a target-cross sprite on a target unit while an owner keeps attacking it, and removes it
 * when the owner switches target, leaves the attack state, or the target dies. create builds the
 * GameObject and calls init, which draws the sprite at the target's sorting order, attaches it to
 * the target at half scale when the model asks for it, and subscribes three handlers. Each handler
 * calls destroy, which unsubscribes all three and destroys the GameObject.
 */
using System;
using UnityEngine;
using EvtaDor.Effects;

namespace EvtaDor.Sfx {
    public class HeartSeekerSfx : Sfx {
        /// <summary>
        /// Index 0 is the owner and index 1 the target; destroy clears both.
        /// </summary>
        private Unit[] units;

        public static HeartSeekerSfx create(EffectModel effectModel, Unit owner, Unit target) {
            GameObject gameObject = new GameObject("HeartSeekerSfx");
            HeartSeekerSfx heartSeekerSfx = gameObject.AddComponent<HeartSeekerSfx>();
            heartSeekerSfx.init(effectModel, owner, target);
            return heartSeekerSfx;
        }

        public void init(EffectModel effectModel, Unit owner, Unit target) {
            init(effectModel, AdminID.getNextValidID());
            spRenderer = base.gameObject.AddComponent<SpriteRenderer>();
            spRenderer.sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName("target_cross", "textures/buildings");
            // Uses the target sprite's sorting order so the cross is drawn in the same order slot
            // as the unit.
            int sortingOrder = target.getAnimSys().getSpriteRenderer().sortingOrder;
            spRenderer.sortingOrder = sortingOrder;
            this.units = new Unit[]
            {
                owner,
                target
            };
            if (effectModel.AttachToParent) {
                Transform transform = target.getAnimSys().getTransform();
                base.transform.SetParent(transform);
                // Centred on the target at half size once parented to its transform.
                CSTransform.setLocalPosition(base.transform, 0f, 0f);
                CSTransform.setScale(base.transform, 0.5f, 0.5f);
            }
            // Each subscription here has a matching removal in destroy, so the events stop calling
            // into this object.
            owner.getTargetSys().OnTargetChanged += new TargetingSystem.TargetChange(this.handleOnTargetChanged);
            owner.OnStateChanged += new BattleMapGameEntity.StateChanged(this.onOwnerStateChanged);
            target.OnStateChanged += new BattleMapGameEntity.StateChanged(this.onTargetStateChanged);
        }

        private void handleOnTargetChanged(BattleMapGameEntity entity, bool isBuilding) {
            // Any new target other than the tracked one removes the cross.
            if (entity.getID() != this.units[1].getID()) {
                this.destroy();
            }
        }

        private void onOwnerStateChanged(BattleMapGameEntity.Status state) {
            if (state != BattleMapGameEntity.Status.attack) {
                this.destroy();
            }
        }

        private void onTargetStateChanged(BattleMapGameEntity.Status state) {
            if (state == BattleMapGameEntity.Status.dead) {
                this.destroy();
            }
        }

        public void destroy() {
            // Delegates built from the same method and instance compare equal, so these removals
            // cancel the subscriptions made in init.
            this.units[0].OnStateChanged -= new BattleMapGameEntity.StateChanged(this.onOwnerStateChanged);
            this.units[1].OnStateChanged -= new BattleMapGameEntity.StateChanged(this.onTargetStateChanged);
            this.units[0].getTargetSys().OnTargetChanged -= new TargetingSystem.TargetChange(this.handleOnTargetChanged);
            this.units[0] = null;
            this.units[1] = null;
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }
}
