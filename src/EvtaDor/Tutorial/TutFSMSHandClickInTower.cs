/*
 * A tutorial state whose init, finish and hideGUI have empty bodies. Its one non-empty path,
 * handTouching, starts a coroutine on TutorialManager that waits one frame and ends.
 */
using Cocos2D;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaDor.Tutorial
{
    public class TutFSMSHandClickInTower : TutorialFSMState
    {
        private bool _finished = false;

        public TutFSMSHandClickInTower(UserHelperStateMachine machine, TID tidBuilding)
            : base(machine)
        {

        }

        public override void init()
        {
        }

        private void handTouching()
        {
            SingletonMono<TutorialManager>.Instance.StartCoroutine(spawnUnitsCo());
        }

        private IEnumerator spawnUnitsCo()
        {
            yield return 0;
        }

        private void hideGUI()
        {
        }

        public override void finish()
        {
        }
    }
}
