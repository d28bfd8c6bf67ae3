/*
 * Opens the name entry dialog on init, and on finish calls hidebackground with false.
 */
using UnityEngine;

namespace EvtaDor.Tutorial
{
    public class TutFSMSEnterName : TutorialFSMState
    {
        public TutFSMSEnterName( UserHelperStateMachine machine )
            : base( machine )
        {}

        public override void init()
        {
            SingletonMono<TutorialManager>.Instance.showNameDialog();
        }

        public override void finish()
        {
            SingletonMono<TutorialManager>.Instance.hidebackground( false );
        }
    }
}
