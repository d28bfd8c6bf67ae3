/*
 * Transition that fires when the scene manager's current scene has a given scene type.
 */
namespace EvtaDor.Tutorial
{
    public class TutFSMTIsScene : TutorialFSMTransition {

        private EScene _scene;

        public TutFSMTIsScene(UserHelperStateMachine machine, EScene scene) :
            base(machine)
        {
            _scene = scene;
        }

        public override bool checkChangeState() {

            return (SingletonMono<SceneManager>.Instance.getCurScene().sceneType == _scene);
        }
    }
}
