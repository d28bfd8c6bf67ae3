/*
 * Defines the exception types the game throws for attack preconditions, shield state and
 * purchases. Each one carries either a plain message or a TID in TIDMsg. The parameterless
 * constructors of the attack-readiness types fill in a fixed TID.
 */
using System;

namespace EvtaDor.Exceptions {
    public class EvtaDorException: Exception
    {
        public TID TIDMsg;

        public EvtaDorException () { }
        public EvtaDorException(string msg):base(msg) { }
        /// <summary>
        /// Leaves Message at its default text, so callers read TIDMsg instead.
        /// </summary>
        public EvtaDorException(TID TIDMsg)
        {
            this.TIDMsg = TIDMsg;
        }

    }

	public class ArmyAndManaNotFullyTrainedException: EvtaDorException
	{ 
		public ArmyAndManaNotFullyTrainedException(): 
        base( TID.TID_CONFIRMATION_GO_TO_ATTACK_NO_UNITS_NO_MANA) { }
        public ArmyAndManaNotFullyTrainedException(string msg):base(msg) { }
    }

    public class ArmyNotFullyTrainedException: EvtaDorException
    {
        public ArmyNotFullyTrainedException():
        base(TID.TID_CONFIRMATION_GO_TO_ATTACK_NO_UNITS) { }
        public ArmyNotFullyTrainedException(string msg)
        :base(msg) { }
    }

    public class ManaNotFullyChargedException: EvtaDorException
    {
        public ManaNotFullyChargedException():
        base(TID.TID_CONFIRMATION_GO_TO_ATTACK_NO_MANA) { }
        public ManaNotFullyChargedException(string msg)
        :base(msg) { }
    }

    public class MyShieldException: EvtaDorException
    {
        public MyShieldException() { }
        public MyShieldException(string msg)
        :base(msg) { }
    }

    public class PurchaseException: EvtaDorException
    {
        public PurchaseException() { }
    }

    public class NotEnoughtResourceException: PurchaseException
    {
        public EResource res;
        public int resAmount;
        public int equivalentInGems;

        /// <summary>
        /// The gem equivalent is computed once, through ResourceManager.gemsForResource, when the
        /// exception is built.
        /// </summary>
        public NotEnoughtResourceException(EResource res, int amount)
        {
            this.res = res;
            this.resAmount = amount;
            this.equivalentInGems = ResourceManager.gemsForResource(res, amount);
        }
    }
    public class NoArmyException: EvtaDorException
    {
        /// <summary>
        /// Unlike its siblings, this resolves the TID to text here and passes it as the message,
        /// leaving TIDMsg unset.
        /// </summary>
        public NoArmyException() :
            base(TextModel.findByNameAndReplaceLbs(TID.TID_ATTACK_FAIL_NO_ARMY))
        { }
        public NoArmyException (String msg)
            :base( msg)
        {

        }
    }
}
