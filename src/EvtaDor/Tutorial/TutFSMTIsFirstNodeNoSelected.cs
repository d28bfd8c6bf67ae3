/*
 * Transition that fires while the bandit campaign's graph selection index is anything other than
 * 0.
 */
using EvtaDor.BanditCampaign;

namespace EvtaDor.Tutorial
{
    public class TutFSMTIsFirstNodeNoSelected : TutorialFSMTransition {

        public TutFSMTIsFirstNodeNoSelected(UserHelperStateMachine machine) :
            base (machine)
        {

        }

        public override bool checkChangeState() {

            BanditsCampaign banditCampaign = Singleton<DataPersistent>.Instance.getMainPlayer().getBanditCampaign();

            // Any non-zero index, negative ones included, counts as not selected.
            return banditCampaign.getBanditGraphSelection().getSelectedIdx() != 0;
        }
    }
}
