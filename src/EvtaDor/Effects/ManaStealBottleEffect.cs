/*
 * A one-shot effect that spawns two floating elements at the origin point, built from the mana
 * amount in the effect arguments and the mana-bottle text colour. It completes during its first
 * process call. Terminate, pause and argument updates do nothing.
 */
using EvtaDor.Effects;

namespace EvtaDor.Effects
{
    public class ManaStealBottleEffect : EffectSimple
    {
        public ManaStealBottleEffect(int id, EffectModel effectModel, EffectArgs args, bool paused, AnimationEffect parent) : base(id, effectModel, args, paused)
        {
        }

        public override void activate()
        {
            float x = effectArgs[EffKey.origin_x];
            float y = effectArgs[EffKey.origin_y];

            // The mana value is truncated to an int, so 5.8 shows as 5.
            int mana = (int)effectArgs[EffKey.mana];
            FloatingElementInfo[] floatingElements = EffectLibrary.createFloatingElementInfoImageAndText(
                x, y, mana
                , ColorExtensions.GainManaBottleTextColor);

            // Only the first two entries of the returned array are added, so the helper must
            // return at least two.
            SingletonMono<BattleMap>.Instance.addFloatingElement(floatingElements[0]);
            SingletonMono<BattleMap>.Instance.addFloatingElement(floatingElements[1]);

            status = EffectStatus.completed;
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
