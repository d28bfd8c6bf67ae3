/*
 * Drives the chest dialog through three child panels: a roulette, a chest-to-open screen and a
 * chest-opening screen, and init gives each of them a reference back to this dialog. Each data
 * refresh shows the current league name and sprite. Unless openChestNextUpdateData(false) was
 * called first, the refresh also hides both chest panels and passes the player's last opened chest
 * to the roulette. createItemAndShowOpenChestScreen builds a chest item and shows it on the
 * chest-to-open screen. showChestOpening then opens that chest in the player's chest system and
 * hands the item to the opening panel. cancelOpenChest destroys the item, cancels the opening in
 * the chest system and goes back.
 */
using Cocos2D;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

/*
 * GUIChestDialog
 */
public class GUIChestDialog : GUIDialogContent {
	/*
	 * public
	 */ 
	public GUIChestItem _prefabItem;
	
	/*
	 * private
	 */
	private TextMeshProUGUI _chestLeagueText;
	private Image _leagueImage;
	private GUIChestRoulette _roulette;
	private GUIChestToOpen _openChest;
	private GUIChestOpening _openingChest;
	private ChestProperties _chestOpenend;
	
	/// <summary>
	/// Starts true so the first refresh resets the panels. openChestNextUpdateData(false) skips the
	/// reset for one refresh only, because updateData sets the flag back to true at its end.
	/// </summary>
	private bool _openChestWhenUpdate = true;
	
	/***********************************************************************/
	/* INIT/UPDATE
	/***********************************************************************/
	protected override void init() {
		base.init();
		_chestLeagueText = transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();
		_leagueImage = transform.Find("HeaderText/LeagueImage").GetComponent<Image>();
		
		_roulette = transform.Find("Roulette").GetComponent<GUIChestRoulette>();
		_roulette.init(this);
		
		_openChest = transform.Find("ChestToOpen").GetComponent<GUIChestToOpen>();
		_openChest.init(this);
		
		_openingChest = transform.Find("ChestOpening").GetComponent<GUIChestOpening>();
		_openingChest.init(this);
	}
	
	protected override void updateData() {
		base.updateData();
		
		LeaguesModel league = Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().getCurrent();
		_chestLeagueText.text = TextModel.findByNameAndReplaceLbs(league.LeagueName);
		_leagueImage.sprite = Prot2DSpriteCache.Instance.getGUISprite(league.ExportName);
		
		if(_openChestWhenUpdate) {
			ChestCardSystem chestSys = Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem();
			_chestOpenend = chestSys.getLastChestOpened();
			
			// Both chest panels are hidden before the roulette gets the chest, so a refresh always
			// lands back on the roulette view.
			_openChest.gameObject.SetActive(false);
			_openingChest.gameObject.SetActive(false);
			
			_roulette.updateData(_chestOpenend);
		}
		// Runs whether or not the reset happened, so a skip requested by openChestNextUpdateData
		// lasts for one refresh only.
		_openChestWhenUpdate = true;
	}
	/***********************************************************************/
	
	
	
	/***********************************************************************/
	/* OPEN CHEST
	/***********************************************************************/
	#region openChest
	
	private void openChest(ChestProperties chestProperties) {
		// Forwards with dailyChest and index 0. Because chestProperties is passed, the other
		// overload takes its non-null branch and stores it directly.
		this.openChest(ChestSequenceQuality.dailyChest, 0, chestProperties);
	}
	
	/// <summary>
	/// With null properties, asks the chest system for the chest at index in the sequence of the
	/// given quality, then reads it back through getLastChestOpened. The stored chest is therefore
	/// whatever getChestFromSequence left as the last opened chest.
	/// </summary>
	private void openChest(ChestSequenceQuality chestQuality, int index, ChestProperties chestProperties = null) {
		if (chestProperties == null)
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().getChestFromSequence(chestQuality, index);
			this._chestOpenend = Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().getLastChestOpened();
		}
		else {
			this._chestOpenend = chestProperties;
		}
	}

	/// <summary>
	/// Wraps a bare probability model in fresh ChestProperties whose chestSize comes from the
	/// model's ChestType. The other fields, such as the chosen cards, keep their defaults.
	/// </summary>
	public void createItemAndShowOpenChestScreen(ChestProbabilityModel chestModel) {
		var chestProperties = new ChestProperties();
		chestProperties.model = chestModel;
		chestProperties.chestSize = chestModel.ChestType;

		this.createItemAndShowOpenChestScreen(chestProperties);
	}

	public void createItemAndShowOpenChestScreen(ChestProperties chestProperties) {
		
		// init must run before updateData, because it caches the Image that updateData sets the
		// sprite on.
		GUIChestItem item = Instantiate(_prefabItem);
		item.init();
		
		this.openChest(chestProperties);
		item.updateData(chestProperties.model, this._chestOpenend);
		// The roulette is not faded here, and all elements are visible from the start.
		showOpenChestScreen(item, false, true);
	}
	
	/// <summary>
	/// Pass fadeOutRoulette as true when the item comes from the roulette, so the roulette hides
	/// while the chest screen takes over.
	/// </summary>
	public void showOpenChestScreen(GUIChestItem item, bool fadeOutRoulette = true, bool allVisibleAtStart = false) {
		
		_openChest.updateData(item, allVisibleAtStart);
		if(fadeOutRoulette) {
			_roulette.hide();
		}
	}
	
	#endregion
	/***********************************************************************/
	
	/***********************************************************************/
	/* OPENING CHEST
	/***********************************************************************/
	public void showChestOpening(GUIChestItem item, bool isBuyChest = false) {
		Locator.getEffectSys().playEffect("Chest Open", null);
		// The chest system opens the chest before the opening panel reads it.
		// GUIChestOpening.setChest takes the last opened chest and the current dust count from the
		// chest system, so swapping these two calls would show stale data.
		Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().openChest(item.getChest(), isBuyChest);
		
		_openingChest.updateData(item);
		_openChest.hide();
	}
	
	public void cancelOpenChest() {
		// The item comes from the chest-to-open screen, which is left behind on cancel.
		Destroy(_openChest.getItem());
		Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().cancelOpenChest();
		_dialog.clickInBack();
	}
	
	public override void onDisable() {
		base.onDisable();
		// Hiding the opening panel also triggers its own OnDisable, which destroys the chest item
		// it holds.
		_openingChest.gameObject.SetActive(false);
	}
	
	public void openChestNextUpdateData(bool openChest) {
		_openChestWhenUpdate = openChest;
	}
	
	public GUIChestItem getPrefab() {
		return _prefabItem;
	}
	
	/***********************************************************************/
}
