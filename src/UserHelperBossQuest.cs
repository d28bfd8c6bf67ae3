using UnityEngine;

/// <summary>
/// A helper state machine that works on the big map and the village. On finish, it stops the
/// first-quest screen arrow before the base cleanup.
/// </summary>
public class UserHelperBossQuest : UserHelperStateMachine
{
    public UserHelperBossQuest()
    {
    }

    public override void init()
    {
        // The ambit is set before the transition is built and before base.init runs.
        setAmbit(TWhereWork.BIGMAP_AND_VILLAGE);

        new UHTBossQuestFinish(this);

        base.init();
    }

    public override void finish()
    {
        SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreenFirstQuest).GetComponent<GUIArrowScreenFirstQuest>().finishAnimation();
        base.finish();
    }

}
