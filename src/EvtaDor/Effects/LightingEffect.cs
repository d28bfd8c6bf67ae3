/*
 * Plays the "lighting" sprite animation stretched between an origin and a destination point read
 * from the effect arguments. It sets the sprite's alpha and a sorting order. A destroy_on_finish
 * value of exactly 1 plays the full animation once and completes the effect. Any other value loops
 * a shortened animation and leaves the effect active until its owner terminates it. A tag value of
 * exactly 1 draws at the top sorting order. Otherwise the layer comes from the destination's grid
 * cell.
 */
using Cocos2D;
using EvtaDor.Effects;
using UnityEngine;

namespace EvtaDor.Effects
{
    public class LightingEffect : EffectSimple
    {
        private AnimationEffect parent;

        private bool destroyOnFinish;

        public LightingEffect(int id, EffectModel effectModel, EffectArgs args, bool paused, AnimationEffect parent) 
            : base(id, effectModel, args, paused)
        {
            this.parent = parent;
        }

        public override void activate()
        {
            float o_x = effectArgs[EffKey.origin_x];
            float o_y = effectArgs[EffKey.origin_y];
            float d_x = effectArgs[EffKey.dest_x];
            float d_y = effectArgs[EffKey.dest_y];
            float alpha = effectArgs[EffKey.color_a];
            destroyOnFinish = effectArgs[EffKey.destroy_on_finish] == 1f;
            bool beamEffect = effectArgs[EffKey.tag] == 1f;

            // Only the alpha is replaced. The sprite's existing RGB is kept.
            Color c = parent.AEOb.sprAE.color;
            c.a = alpha;

            parent.AEOb.sprAE.color = c;

            parent.setPos(new Vector2(o_x, o_y), new Vector2(d_x, d_y));
            
            loadAnimation(destroyOnFinish);

            int sortingOrder;
            if (beamEffect)
            {
                sortingOrder = 32767;
            } else
            {
                // Calculate layer
                Point gridPoint = GridExtensions.worldSpaceToGridSpace(new Vector2(d_x, d_y), Constants.BATTLE_MAP_GRID_SPACE);
                // The destination cell's layer order plus 2 places the bolt above whatever is
                // drawn at that cell.
                sortingOrder = TileUtils.calculateLayerSortingOrder(gridPoint.x, gridPoint.y, Constants.BATTLE_MAP_GRID_SPACE.numCols) + 2;
            }

            parent.setSortingOrder(sortingOrder);

            status = EffectStatus.active;
        }

        public override EffectStatus process()
        {
            activateIfInactive();
            return status;
        }

        public override void terminate()
        {
            // A looping animation never ends on its own, so it is removed here. A one-shot
            // animation is left to finish its sequence.
            if (!destroyOnFinish)
            {
                Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(parent.AEOb.sprAE);
            }
        }

        public override void onEffectPause(bool pause)
        {
        }

        private void loadAnimation(bool destroyWhenAnimFinish)
        {
            Prot2DSpriteCache sC = SpriteCache<Prot2DSpriteCache>.Instance;
            SpriteInfo si = sC.spriteInfo("units_projectiles_carts");
            SpriteInfo.AnimationInfo ai = si.animationsDic["lighting"];
            string[] animNames = ai.animFrameNames;

            // Looping drops the last 3 frames. For example, 10 frames gives 7 looped frames, while
            // a one-shot plays all 10.
            int animSize = destroyWhenAnimFinish ? animNames.Length : animNames.Length - 3;
            Sprite[] newAnimFrames = new UnityEngine.Sprite[animSize];
            for (int i = 0; i < animSize; i++)
            {
                newAnimFrames[i] = sC.spriteFrameByName(animNames[i], si.virtualName);
            }

            SpriteAnimation actStandAnimation = new SpriteAnimation(newAnimFrames, true, 0.3f
                , 60, -1);

            CCAnimate act = new CCAnimate(actStandAnimation, 1);

            if (destroyWhenAnimFinish)
            {
                // When the single play ends, completed runs and switches the status to completed.
                CCSequence sequece = new CCSequence(act, new CCCallFunc(completed));
                Singleton<CCActionManager>.Instance.AddAction(sequece, parent.AEOb.sprAE);
            } else
            {
                CCRepeatForever effectAnim = new CCRepeatForever(act);
                Singleton<CCActionManager>.Instance.AddAction(effectAnim, parent.AEOb.sprAE);
            }
            
            // Shows the first frame immediately, before the animation action runs.
            parent.AEOb.sprAE.sprite = newAnimFrames[0];
        }

        private void completed()
        {
            status = EffectStatus.completed;
        }

        public override void onEffectArgsPairUpdated(EffectArgsPair argsPair)
        {
        }
    }
}
