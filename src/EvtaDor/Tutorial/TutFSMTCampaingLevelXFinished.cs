/*
 * Transition that fires once the main player's bandit campaign has reached a given map level.
 */
using EvtaDor.BanditCampaign;

namespace EvtaDor.Tutorial
{
    public class TutFSMTCampaingLevelXFinished : TutorialFSMTransition {

        private int _level;

        public TutFSMTCampaingLevelXFinished(UserHelperStateMachine machine, int level) :
            base(machine)
        {
            _level = level;
        }

        public override bool checkChangeState() {

            BanditsCampaign banditCampaign = Singleton<DataPersistent>.Instance.getMainPlayer().getBanditCampaign();

            // && binds tighter than ||, so this is true when the map level is at least _level, or
            // when it is 0 with at least one star; e.g. _level 1, map level 0 and 2 stars gives
            // true.
            return banditCampaign.getMapLevel() >= _level ||
                   banditCampaign.getMapLevel() == 0 && banditCampaign.getStars() > 0;
        }
    }
}
