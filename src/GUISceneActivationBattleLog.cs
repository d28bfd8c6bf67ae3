/*
 * Adds a replay check on top of the base per-scene visibility: the battle-log button is hidden
 * when the main player has no stored replays. It can only hide what the base showed; it never
 * shows the button.
 */
using UnityEngine;
using TMPro;

public class GUISceneActivationBattleLog : GUISceneActivation {

    protected override void Awake() {
        base.Awake();
    }

    public override void sceneLoaded(GameScene gameScene)
    {
        base.sceneLoaded(gameScene);
        if (this.gameObject.activeSelf)
        {
            bool activate = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getReplays().Count > 0;
            if (!activate)
            {
                this.gameObject.SetActive(activate);
            }


        }
    }
}
