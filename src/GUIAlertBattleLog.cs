/*
 * Shows a dialog that lists defence battles still in the Alert state, with a crowns total and a
 * status picture. At init it either waits for the scene-load event or handles the current scene at
 * once. In a village, if any Alert replay exists, it shows itself; when a league promotion is
 * pending, it shows the promotion dialog first and reopens itself from that dialog's OK callback.
 * updateData rebuilds the status, list and crown text, and pressing OK moves every Alert replay to
 * NotSeen.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIAlertBattleLog : GUIDialogContent
{
	public GUIBattleLogElement _battleLogElemntPrefab;

	private UIList _list;

	private List<Prot2D.Replay.IShortReplayLog> _elementShowing;

	private TMPro.TextMeshProUGUI _crownText;
	private TMPro.TextMeshProUGUI _topText;
	private TMPro.TextMeshProUGUI _botText;

	/// <summary>
	/// Read only in onDisable, together with _beenTeleported, to choose which status image to
	/// release.
	/// </summary>
	[SerializeField]
	private int _lifesRemoved;
	[SerializeField]
	private bool _beenTeleported;

	private GameObject _nothing;
	private GameObject _kickOut;
	private GameObject _lifesLost;

	protected override void init()
	{
		base.init ();

		_list = transform.Find("ListContainer/Scroll/List").GetComponent<UIList>();
		_crownText = transform.Find("Crowns/Text").GetComponent<TMPro.TextMeshProUGUI>();
		_topText = transform.Find("TopText").GetComponent<TMPro.TextMeshProUGUI>();
		_botText = transform.Find("BotText").GetComponent<TMPro.TextMeshProUGUI>();
		_nothing = transform.Find("Nothing").gameObject;
		_kickOut = transform.Find("KickOut").gameObject;
		_lifesLost = transform.Find("LifesLost").gameObject;

		// While the game is still starting, the handler waits for the load event; otherwise it
		// runs at once on the current scene.
		if(SingletonMono<SceneManager>.Instance.isStartingTheGame()) { SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.onBattleMapSceneWasLoaded; }
		else { onBattleMapSceneWasLoaded(SingletonMono<SceneManager>.Instance.getCurScene()); }
	}
	public override void onDisable()
	{
		base.onDisable ();

		// Clears the image reference before unloading its cached sprite; the teleport case takes
		// precedence over the lives check.
		if(_beenTeleported)
		{
			_kickOut.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = null;
			Prot2DSpriteCache.Instance.unloadSprite("kickedout");
		}
		else if(_lifesRemoved <= 0)
		{
			_nothing.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = null;
			Prot2DSpriteCache.Instance.unloadSprite("items/complements/VillageEntityGUI");
		}
	}
	private void onBattleMapSceneWasLoaded(GameScene gameScene)
	{
		// Non-village scenes are ignored and leave the subscription in place, so the check runs
		// again on each load until a village scene arrives.
		if(gameScene.isVillage())
		{
			if(checkIfNewAttacks())
			{
				checkIfBeenTeleport();

				Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().updateStateChangeLeagueWithLastDefenders();

				// A pending promotion is shown first; this dialog is hidden and reopened later
				// through showAfterPromote when the player presses OK.
				if(Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().hasAnyPromoteLeague())
				{
					GUIPromotionDialog dialog = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialogOLD").GetComponent<GUIPromotionDialog>();
					dialog.onPressOk += this.showAfterPromote;

					SingletonMono<BothGUIManager>.Instance.showOtherGUIByName("PromotionDialogOLD",true);
					if(_dialog.isVisible()){ hide(); }
				}
				else
				{
					show();
				}
				
			}
			else if(_dialog.isVisible())
			{
				hide();
			}
			// Removing the handler here means the alert check runs only once per subscription made
			// in init.
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= this.onBattleMapSceneWasLoaded;
		}
	}
	public void showAfterPromote()
	{
		GUIPromotionDialog dialog = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialogOLD").GetComponent<GUIPromotionDialog>();
		// Unsubscribing stops later OK presses on the shared promotion dialog from reopening this
		// alert.
		dialog.onPressOk -= this.showAfterPromote;

		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.AlertBattleLogDialog,null,null);
	}
	private bool checkIfNewAttacks()
	{
		IList<Prot2D.Replay.IShortReplayLog>	replayList = null;
		
		//get the attacks I have
		replayList = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();
		
		// A single Alert entry is enough, and an empty log returns false.
		for(int i = 0; i < replayList.Count; ++i)
		{
			if(replayList[i].getState() == Prot2D.Replay.ReplayLog.State.Alert)
			{
				return true;
			}
		}
		return false;
	}
	private bool checkIfBeenTeleport()
	{
		return false;
	}
	protected override void updateData()
	{
		setStatus();
		generateList();
		setCrownValue();
	}
	private void setStatus()
	{
		_nothing.gameObject.SetActive(true);
		_lifesLost.gameObject.SetActive(false);
		_kickOut.gameObject.SetActive(false);

		var tex = Resources.Load<Sprite>("tutorial/tutorial_women_scared");
		_nothing.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = tex;
		// Rotating 180 degrees on Y mirrors the picture horizontally.
		_nothing.transform.GetChild(0).localRotation = Quaternion.Euler(0,180,0);

		_topText.color = ColorExtensions.darkYellow;
		_topText.text = TextModel.findByNameAndReplaceLbs(TID.TID_ALERT_BATTLE_LOG_MORE_DETAILS);
		_botText.gameObject.SetActive(false);
	}
	private void generateList()
	{
		_elementShowing = new List<Prot2D.Replay.IShortReplayLog>();

		// Walks the children backwards so removing one doesn't shift the indexes still to visit.
		// Detaching before Destroy matters because Destroy takes effect at frame end, and the
		// child would otherwise still be laid out by Reposition. Only GUIBattleLogElement children
		// are removed.
		for(int i = _list.transform.childCount - 1; i >= 0; --i)
		{
			Transform child = _list.transform.GetChild(i);
			if(child.GetComponent<GUIBattleLogElement>() != null)
			{
				child.SetParent(null);
				GameObject.Destroy(child.gameObject);
			}
		}

		IList<Prot2D.Replay.IShortReplayLog>	replayList = null;

		//get the attacks I have
		replayList = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();

		// Adds entries in reverse of the stored order, keeping only Alert entries, and records
		// each shown log in _elementShowing.
		for(int i = replayList.Count - 1; i >= 0 ; --i)
		{
			if(replayList[i].getState() == Prot2D.Replay.ReplayLog.State.Alert)
			{
				this.generateElement(_list.transform, replayList[i]);
				_elementShowing.Add(replayList[i]);
			}
		}
		_list.Reposition(false);
		_list.resize(0,0);
	}
	private void generateElement(Transform parent, Prot2D.Replay.IShortReplayLog log)
	{
		GUIBattleLogElement element = GameObject.Instantiate<GUIBattleLogElement>(_battleLogElemntPrefab);
		element.init(null);
		element.updateData(log);
		element.transform.SetParent(parent);
		element.transform.localScale = Vector3.one;
		// Rows are display-only here, so their button is disabled.
		element.GetComponent<UIButton>().interactable = false;
	}
	public void setCrownValue()
	{
		int crown = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getCrownsLostInDefenderBattles();
		
		// Only positive values get a sign: 3 shows "+3", 0 shows "0", and -2 shows "-2" from
		// ToString.
		_crownText.text = (crown > 0 ? "+" : (string.Empty)) + crown.ToString();
		_crownText.color = Color.white;
	}
	public void clickInOk()
	{
		// Marking the alerts NotSeen makes checkIfNewAttacks return false on the next village
		// load, so the dialog stops reappearing.
		Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().setAllReplaysState(Prot2D.Replay.ReplayLog.State.Alert, Prot2D.Replay.ReplayLog.State.NotSeen);
		hide();
	}
}
