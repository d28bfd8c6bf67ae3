/*
 * Extends the resource counter for builders with a shortcut that opens the shop at the builder
 * offer and a badge that can pulse. The shortcut is hidden once the player's maximum builder count
 * reaches the MAX_BUILDERS global. This is checked when a battle map scene loads, when checks is
 * called, and whenever the counter's values change.
 */
using UnityEngine;
using Cocos2D;

public class GUIBuilderCounter : ResourceCounter
{
	private GameObject _buyExtraBuilder;
	private GameObject _notificationBadge;

	public GUIBuilderCounter() : base()
	{}

	protected override void Awake()
	{
		base.Awake();

		_buyExtraBuilder = transform.Search ("AddBuilderSignal").gameObject;
		_notificationBadge = transform.Search ("NotificationBadge").gameObject;

		// After this subscription, checkBuyExtraButton also runs each time a battle map scene
		// finishes loading.
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += checkBuyExtraButton;
	}

	public void checks() {
		checkBuyExtraButton (SingletonMono<SceneManager>.Instance.getCurScene ());
	}

	/// <summary>
	/// The shortcut does nothing during the tutorial. Otherwise it scrolls the shop to the builder
	/// entry and then opens it on the "Treasure" tab.
	/// </summary>
	public void clickInAddBuilder() {
		if (!SingletonMono <GameInfo> .Instance.playingTutorial) {
			SingletonMono<GUIManager>.Instance.getGUIDialogContent<GUIShopDialog>(GUIManager.EDialogs.ShopDialog).ScrollToBuilder();
			SingletonMono<GUIManager>.Instance.showShop ("Treasure");
		}
	}

	/// <summary>
	/// The scene argument is not used. Nothing in this class makes the shortcut active again once
	/// it is hidden.
	/// </summary>
	private void checkBuyExtraButton(GameScene gameScene)
	{
		int maxBuilders = Singleton<DataPersistent>.Instance.getMainPlayer ().getResourceManager ().getMaxValue(EResource.BUILDER);
		if (maxBuilders >= BaseModel<GlobalsModel>.FindByName("MAX_BUILDERS").NumberValue) {
			_buyExtraBuilder.SetActive(false);
		}
	}

	protected override void changeValues(int currentValue, int maxValue)
	{
		// Every change to the value first updates the base counter display and then checks the cap
		// again.
		base.changeValues(currentValue, maxValue);
		checkBuyExtraButton(SingletonMono<SceneManager>.Instance.getCurScene());
	}

	public void initAnim() {
		float flickerDuration = 0.5f;
		float flickerScale = 1.5f;
		CCScaleTo scaleUp = new CCScaleTo (flickerDuration, flickerScale);
		CCScaleTo scaleDown = new CCScaleTo (flickerDuration, 1f);
		CCSequence seq = new CCSequence (scaleUp, scaleDown);
		CCRepeatForever repeat = new CCRepeatForever (seq);
		// Each cycle scales the badge to 1.5 and back over one second, repeated until finishAnim
		// removes every action on the badge.
		CCActionManager.Instance.AddAction (repeat, this._notificationBadge.transform, false);

	}

	public void finishAnim() {
		CCActionManager.Instance.RemoveAllActionsFromTarget (this._notificationBadge.transform);
	}
}
