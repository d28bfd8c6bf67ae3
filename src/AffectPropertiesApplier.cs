/*
 * Tracks the stat changes that timed buffs and debuffs make to one battle entity. handleMessage
 * receives four kinds of request for a buff: start, tick, restart and remove. Each tick adds the
 * buff model's values into the ap totals through applyOrResetBuff. The next tick is then scheduled
 * through MessageDispatcher, addressed to the owner's ID. affectPropMemory keeps one buff per name
 * key, so a later buff of the same name can undo, stack on or be refused by the earlier one, and
 * pending ticks can be cancelled. Undoing subtracts a value once for every tick already applied.
 */
using UnityEngine;
using System.Collections.Generic;
using EvtaDor.Messages;

public class AffectPropertiesApplier
{
    #region enums
    /// <summary>
    /// Result of looking up a stored buff by name: it was undone and its pending tick cancelled, it
    /// was kept because it stacks or applies once, it was kept because the incoming heal or poison
    /// is weaker, or no buff had that name.
    /// </summary>
    public enum ResetCodes
    {
        FoundAndReset,
        FoundAndNotReset,
        FoundAndNotReset_NewIsWeaker,
        NotFound,
    }
    #endregion

    #region struct
    /// <summary>
    /// Running totals from every applied buff. The numeric fields grow by one step per tick and
    /// shrink by the number of ticks done when a buff is undone. The bools hold only the most
    /// recently set state.
    /// </summary>
    public struct AP
    {
        public int damageMirrorMult;
        public int damageTakenToHPMult;
        public int damageReductionMult;
        public float atkSpeed;
        public float speed;

        public bool confuse;
        public int stealth;
        public bool invisible;
        public bool heal;
        public bool poison;
    }
    #endregion

    #region var
    BattleMapGameEntity baseOwner;
    /// <summary>
    /// One entry per name key, so storing a buff under an existing key replaces the earlier one.
    /// </summary>
    Dictionary<string, EntityBuff> affectPropMemory;

    public AP ap;
    #endregion

    public AffectPropertiesApplier(BattleMapGameEntity baseOwner, int capacity)
    {
        this.baseOwner = baseOwner;
        affectPropMemory = new Dictionary<string, EntityBuff>(capacity);
    }

    #region messagin

    /// <summary>
    /// Returns true for each of the four buff messages, even when the named buff is not stored, and
    /// false for any other message.
    /// </summary>
    public bool handleMessage(Telegram msg)
    {
        switch (msg.msg)
        {
            case MessageType.Msg_NewAffectProperties:
                EntityBuff aux = (EntityBuff)msg.extraInfo;
                applyNewAffectProperties(aux);
                return true;
            case MessageType.Msg_AffectProperties:
                EntityBuff ap1 = (EntityBuff)msg.extraInfo;
                applyOnceAffectProps(ap1);
                return true;
            case MessageType.Msg_ResetAffectProperties:
                string ap2name = (string)msg.extraInfo;
                EntityBuff cur;
                // A found buff is restarted. A non-stacking one has already been undone inside
                // reset; then init is called on it and it is run through applyOnceAffectProps
                // again.
                ResetCodes r = reset(ap2name, out cur);
                if (r == ResetCodes.FoundAndNotReset || r == ResetCodes.FoundAndReset)
                {
                    cur.init();
                    applyOnceAffectProps(cur);
                }
                return true;
            case MessageType.Msg_RemoveAffectProperties:
                string api = (string)msg.extraInfo;
                EntityBuff apm1;
                if (this.affectPropMemory.TryGetValue(api, out apm1))
                {
                    // Cancelling the pending tick keeps it from arriving after removal. With
                    // curCount set to 0, the following call takes the finishing branch.
                    if (apm1.handler != null)
                    {
                        SingletonMono<MessageDispatcher>.Instance.DeleteMsg(apm1.handler, true);
                        apm1.handler = null;
                    }
                    apm1.curCount = 0;
                    applyOnceAffectProps(apm1);
                }
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Decides whether an incoming buff takes effect next to a stored one of the same name. A
    /// weaker heal or poison is dropped. An apply-once buff is dropped when the stored buff stacks
    /// or applies once. Anything else starts ticking, either on top of an additive predecessor or
    /// after reset has undone the old one.
    /// </summary>
    private void applyNewAffectProperties(EntityBuff aps)
    {
        ResetCodes resetCode;
        EntityBuff prevBuffWithSameName;
        resetCode = reset(aps.apModel.getNameKey(), out prevBuffWithSameName, aps);
        if (resetCode == ResetCodes.FoundAndNotReset)
        {
            if (aps.extraProps.applyOnce())
                return;
        }
        else if (resetCode == ResetCodes.FoundAndNotReset_NewIsWeaker)
        {
            return;
        }
        applyOnceAffectProps(aps);
    }

    /// <summary>
    /// Undoes a stored buff unless it is additive or apply-once, and cancels its scheduled tick.
    /// The entry stays in memory for the caller to reuse or overwrite.
    /// </summary>
    private ResetCodes reset(System.String name, out EntityBuff outOther)
    {
        if (this.affectPropMemory.TryGetValue(name, out outOther))
        {
            if (!outOther.extraProps.additiveAffectProps() && !outOther.extraProps.applyOnce())
            {
                applyOrResetBuff(outOther, false);
                if (outOther.handler != null)
                {
                    SingletonMono<MessageDispatcher>.Instance.DeleteMsg(outOther.handler, true);
                    outOther.handler = null;
                }
                return ResetCodes.FoundAndReset;
            }
            else
            {
                return ResetCodes.FoundAndNotReset;
            }
        }
        return ResetCodes.NotFound;
    }
    /// <summary>
    /// Works like the two-argument reset, but first refuses a new heal or poison that is weaker
    /// than the stored one, leaving the stored buff untouched.
    /// </summary>
    private ResetCodes reset(System.String name, out EntityBuff outOther, EntityBuff newOne)
    {
        if (this.affectPropMemory.TryGetValue(name, out outOther))
        {
            // Poison carries negative Hitpoints, so negating gives its strength: a stored -10
            // against a new -5 gives 10 > 5, so the new poison is weaker. Heal compares Hitpoints
            // directly, as in 10 > 5.
            int outotherpoison = -outOther.apModel.Hitpoints;
            int outotherheal = outOther.apModel.Hitpoints;

            int newonepoison = -newOne.apModel.Hitpoints;
            int newoneheal = newOne.apModel.Hitpoints;

            if (outOther.apModel.Poison && newOne.apModel.Poison && outotherpoison > newonepoison)
            {
                return ResetCodes.FoundAndNotReset_NewIsWeaker;
            }

            if (outOther.apModel.Heal && newOne.apModel.Heal && outotherheal > newoneheal)
            {
                return ResetCodes.FoundAndNotReset_NewIsWeaker;
            }

            if (!outOther.extraProps.additiveAffectProps() && !outOther.extraProps.applyOnce())
            {
                applyOrResetBuff(outOther, false);
                if (outOther.handler != null)
                {
                    SingletonMono<MessageDispatcher>.Instance.DeleteMsg(outOther.handler, true);
                    outOther.handler = null;
                }
                return ResetCodes.FoundAndReset;
            }
            else
            {
                return ResetCodes.FoundAndNotReset;
            }
        }
        return ResetCodes.NotFound;
    }

    /// <summary>
    /// Runs one tick of a buff; it is also the handler reached by the buff's own scheduled
    /// Msg_AffectProperties messages.
    /// </summary>
    private void applyOnceAffectProps(EntityBuff aps)
    {
        if (aps.curCount > 0)
        {
            float a = aps.extraProps.getDelay();

            // The first call of a delayed buff only stores it and schedules itself after the
            // delay. No tick is used up until that message comes back.
            if (a > 0f && !aps.delayApplied)
            {
                aps.delayApplied = true;
                aps.handler = SingletonMono<MessageDispatcher>.Instance.DispatchMsg(a, 0, baseOwner.getID(), MessageType.Msg_AffectProperties, aps, true, true);
                affectPropMemory[aps.apModel.getNameKey()] = aps;
                return;
            }
            aps.curCount--;

            applyOrResetBuff(aps, true);
            // Only a single-tick buff with no interval stops here. Any other buff schedules
            // another message even when curCount reaches 0, and that message lands in the else
            // branch, which ends it. For example, maxCount 3 with interval 1 gives three ticks,
            // then a fourth message at curCount 0 that finishes the buff.
            bool finish = aps.curCount == 0 && aps.maxCount == 1 && aps.bufftimeTargetPerSec == 0f;
            if (!finish)
            {
                aps.handler = SingletonMono<MessageDispatcher>.Instance.DispatchMsg(aps.bufftimeTargetPerSec, 0, baseOwner.getID(), MessageType.Msg_AffectProperties, aps, true, true);
            }
            affectPropMemory[aps.apModel.getNameKey()] = aps;
            // The visual effect is started again on each tick, with the buff's total time as its
            // duration.
            baseOwner.spriteActionTool.addAction(aps.apModel.Effect, new EffectArgs { { EffKey.duration, aps.extraProps.getBuffTime() } });
        }
        else
        {
            baseOwner.spriteActionTool.finishAction(aps.apModel.Effect);

            // Without resetPropsOnFinish, the ap totals keep the buff's values and its entry
            // stays, so a later reset or a same-name buff can still undo it.
            if (aps.extraProps.resetPropsOnFinish())
            {
                // curCount is 0 here, so each field is reduced by its value times maxCount.
                applyOrResetBuff(aps, false);
                affectPropMemory.Remove(aps.apModel.getNameKey());
            }
            else
            {
                aps.handler = null;
                affectPropMemory[aps.apModel.getNameKey()] = aps;
            }
        }
    }

    /// <summary>
    /// With apply true, adds one tick of the model's values to ap; with apply false, undoes every
    /// tick done so far. Each field is touched only when the model sets it. Hitpoints are handled
    /// only on apply, so an undo never reverses them.
    /// </summary>
    public void applyOrResetBuff(EntityBuff aps, bool apply)
    {
        AffectPropertiesModel apModel = aps.apModel;
        if (apply)
        {
            if (apModel.Hitpoints != 0 || apModel.HitpointsBuilding != 0 || apModel.HitpointsMult != 0)
            {
                hpFunc(aps, apply);
            }
        }
        if (apModel.Speed != 0f)
        {
            speedFunc(aps, apply);
        }
        if (apModel.SpeedMult != 0)
        {
            speedMultFunc(aps, apply);
        }
        if (apModel.AttackSpeed != 0f)
        {
            atkSpeedFunc(aps, apply);
        }
        if (apModel.AttackSpeedMult != 0)
        {
            atkSpeedMultFunc(aps, apply);
        }
        if (apModel.AttackDamage != 0)
        {
            atkDamageFunc(aps, apply);
        }
        if (apModel.AttackDamageMult != 0)
        {
            atkDamageMultFunc(aps, apply);
        }
        if (apModel.DamageReductionMult != 0)
        {
            damageReductionMultFunc(aps, apply);
        }
        if (apModel.DamageMirrorMult != 0)
        {
            damageMirrorMultFunc(aps, apply);
        }
        if (apModel.DamageTakenToHPMult != 0)
        {
            damageTakenToHPMultFuncFunc(aps, apply);
        }
        if (apModel.Confuse)
        {
            confuseFunc(aps, apply);
        }
        if (apModel.Stealth)
        {
            stealthFunc(aps, apply);
        }
        if (apModel.Invisible)
        {
            invisibleFunc(aps, apply);
        }
        if (apModel.Heal)
        {
            healFunc(aps, apply);
        }
        if (apModel.Poison)
        {
            poisonFunc(aps, apply);
        }
    }

    /// <summary>
    /// Empty here, like the other empty virtual handlers, so the matching model field has no effect
    /// unless a derived class overrides it.
    /// </summary>
    protected virtual void hpFunc(EntityBuff aps, bool apply)
    {
    }

    protected void speedFunc(EntityBuff aps, bool apply)
    {
        // Recorded before the change so awakeOrSleep can tell whether speed crossed zero.
        bool wasZero = ap.speed == 0;
        if (apply)
        {
            ap.speed += aps.apModel.Speed;
        }
        else
        {
            // Removes one Speed step per tick already applied: Speed 2, maxCount 5 and curCount 2
            // mean 3 ticks, so 6 is subtracted.
            ap.speed -= aps.apModel.Speed * (aps.maxCount - aps.curCount);
        }
        awakeOrSleep(ap.speed, wasZero);
    }

    protected virtual void speedMultFunc(EntityBuff aps, bool apply)
    {
    }

    protected virtual void atkSpeedFunc(EntityBuff aps, bool apply)
    {
        if (apply)
        {
            ap.atkSpeed += aps.apModel.AttackSpeed;
        }
        else
        {
            ap.atkSpeed -= aps.apModel.AttackSpeed * (aps.maxCount - aps.curCount);
        }
    }

    protected virtual void atkSpeedMultFunc(EntityBuff aps, bool apply)
    {
    }

    protected virtual void atkDamageFunc(EntityBuff aps, bool apply)
    {
    }

    protected virtual void atkDamageMultFunc(EntityBuff aps, bool apply)
    {
    }

    protected void damageReductionMultFunc(EntityBuff aps, bool apply)
    {
        if (apply)
        {
            // The total is clamped to at most 100 on apply and at least 0 on undo. With a total of
            // 90 and a buff of 20 it becomes 100; undoing that one tick then takes it to 80.
            ap.damageReductionMult = (ap.damageReductionMult + aps.apModel.DamageReductionMult) > 100 ? 100 : ap.damageReductionMult + aps.apModel.DamageReductionMult;
        }
        else
        {
            int toRes = (aps.apModel.DamageReductionMult * (aps.maxCount - aps.curCount));
            ap.damageReductionMult = (ap.damageReductionMult - toRes) < 0 ? 0 : ap.damageReductionMult - toRes;
        }
    }

    protected void damageMirrorMultFunc(EntityBuff aps, bool apply)
    {
        if (apply)
        {
            ap.damageMirrorMult += aps.apModel.DamageMirrorMult;
        }
        else
        {
            ap.damageMirrorMult -= aps.apModel.DamageMirrorMult * (aps.maxCount - aps.curCount);
        }
    }

    protected void damageTakenToHPMultFuncFunc(EntityBuff aps, bool apply)
    {
        if (apply)
        {
            ap.damageTakenToHPMult += aps.apModel.DamageTakenToHPMult;
        }
        else
        {
            ap.damageTakenToHPMult -= aps.apModel.DamageTakenToHPMult * (aps.maxCount - aps.curCount);
        }
    }

    protected virtual void confuseFunc(EntityBuff aps, bool apply)
    {
        if (apply)
        {
            // A plain flag rather than a count. This runs only when the model's Confuse is true,
            // so apply sets it true and undo sets it false.
            ap.confuse = aps.apModel.Confuse;
        }
        else
        {
            ap.confuse = !aps.apModel.Confuse;
        }
    }

    protected void stealthFunc(EntityBuff aps, bool apply)
    {
        if (apply)
        {
            // Unlike the bool flags, stealth is a count, one per applied tick. It stays above zero
            // until every applied tick has been undone.
            ap.stealth++;
        }
        else
        {
            ap.stealth -= (aps.maxCount - aps.curCount);
        }
    }

    protected virtual void invisibleFunc(EntityBuff aps, bool apply)
    {
        if (apply)
        {
            ap.invisible = aps.apModel.Invisible;
        }
        else
        {
            ap.invisible = !aps.apModel.Invisible;
        }
    }

    protected void healFunc(EntityBuff aps, bool apply)
    {
        if (apply)
        {
            ap.heal = aps.apModel.Heal;
        }
        else
        {
            ap.heal = !aps.apModel.Heal;
        }
    }

    protected virtual void poisonFunc(EntityBuff aps, bool apply)
    {
        if (apply)
        {
            ap.poison = aps.apModel.Poison;
        }
        else
        {
            ap.poison = !aps.apModel.Poison;
        }
    }

    #endregion

    #region util
    /// <summary>
    /// Cancels the pending tick of every stored buff and forgets them all; the ap totals are left
    /// as they are.
    /// </summary>
    public void clear()
    {
        foreach (EntityBuff bm in affectPropMemory.Values)
        {
            if (bm.handler != null)
            {
                SingletonMono<MessageDispatcher>.Instance.DeleteMsg(bm.handler, true);
            }
        }
        affectPropMemory.Clear();
    }

    /// <summary>
    /// Puts the owner to sleep when the value drops to exactly 0 from a non-zero value, and wakes
    /// it when the value rises above 0 from 0. Each action happens only if the owner is not already
    /// in that state.
    /// </summary>
    protected void awakeOrSleep(float curValue, bool wasZero)
    {
        if (curValue == 0f && !wasZero && !baseOwner.isSleeping())
        {
            baseOwner.gotoSleep();
        }
        else if (curValue > 0f && wasZero && baseOwner.isSleeping())
        {
            baseOwner.awakeFromSleep();
        }
    }
    #endregion
}
