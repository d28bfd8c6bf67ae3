/*
 * Applies the same level gate as the card-shop button to the crown counter. After the base scene
 * check, the counter stays visible only at or above LEVEL_REQUIRED_TO_MULTIPLAYER_ATTACK. Below
 * it, a listener on player level changes reruns the whole check.
 */
using UnityEngine;
using TMPro;

public class GUISceneActivationCrownCounter : GUISceneActivation {

    
	protected override void Awake () {
        base.Awake();
    }

    public override void sceneLoaded(GameScene gameScene)
    {
        base.sceneLoaded(gameScene);
        if (this.gameObject.activeSelf)
        {
            // Example: a threshold of 3 and a level of 2 hide the counter and attach onLevelUp;
            // reaching level 3 reruns this and shows it.
            bool activate = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel() >= BaseModel<GlobalsModel>.FindByName("LEVEL_REQUIRED_TO_MULTIPLAYER_ATTACK").NumberValue;
            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().OnPlayerLevelChanged -= this.onLevelUp;
            if (!activate)
            {
                Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().OnPlayerLevelChanged += this.onLevelUp;
            }
            this.gameObject.SetActive(activate);
        }
    }

    private void onLevelUp(int level)
    {
        // A destroyed component still gets the level event; it compares equal to null here and
        // unsubscribes itself instead of touching its gameObject.
        if (this == null)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().OnPlayerLevelChanged -= this.onLevelUp;
            return;
        }
        this.sceneLoaded(SceneManager.Instance.getCurScene());
    }
}
