/*
 * Groups subabilities into one ability: each process call returns the status from the inherited
 * subability processing, and termination only marks the group itself.
 */
using UnityEngine;
using EvtaDor.Abilities;

namespace EvtaDor.Abilities
{
    /**
     * A Composite Pattern ability that contains and controls several subabilities and performs them in parallel.
     */
    public class AbilityGroup : AbilityComposite
    {
        public AbilityGroup(Unit owner, AbilityModel type)
            : base(owner, type)
        {
        }

        /// <summary>
        /// Activation does nothing for the group.
        /// </summary>
        public override void activate()
        {
        }

        public override AbilitySimple.AbilityStatus process()
        {
            return processSubabilitiesWithoutRemoving();
        }

        public override void terminate()
        {
            // Subabilities are not terminated here.
            status = AbilitySimple.AbilityStatus.terminated;
        }
    }
}
