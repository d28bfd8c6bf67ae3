/*
 * Clan button that appears once the player reaches a display level and works once the player
 * reaches a separate unlock level. Below the unlock level it is grey, and clicking it shows the
 * required level. When the main player loads, it hooks level changes and clan changes, and both
 * lead to the visibility and badge checks. Its notification badge pulses only while clans are
 * unlocked and the player has no clan.
 */
using UnityEngine;
using Cocos2D;

public class GUIClanButton : GUISceneActivation 
{
	public Transform _notification;
	private bool _available;
	private GUIClanDialog _clanDialog;
    /// <summary>
    /// -1 means the display level has not yet been read from the TID_UNLOCK_CLANS_BUTTON_SHOW_LEVEL
    /// global. It is loaded lazily on first use.
    /// </summary>
    private int _levelToShow = -1;

	public GUIClanButton() 
	{}

	protected override void Awake () 
	{
		base.Awake ();

		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerLoad;
	}

	private void onPlayerLoad(Player p, bool mainP) {
		if (mainP) {
			// Removing each handler before adding it keeps one subscription per handler across
			// repeated main-player loads.
			p.getPlayerInfo().OnPlayerLevelChanged -= onPlayerLevelUp;
			p.getPlayerInfo ().OnPlayerLevelChanged += onPlayerLevelUp;

			p.getClanSys ().OnClanInfoChangeEvent -= clanChange;
			p.getClanSys ().OnClanInfoChangeEvent += clanChange;
		}
	}


	private void clanChange(ClanInfo clanInfo) {
		checkNotificationBadge ();
	}

	private void onPlayerLevelUp(int level) {
        // This check also reloads when the stored value is 0, while showInCurrentScene reloads
        // only when it is negative.
        if (_levelToShow <= 0) {
            _levelToShow = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_BUTTON_SHOW_LEVEL").NumberValue;
        }

		// With a display level of 5, each level change from 5 upward reruns the scene logic. That
		// activates the button, refreshes whether it is unlocked, and refreshes the badge.
		if (_levelToShow <= level) {
			sceneLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
		}
	}

	public override void sceneLoaded (GameScene gameScene)
	{
		base.sceneLoaded (gameScene);
		if (showInCurrentScene()) {
			gameObject.SetActive(true);
			checkAvailable();
			checkNotificationBadge ();
		} else {
			finishAnim();
			gameObject.SetActive(false);
		}
	}

	protected override bool showInCurrentScene()
	{
		// Without a main player the button stays hidden; the base class check runs only after the
		// level test passes.
		if (Singleton<DataPersistent>.Instance.getMainPlayer () == null) {
			return false;
		}

        int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer ().getPlayerInfo ().getPlayerLevel();
        if (_levelToShow < 0) {
            _levelToShow = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_BUTTON_SHOW_LEVEL").NumberValue;
        }

		if (playerLevel < _levelToShow) {
			return false;
		}

		return base.showInCurrentScene();
	}

	public void checkAvailable() {
		int clanLevel = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL").NumberValue;
		int playerLevel = Singleton<DataPersistent>.Instance.getMainPlayer ().getPlayerInfo ().getPlayerLevel ();
		// With an unlock level of 8 and a player at level 6, the button is visible from the
		// display level but stays grey and locked.
		_available = clanLevel <= playerLevel;
		if (!_available) {
			GetComponent<UnityEngine.UI.Image>().color = Color.gray;
		} else {
			GetComponent<UnityEngine.UI.Image>().color = Color.white;
		}
	}

	public void onClick() {
		// Clicks are ignored while the clan dialog reports a request in progress.
		if (getClanDialog() != null && getClanDialog().isRequesting()) {
			return;
		}
		
		if (_available) {
			SingletonMono<GUIManager>.Instance.openDialog (GUIManager.EDialogs.ClanDialog, null, null);
		} else {
			int clanLevel = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL").NumberValue;
			SingletonMono<BothGUIManager>.Instance.showMessage (TID.TID_MSG_CLAN_BUTTON_REACH_LEVEL, Color.red, "<level>", clanLevel.ToString() );
		}
	}

	private GUIClanDialog getClanDialog() {
		if (_clanDialog == null) {
			// The dialog component is looked up once and cached. If no dialog exists yet, null is
			// returned and the next call tries again.
			GUIDialogContent dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanDialog);
			if (dialog != null) {
				_clanDialog = dialog.GetComponent<GUIClanDialog>();
			}
		}
		return _clanDialog;
	}

	protected override void OnDestroy () {
		// During a reload or quit, the base teardown and the unsubscriptions are both skipped.
		if (GameApplication.reLoading || GameApplication.quitting) {
			return;
		}
		base.OnDestroy ();

		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerLoad;
		if (Singleton<DataPersistent>.Instance.getMainPlayer () != null) {
			Singleton<DataPersistent>.Instance.getMainPlayer ().getPlayerInfo ().OnPlayerLevelChanged -= onPlayerLevelUp;
		}
		if (Singleton<DataPersistent>.Instance.getMainPlayer () != null && Singleton<DataPersistent>.Instance.getMainPlayer ().getClanSys () != null) {
			Singleton<DataPersistent>.Instance.getMainPlayer ().getClanSys ().OnClanInfoChangeEvent -= clanChange;
		}
	}

	private void checkNotificationBadge() {
		// The badge stops and hides when clans are locked or the player already has a clan;
		// otherwise it pulses.
		if (!_available || Singleton<DataPersistent>.Instance.getMainPlayer ().getClanSys().hasClan()) {
			finishAnim();
		} else {
			initAnim();
		}
	}

	private void initAnim() {
		_notification.gameObject.SetActive(true);
		if (CCActionManager.Instance.NumberOfRunningActionsInTarget (_notification.transform) > 0) {
			return;
		}
		// The scale is reset to 1 before the pulse is added, so each 1.5-to-1 cycle starts from
		// rest.
		_notification.transform.localScale = Vector3.one;

		float flickerDuration = 0.5f;
		float flickerScale = 1.5f;
		CCScaleTo scaleUp = new CCScaleTo (flickerDuration, flickerScale);
		CCScaleTo scaleDown = new CCScaleTo (flickerDuration, 1f);
		CCSequence seq = new CCSequence (scaleUp, scaleDown);
		CCRepeatForever repeat = new CCRepeatForever (seq);
		CCActionManager.Instance.AddAction (repeat, _notification.transform, false);
	}

	private void finishAnim() {
		CCActionManager.Instance.RemoveAllActionsFromTarget (_notification.transform);
		_notification.gameObject.SetActive(false);
	}
}
