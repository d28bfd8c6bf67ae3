/*
 * Shows the level-editor button only after the base per-scene check has left it active and the
 * main player's level reaches the LEVEL_REQUIRED_TO_EDIT_MODE global. Until then, a level-change
 * listener reruns the check. A click starts editing only when no touch is in progress.
 */
using UnityEngine;
using TMPro;

public class GUILevelEditorButton : GUISceneActivation {

    
	protected override void Awake () {
        base.Awake();
    }

    /// <summary>
    /// For example, with a player at level 4 and a threshold of 5, the button is deactivated and
    /// the listener attached. The removal always runs first, so there is at most one listener, and
    /// it goes away once the level is reached.
    /// </summary>
    public override void sceneLoaded(GameScene gameScene)
    {
        base.sceneLoaded(gameScene);
        if (this.gameObject.activeSelf)
        {
            bool activate = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel() >= BaseModel<GlobalsModel>.FindByName("LEVEL_REQUIRED_TO_EDIT_MODE").NumberValue;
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
        // Uses the scene current at level-up time, not the scene passed to the previous call.
        this.sceneLoaded(SceneManager.Instance.getCurScene());
    }

    protected override void OnDestroy()
    {
        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().OnPlayerLevelChanged -= this.onLevelUp;
        base.OnDestroy();
    }

    public void onClick()
    {
        // Any touch state other than NONE swallows the click.
        if (SingletonMono<TouchController>.Instance.getState() == TouchController.TouchState.NONE)
        {
            SingletonMono<LevelEditorManager>.Instance.startEdit();
        }
    }
}
