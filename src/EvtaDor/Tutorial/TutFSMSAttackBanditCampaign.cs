/*
 * Starts the main player's bandit campaign as soon as the state begins; finish does nothing.
 */
using UnityEngine;

namespace EvtaDor.Tutorial
{
    public class TutFSMSAttackBanditCampaign : TutorialFSMState
    {
        public TutFSMSAttackBanditCampaign( UserHelperStateMachine machine )
            : base( machine )
        {}

        public override void init()
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getBanditCampaign().playCampaign();
        }

        public override void finish()
        {
        }
    }
}
