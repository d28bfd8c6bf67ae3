/*
 * Hub of the village GUI. It owns the dialog pages (through GUIDialogManager and the one GUIGenericDialog
 * frame), remembers which entity and model the open page works on, keeps track of the pop-ups that block
 * the map, and drives the building action buttons and the HUD pieces that are shared between buildings
 * (name and level labels, move arrows, the accept/decline buttons of a building being placed and the
 * upgrade, remove and repair bars). It also spends gems, starts attacks and opens the shop.
 *
 * Opening a page pushes the current entity/model and makes the ones given current; restoreLastData pops
 * them back, so that closing the page gives the selection back and hideDialog can show the building
 * buttons again.
 *
 * Whatever the scene has not set up when the manager wakes up is built here from blank prefabs, with the
 * values the scene would set: the dialog
 * pages (one per EDialogs value whose page class exists), the generic frame and its buttons, the building
 * buttons and their lists, the shared HUD pieces, and the parts BothGUIManager works with (alert messages,
 * the confirmation dialog, the energy and storage dialogs).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prot2D.Game;

public class GUIManager : SingletonMono<GUIManager>
{
	public enum EDialogs
	{
		InfoDataDialog,
		UpgradeDataDialog,
		ArmyCampDialog,
		SupportCampDialog,
		RepairDialog,
		AttackStationDialog,
		ResearchLabDialog,
		AttackSummaryDialog,
		BarrackDialog,
		BeastDialog,
		HeroAltarDialog,
		SpellHouseDialog,
		DefenseArmyDialog,
		Shop,
		ShopDialog,
		EnterShopDialog,
		OfferDialog,
		CardShopDialog,
		ChestDialog,
		ChestInfoDialog,
		AchievementDialog,
		DailyQuestDialog,
		QuestDialog,
		ClanDialog,
		CreateClanDialog,
		DonateTroopDialog,
		BattleLogDialog,
		AlertBattleLogDialog,
		RankDialog,
		LeagueDialog,
		HonorPayoutDialog,
		ClanHonorPayoutDialog,
		TournamentDialog,
		FinishTournamentDialog,
		ShowdownDialog,
		ShowdownBrackets,
		ShowdownBatteLogDialog,
		FinishShowdownDialog,
		PreAttackDialog,
		SettingsDialog,
		ConfigDialog,
		SIZE
	}

	public delegate void CloseAllDialogs();

	/// <summary>
	/// Raised by hideAllDialogs after every page and pop-up was told to hide.
	/// </summary>
	public event CloseAllDialogs onCloseAllDialogs;

	/// <summary>
	/// Set by the showdown attack button before it checks the attack conditions; a showdown attack does not
	/// spend attack energy. goToAttack clears it.
	/// </summary>
	public bool Showdown { get; set; }

	[Header("Dialogs")]
	public GUIDialogManager _dialogManager;

	[Header("Shared HUD")]
	public BHUDNameParent _sharedName;
	public BHUDLevelParent _sharedLevel;
	public MoveArrowParent _sharedMoveArrow;
	public BHUDConstruction _sharedConstruction;
	public BHUDUpgradeBarParent[] _sharedUpgradeBars;
	public BHUDRemoveBarParent[] _sharedRemoveBars;
	public BHUDRepairBarParent[] _sharedRepairBars;

	//---------------------------------------------------------------
	// Page classes by dialog type (the page objects carry the type's name). GUIDialogManager starts two pages a frame
	// and the first village loads a few frames after the map: the pages that wait for that load while the game starts
	// (the defense alert, the battle log, the rank page's tabs, the leagues, the honor payouts, the brackets) come first,
	// so that they are started before the load.
	private static readonly EDialogs[] CONTENT_TYPES = {
		EDialogs.AlertBattleLogDialog, EDialogs.BattleLogDialog, EDialogs.RankDialog, EDialogs.LeagueDialog,
		EDialogs.HonorPayoutDialog, EDialogs.ClanHonorPayoutDialog, EDialogs.ShowdownBrackets,
		EDialogs.InfoDataDialog, EDialogs.UpgradeDataDialog, EDialogs.ArmyCampDialog, EDialogs.SupportCampDialog,
		EDialogs.RepairDialog, EDialogs.AttackStationDialog, EDialogs.ResearchLabDialog, EDialogs.AttackSummaryDialog,
		EDialogs.BarrackDialog, EDialogs.BeastDialog, EDialogs.HeroAltarDialog, EDialogs.SpellHouseDialog,
		EDialogs.DefenseArmyDialog, EDialogs.Shop, EDialogs.ShopDialog, EDialogs.EnterShopDialog, EDialogs.OfferDialog,
		EDialogs.CardShopDialog, EDialogs.ChestDialog, EDialogs.ChestInfoDialog, EDialogs.AchievementDialog,
		EDialogs.DailyQuestDialog, EDialogs.QuestDialog, EDialogs.ClanDialog, EDialogs.CreateClanDialog,
		EDialogs.DonateTroopDialog, EDialogs.TournamentDialog,
		EDialogs.FinishTournamentDialog, EDialogs.ShowdownDialog,
		EDialogs.ShowdownBatteLogDialog, EDialogs.FinishShowdownDialog, EDialogs.PreAttackDialog,
		EDialogs.SettingsDialog, EDialogs.ConfigDialog
	};

	private static readonly string[] CONTENT_CLASSES = {
		"GUIAlertBattleLog", "GUIBattleLogDialog", "GUIRankDialog", "GUILeaguesDialog",
		"GUIHonorPayoutDialog", "GUIClanHonorPayoutDialog", "GUIBracketDialog",
		"GUIInfoDataDialog", "GUIUpgradeDataDialog", "GUIArmyCampDataDialog", "GUISupportCampDataDialog",
		"GUIRepairDialog", "GUIAttackStationDialog", "GUIResearchLabDialog", "GUIAttackSummaryDialog",
		"GUIBarrackDialog", "GUIBeastDialog", "GUIHeroAltarDialog", "GUISpellHouseDialog",
		"GUIDefenseArmyDialog", "GUIShop", "GUIShopDialog", "GUIEnterShopDialog", "GUIOffersDialog",
		"GUIChestShop", "GUIChestDialog", "GUIChestInfoDialog", "GUIAchievementDialog",
		"DailyQuestDialog", "EvtaDor.Quest.GUIQuestDialog", "GUIClanDialog", "GUICreateClanDialog",
		"GUIDonateTroopDialog", "TournamentDialog",
		"TournamentFinishDialog", "GUIShowdownDialog",
		"ShowdownBattleLogDialog", "ShowdownFinishDialog", "GUIPreAttackDialog",
		"GUISettings", "GUIConfigDialog"
	};

	private const string BLANK_PREFAB_PATH = "gui/GUIManager/";
	private const int SHARED_BARS = 5;
	private const float DELAY_VIEW_DETAILS = 0.3f;
	private const int STALLED_FRAMES = 3;
	private const string PROMOTION_DIALOG = "PromotionDialogOLD";
	private const string AFTER_BATTLE_CROWNS_DIALOG = "GUIAfterBattleCrownsDialog";
	private const string LEVEL_UP_DIALOG = "LevelUpDialog";
	private const int ACHIEVEMENT_ROWS = 6;
	private const int CLAN_ROWS = 10;
	private const int SPELL_SLOTS = 4;
	private const int AVAILABLE_ROWS = 10;
	private const string SUMMARY_MENU = "Menu";

	//---------------------------------------------------------------
	private BattleMapGameEntity _currentEntity;
	private ICommonModel _currentModel;
	private List<BattleMapGameEntity> _lastEntities = new List<BattleMapGameEntity>();
	private List<ICommonModel> _lastModels = new List<ICommonModel>();

	private GUIBuildingButtonsManager _buildingButtons;
	private GUIChat _chat;
	private List<GUIElement> _guiElements = new List<GUIElement>();

	private bool _somePopUpOpen;
	private bool _pveDialogOpened;
	private bool _avoidNextOpenButton;
	private bool _dialogsInitialized;
	private bool _dialogsComplete;
	private int _registeredPages;
	private int _stalledFrames;

	private Dictionary<BattleMapGameEntity, SharedBarHooks> _hookedEntities = new Dictionary<BattleMapGameEntity, SharedBarHooks>();

	/// <summary>
	/// The listeners one entity got so that its bars appear when it starts an upgrade, a removal or a repair.
	/// </summary>
	private class SharedBarHooks
	{
		public BuildingControllerListeners.StartUpgradeListener upgrade;
		public BuildingControllerListeners.StartRemoveListener remove;
		public BuildingControllerListeners.StartRepairListener repair;
	}

	//---------------------------------------------------------------
	// INIT

	public override void Awake()
	{
		base.Awake();

		if(GetComponent<RectTransform>() == null)
		{
			gameObject.AddComponent<RectTransform>();
		}

		buildDialogs();
		buildBuildingButtons();
		buildSharedHUD();
		buildBothGUIParts();
	}

	void Start()
	{
		SceneManager sceneManager = SingletonMono<SceneManager>.Instance;
		sceneManager.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
		sceneManager.OnBattleMapStartClosing += onBattleMapStartClosing;

		if(SingletonMono<BattleMap>.InstanceNoNCreating != null)
		{
			initDialogs();
		}
	}

	/// <summary>
	/// GUIDialogManager walks the pages on the battle map's coroutine, so it starts once there is a map.
	/// </summary>
	private void initDialogs()
	{
		if(_dialogsInitialized || _dialogManager == null)
		{
			return;
		}

		_dialogsInitialized = true;
		_dialogManager.init();
	}

	/// <summary>
	/// GUIDialogManager registers two pages a frame on a coroutine, and a page whose init fails stops that
	/// coroutine. When the count of registered pages stops growing before all are in, the rest are
	/// registered and started here, each on its own, so one broken page does not take the others down.
	/// </summary>
	void Update()
	{
		if(!_dialogsInitialized || _dialogsComplete || !hasDialogs())
		{
			return;
		}

		Dictionary<EDialogs, GUIDialogContent> registered = _dialogManager.getAllDialogs();
		List<GUIDialogContent> pages = getPages();
		if(registered.Count >= pages.Count)
		{
			_dialogsComplete = true;
			return;
		}

		_stalledFrames = registered.Count == _registeredPages ? _stalledFrames + 1 : 0;
		_registeredPages = registered.Count;
		if(_stalledFrames < STALLED_FRAMES)
		{
			return;
		}

		_dialogsComplete = true;
		for(int i = 0; i < pages.Count; i++)
		{
			GUIDialogContent page = pages[i];
			if(registered.ContainsKey(page.getDialogType()))
			{
				continue;
			}

			registered.Add(page.getDialogType(), page);
			try
			{
				page.initContent(_dialogManager.getGenericDialog());
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	private List<GUIDialogContent> getPages()
	{
		List<GUIDialogContent> pages = new List<GUIDialogContent>();
		Transform contents = _dialogManager.transform.Find("Dialogs/Contents");
		if(contents != null)
		{
			foreach(Transform child in contents)
			{
				GUIDialogContent page = child.GetComponent<GUIDialogContent>();
				if(page != null)
				{
					pages.Add(page);
				}
			}
		}
		return pages;
	}

	private void onBattleMapSceneWasLoaded(GameScene newScene)
	{
		initDialogs();

		Showdown = false;

		if(SingletonMono<SceneManager>.Instance.isVillage())
		{
			hookVillageEntities();
		}
	}

	private void onBattleMapStartClosing(GameScene curScene)
	{
		unhookAllEntities();
		_lastEntities.Clear();
		_lastModels.Clear();
		_currentEntity = null;
		_currentModel = null;
	}

	void OnDestroy()
	{
		if(GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}

		unhookAllEntities();

		if(SingletonMono<SceneManager>.InstanceNoNCreating != null)
		{
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
			SingletonMono<SceneManager>.Instance.OnBattleMapStartClosing -= onBattleMapStartClosing;
		}
	}

	//---------------------------------------------------------------
	// DIALOGS

	public bool openDialog(EDialogs type, ICommonModel model = null, BattleMapGameEntity entity = null)
	{
		if(!hasDialogs())
		{
			Debug.LogWarning("GUIManager: the dialogs are not ready, cannot open " + type);
			return false;
		}

		GUIGenericDialog generic = _dialogManager.getGenericDialog();
		if(generic == null || !generic.isVisible())
		{
			_lastEntities.Clear();
			_lastModels.Clear();
		}

		_lastEntities.Add(_currentEntity);
		_lastModels.Add(_currentModel);
		// without an entity the page is about the selected one (the building buttons pass none)
		if(entity != null)
		{
			_currentEntity = entity;
		}
		_currentModel = model;

		if(type == EDialogs.PreAttackDialog)
		{
			_pveDialogOpened = true;
		}

		if(_buildingButtons != null && _buildingButtons.isShowingButtons())
		{
			_buildingButtons.hideButtons(false);
		}

		bool opened = _dialogManager.openDialog(type);
		if(!opened)
		{
			Debug.LogWarning("GUIManager: there is no dialog " + type);
			restoreLastData();
		}

		return opened;
	}

	public GUIDialogContent getGUIDialogContent(EDialogs type)
	{
		if(!hasDialogs())
		{
			return null;
		}

		return _dialogManager.getDialog(type);
	}

	/// <summary>
	/// The page of that type as T, or the T component on the page's object.
	/// </summary>
	public T getGUIDialogContent<T>(EDialogs type) where T : Component
	{
		GUIDialogContent content = getGUIDialogContent(type);
		if(content == null)
		{
			return null;
		}

		T result = content as T;
		if(result == null)
		{
			result = content.GetComponent<T>();
		}
		return result;
	}

	/// <summary>
	/// Hides the dialog frame with every page in it and the registered pop-ups. hideButtons also hides the
	/// building buttons (keeping the selection).
	/// </summary>
	public void hideAllDialogs(bool hideButtons = true)
	{
		if(_dialogManager != null && _dialogManager.getGenericDialog() != null && _dialogManager.getGenericDialog().isVisible())
		{
			_dialogManager.hideAll();
		}

		List<GUIElement> elements = new List<GUIElement>(_guiElements);
		for(int i = 0; i < elements.Count; i++)
		{
			GUIElement element = elements[i];
			if(element == null || element is GUIGenericDialog)
			{
				continue;
			}

			if(element.isVisible() && !element.isHiding())
			{
				element.hide();
			}
		}

		if(_lastEntities.Count > 0)
		{
			_currentEntity = _lastEntities[0];
			_currentModel = _lastModels[0];
			_lastEntities.Clear();
			_lastModels.Clear();
		}

		_pveDialogOpened = false;

		if(hideButtons && _buildingButtons != null && _buildingButtons.isShowingButtons())
		{
			_buildingButtons.hideButtons(false);
		}

		if(onCloseAllDialogs != null)
		{
			onCloseAllDialogs();
		}
	}

	/// <summary>
	/// Called when a page or pop-up closes: with a selected village entity and no page left open, its
	/// buttons come back (once skipped after avoidNextOpenButton).
	/// </summary>
	public void hideDialog()
	{
		if(_avoidNextOpenButton)
		{
			_avoidNextOpenButton = false;
			return;
		}

		if(_currentEntity == null || _buildingButtons == null)
		{
			return;
		}

		if(SingletonMono<SceneManager>.InstanceNoNCreating == null || !SingletonMono<SceneManager>.Instance.isVillage())
		{
			return;
		}

		GUIGenericDialog generic = _dialogManager != null ? _dialogManager.getGenericDialog() : null;
		if(generic != null && generic.isVisible() && !generic.isHiding())
		{
			return;
		}

		if(_currentEntity.getController() != null && _currentEntity.getController().isSelected())
		{
			_buildingButtons.showButtons(_currentEntity, true);
		}
	}

	public string eDialogToStringHeader(EDialogs type, GUIDialogContent content)
	{
		ICommonModel model = _currentModel;
		if(model == null && content != null && content.getEntity() != null)
		{
			model = content.getEntity().getCommonModel();
		}

		switch(type)
		{
			case EDialogs.InfoDataDialog:
			case EDialogs.ArmyCampDialog:
			case EDialogs.SupportCampDialog:
			case EDialogs.AttackStationDialog:
			case EDialogs.BarrackDialog:
			case EDialogs.BeastDialog:
			case EDialogs.HeroAltarDialog:
			case EDialogs.SpellHouseDialog:
			case EDialogs.DefenseArmyDialog:
				return model != null ? modelNameAndLevel(model, model.getLevel()) : string.Empty;
			case EDialogs.UpgradeDataDialog:
				if(model == null)
				{
					return TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_DIALOG_HEADER);
				}
				return TextModel.findByNameAndReplaceLbs(TID.TID_UPGRADE_DIALOG_HEADER,
					new KeyValuePair<string, string>("<name>", TextModel.findByNameAndReplaceLbs(model.getNameTID())),
					new KeyValuePair<string, string>("<level>", (model.getLevel() + 1).ToString()));
			case EDialogs.ResearchLabDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_RESEARCH_LAB_HEADER);
			case EDialogs.RepairDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_REPAIR_DIALOG_HEADER);
			case EDialogs.AttackSummaryDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_ARMY_TRAINING);
			case EDialogs.Shop:
			case EDialogs.ShopDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_WORD_SHOP);
			case EDialogs.EnterShopDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_ENTER_SHOP);
			case EDialogs.OfferDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_OFFER_DIALOG_HEADER);
			case EDialogs.CardShopDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_CARD_SHOP);
			case EDialogs.ChestDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_OPEN_CHEST);
			case EDialogs.ChestInfoDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_CHEST_INFO_HEADER);
			case EDialogs.AchievementDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_WORD_ACHIEVEMENTS);
			case EDialogs.DailyQuestDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_DAILY_QUEST_HEADER);
			case EDialogs.QuestDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_WORD_QUESTS);
			case EDialogs.ClanDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_WORD_CLAN);
			case EDialogs.CreateClanDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_CREATE_A_CLAN);
			case EDialogs.DonateTroopDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_DONATE_TROOP_DIALOG_HEADER);
			case EDialogs.BattleLogDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_BATTLE_LOG_HEADER);
			case EDialogs.AlertBattleLogDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_ALERT_BATTLE_LOG_HEADER);
			case EDialogs.RankDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_WORD_RANK);
			case EDialogs.LeagueDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_LEAGUES_DIALOG_TITLE);
			case EDialogs.HonorPayoutDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_HONOR_REWARD);
			case EDialogs.ClanHonorPayoutDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_RANK_CLAN_RANK_REWARD);
			case EDialogs.TournamentDialog:
			case EDialogs.FinishTournamentDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_ENTER_TOURNAMNET_TITLE);
			case EDialogs.ShowdownBrackets: return TextModel.findByNameAndReplaceLbs(TID.TID_BRACKET_DIALOG_HEADER);
			case EDialogs.ShowdownBatteLogDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_SHOWDOWN_BATTLE_LOG_DIALOG_HEADER);
			case EDialogs.PreAttackDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BANDIT_CAMPAIGN);
			case EDialogs.SettingsDialog:
			case EDialogs.ConfigDialog: return TextModel.findByNameAndReplaceLbs(TID.TID_WORD_SETTINGS);
		}
		return string.Empty;
	}

	private string modelNameAndLevel(ICommonModel model, int level)
	{
		string name = TextModel.findByNameAndReplaceLbs(model.getNameTID());
		string levelText = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, new KeyValuePair<string, string>("<level>", level.ToString()));
		return name + " " + levelText;
	}

	private bool hasDialogs()
	{
		return _dialogManager != null && _dialogManager.getAllDialogs() != null;
	}

	//---------------------------------------------------------------
	// CURRENT ENTITY / MODEL

	public BattleMapGameEntity getCurrentEntity()
	{
		return _currentEntity;
	}

	public ICommonModel getCurrentModel()
	{
		return _currentModel;
	}

	public void setEntity(BattleMapGameEntity entity)
	{
		_currentEntity = entity;
	}

	public void setModel(ICommonModel model)
	{
		_currentModel = model;
	}

	/// <summary>
	/// Gives back the entity and model that were current before the last page was opened.
	/// </summary>
	public void restoreLastData()
	{
		int last = _lastEntities.Count - 1;
		if(last < 0)
		{
			return;
		}

		_currentEntity = _lastEntities[last];
		_currentModel = _lastModels[last];
		_lastEntities.RemoveAt(last);
		_lastModels.RemoveAt(last);
	}

	//---------------------------------------------------------------
	// POP-UPS

	public bool isSomePopUpOpen()
	{
		return _somePopUpOpen;
	}

	public void setSomePopUpOpen(bool open)
	{
		_somePopUpOpen = open;
	}

	/// <summary>
	/// Recomputes whether a pop-up still blocks the map; the element being hidden does not count.
	/// </summary>
	public void checkSomePopUpOpen(GUIElement hiding = null)
	{
		bool open = false;

		for(int i = 0; i < _guiElements.Count && !open; i++)
		{
			open = isOpenPopUp(_guiElements[i], hiding);
		}

		if(!open && _dialogManager != null)
		{
			open = isOpenPopUp(_dialogManager.getGenericDialog(), hiding);
		}

		if(!open && SingletonMono<BothGUIManager>.InstanceNoNCreating != null)
		{
			open = isOpenPopUp(SingletonMono<BothGUIManager>.Instance.getConfirmationDialog(), hiding);
		}

		if(!open && getChat() != null)
		{
			open = _chat.getChatStatus() == GUIChat.EChatStatus.OPEN_FULL;
		}

		_somePopUpOpen = open;
	}

	private bool isOpenPopUp(GUIElement element, GUIElement hiding)
	{
		return element != null && element != hiding && element.isVisible() && !element.isHiding();
	}

	public void addGUIElement(GUIElement element)
	{
		if(element != null && !_guiElements.Contains(element))
		{
			_guiElements.Add(element);
		}
	}

	public void removeGUIElement(GUIElement element)
	{
		_guiElements.Remove(element);
	}

	public bool isPVEDialogOpenend()
	{
		return _pveDialogOpened;
	}

	public void setPVEDialogOpenend(bool opened)
	{
		_pveDialogOpened = opened;
	}

	//---------------------------------------------------------------
	// CHAT

	public GUIChat getChat()
	{
		if(_chat == null)
		{
			_chat = FindObjectOfType<GUIChat>();
		}
		return _chat;
	}

	public void setGUIChat(GUIChat chat)
	{
		_chat = chat;
	}

	//---------------------------------------------------------------
	// GEMS

	/// <summary>
	/// Takes the gems from the player. Without enough gems nothing is taken and the behaviour given (by
	/// default: the shop offer in the village, a red message elsewhere) runs. The callers send their own
	/// command to the server.
	/// </summary>
	public bool spendGems(int gems, INotEnoughtResourcesBehaviour notEnoughGems = null)
	{
		if(gems <= 0)
		{
			return true;
		}

		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		if(player == null)
		{
			return false;
		}

		ResourceManager resources = player.getResourceManager();
		if(resources.getCurrentValue(EResource.GEMS) < gems)
		{
			if(notEnoughGems == null)
			{
				if(SingletonMono<SceneManager>.Instance.isVillage())
				{
					notEnoughGems = new NotEnoughtGemsOpenShop();
				}
				else
				{
					notEnoughGems = new NotEnoughtGemsShowRedMsg();
				}
			}
			notEnoughGems.notEnoughtResources();
			return false;
		}

		resources.modifyCurrentValue(EResource.GEMS, -gems);
		return true;
	}

	//---------------------------------------------------------------
	// SHOP

	/// <summary>
	/// Opens the shop and presses the button of the category (named "&lt;category&gt;Category").
	/// </summary>
	public void showShop(string category)
	{
		if(!openDialog(EDialogs.Shop))
		{
			return;
		}

		GUIDialogContent shop = getGUIDialogContent(EDialogs.Shop);
		if(shop == null || string.IsNullOrEmpty(category))
		{
			return;
		}

		Button button = shop.transform.Search<Button>(category + "Category");
		if(button == null)
		{
			button = shop.transform.Search<Button>(category);
		}
		if(button != null)
		{
			button.onClick.Invoke();
		}
	}

	/// <summary>
	/// Refreshes the shop pages that are open (counts of buildings left, prices).
	/// </summary>
	public void updateShopData()
	{
		refreshIfOpen(EDialogs.Shop);
		refreshIfOpen(EDialogs.ShopDialog);
	}

	private void refreshIfOpen(EDialogs type)
	{
		GUIDialogContent content = getGUIDialogContent(type);
		if(content != null && content.gameObject.activeInHierarchy)
		{
			content.update(content.getEntity(), _currentModel);
		}
	}

	/// <summary>
	/// Closes the dialogs and starts placing a new building of that model.
	/// </summary>
	public void createBuilding(ICommonModel model)
	{
		hideAllDialogs();
		Singleton<BuildingManager>.Instance.createNewEntity(model);
	}

	//---------------------------------------------------------------
	// ATTACK

	/// <summary>
	/// Whether the player may go to attack now: an army, attack energy (not for a showdown attack), storages
	/// that are not full (unless the player already accepted it) and, when asked, no shield. When one is
	/// missing, the matching dialog or message is shown and false is returned.
	/// </summary>
	public bool checkAttackConditions(bool storageFullAccepted, bool checkShield = true)
	{
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		if(player == null)
		{
			return false;
		}

		if(!ActionConstraints.hasArmy(player))
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_ATTACK_FAIL_NO_ARMY, Color.red);
			return false;
		}

		if(!Showdown && player.getEnergySystem() != null && player.getEnergySystem().getCurrent() <= 0)
		{
			showBothGUIElement(BothGUIManager.GUIElements.RechargeEnergyDialog);
			return false;
		}

		if(!storageFullAccepted && player.getResourceManager().isFull(EResource.GOLD))
		{
			showBothGUIElement(BothGUIManager.GUIElements.StorageFullDialog);
			return false;
		}

		if(checkShield && ActionConstraints.hasShield(player))
		{
			GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
			info.headerText = TID.TID_REMOVE_SHIELD_BEFORE_BATTLE_HEADER;
			info.mainText = TID.TID_REMOVE_SHIELD_BEFORE_BATTLE;
			info.oneButton = false;
			info.acceptMethod = removeShield;
			SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
			return false;
		}

		return true;
	}

	private void removeShield()
	{
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		player.getPlayerInfo().setShieldCT(0);
		Client.sendCmd(CMD.RemoveShield);
	}

	/// <summary>
	/// Closes the dialogs and looks for an opponent; the battle map of the opponent found is loaded.
	/// </summary>
	public void goToAttack()
	{
		Showdown = false;
		hideAllDialogs(false);

		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		if(player != null && player.getFindOpponent() != null)
		{
			player.getFindOpponent().findOpponent();
		}
	}

	private void showBothGUIElement(BothGUIManager.GUIElements element)
	{
		GameObject go = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(element);
		if(go == null)
		{
			return;
		}

		GUIElement guiElement = go.GetComponent<GUIElement>();
		if(guiElement != null)
		{
			guiElement.show();
		}
		else
		{
			go.SetActive(true);
		}
	}

	//---------------------------------------------------------------
	// RANK DETAILS (after a tournament or showdown finished)

	public void ClickInViewDetailsButtonDelayed()
	{
		hideAllDialogs(false);
		callDelayed(openRankTournament);
	}

	public void ClickInViewDetailsShowdownButtonDelayed()
	{
		hideAllDialogs(false);
		callDelayed(openRankShowdown);
	}

	private void openRankTournament()
	{
		if(openDialog(EDialogs.RankDialog))
		{
			GUIRankDialog rank = getGUIDialogContent(EDialogs.RankDialog) as GUIRankDialog;
			if(rank != null)
			{
				rank.clickTournamentTab();
			}
		}
	}

	private void openRankShowdown()
	{
		if(openDialog(EDialogs.RankDialog))
		{
			GUIRankDialog rank = getGUIDialogContent(EDialogs.RankDialog) as GUIRankDialog;
			if(rank != null)
			{
				rank.clickShowdownTab();
			}
		}
	}

	private void callDelayed(Battle method)
	{
		SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), DELAY_VIEW_DETAILS,
			new InvokeTimeFinish(method), DELAY_VIEW_DETAILS, 1f);
	}

	//---------------------------------------------------------------
	// BUILDING BUTTONS

	public GUIBuildingButtonsManager getGUIBuildingButtons()
	{
		return _buildingButtons;
	}

	public void setGUIBuildingButtons(GUIBuildingButtonsManager buildingButtons)
	{
		_buildingButtons = buildingButtons;
	}

	public void showButtons(BattleMapGameEntity entity, bool force = false)
	{
		if(_buildingButtons != null && entity != null)
		{
			_buildingButtons.showButtons(entity, force);
		}
	}

	public void hideButtons(bool realHide = true)
	{
		if(_buildingButtons != null && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
		{
			_buildingButtons.hideButtons(realHide);
		}
	}

	public void resetButtons()
	{
		if(_buildingButtons != null)
		{
			_buildingButtons.refreshButtons(true);
		}
	}

	/// <summary>
	/// The next closing pop-up does not bring the building buttons back (a confirmation opened from them).
	/// </summary>
	public void avoidNextOpenButton()
	{
		_avoidNextOpenButton = true;
	}

	/// <summary>
	/// A building button was pressed. During the tutorial only the allowed buttons work. A button that has
	/// a page opens it for its entity; the others do what GUIBuildingButtonsManager says.
	/// </summary>
	public void clickInBuildingButton(GUIBuildingButton button)
	{
		if(_buildingButtons == null || button == null)
		{
			return;
		}

		GUIBuildingButtonsManager.TYPE_BUTTON type = button.getTypeButton();

		if(!_buildingButtons.isAllowAllButtons())
		{
			HashSet<GUIBuildingButtonsManager.TYPE_BUTTON> allowed = _buildingButtons.getButtonsAllowed();
			if(allowed == null || !allowed.Contains(type))
			{
				return;
			}
		}

		BattleMapGameEntity entity = button.getBMEntity() != null ? button.getBMEntity() : _currentEntity;

		if(hasDialogs() && entity != null)
		{
			GUIGenericDialog generic = _dialogManager.getGenericDialog();
			if(generic == null || !generic.isVisible())
			{
				_lastEntities.Clear();
				_lastModels.Clear();
			}

			_lastEntities.Add(_currentEntity);
			_lastModels.Add(_currentModel);
			_currentEntity = entity;
			_currentModel = entity.getCommonModel();

			EDialogs page = dialogOfButton(type, _currentModel);
			if(page != EDialogs.SIZE && _dialogManager.openDialog(page))
			{
				_buildingButtons.hideButtons(false);
				return;
			}

			restoreLastData();
		}

		_buildingButtons.clickInButton(type);
	}

	/// <summary>
	/// The page a building button opens itself, from the frame's list of buttons and pages (SIZE: none). An army
	/// camp's info is its own page: the army it houses, which can be sent away from there.
	/// </summary>
	private EDialogs dialogOfButton(GUIBuildingButtonsManager.TYPE_BUTTON type, ICommonModel model)
	{
		if(type == GUIBuildingButtonsManager.TYPE_BUTTON.INFO && model != null && model.getTID() == TID.TID_BUILDING_ARMY_CAMP)
		{
			return EDialogs.ArmyCampDialog;
		}

		List<GUIDialogManager.GUIDialogManagerInfo> pages = _dialogManager._buttonToDialog;
		for(int i = 0; pages != null && i < pages.Count; i++)
		{
			if(pages[i].button == type)
			{
				return pages[i].dialog;
			}
		}
		return EDialogs.SIZE;
	}

	//---------------------------------------------------------------
	// SHARED HUD

	public void showSharedNameText(BattleMapGameEntity entity, bool show)
	{
		if(_sharedName == null)
		{
			return;
		}

		if(show)
		{
			if(entity != null && hasName(entity))
			{
				_sharedName.setupWith(entity, true);
			}
		}
		else if(entity == null || _sharedName.getBattleMapEntity() == null || _sharedName.getBattleMapEntity() == entity)
		{
			_sharedName.setupWith(entity, false);
		}
	}

	public void showSharedLevelText(BattleMapGameEntity entity, bool show)
	{
		if(_sharedLevel == null)
		{
			return;
		}

		if(show)
		{
			if(entity != null)
			{
				_sharedLevel.setupWith(entity, true);
			}
		}
		else if(entity == null || _sharedLevel.getBattleMapEntity() == null || _sharedLevel.getBattleMapEntity() == entity)
		{
			_sharedLevel.setupWith(entity, false);
		}
	}

	public void showSharedBuildingMoveArrow(BattleMapGameEntity entity, bool show)
	{
		if(_sharedMoveArrow == null)
		{
			return;
		}

		_sharedMoveArrow.setupWith(entity, show && entity != null);
	}

	public void showSharedConfirmationButtons(BattleMapGameEntity entity, bool show)
	{
		if(_sharedConstruction == null)
		{
			return;
		}

		if(show && entity != null)
		{
			_sharedConstruction.setupWith(entity, true);
			hookEntity(entity);
		}
		else
		{
			_sharedConstruction.setupWith(entity, false);
		}
	}

	/// <summary>
	/// Shows a free upgrade bar over the entity while it is being built or upgraded, or takes its bar away.
	/// </summary>
	public void showSharedUpgradeBar(BattleMapGameEntity entity, bool show)
	{
		if(entity == null)
		{
			return;
		}

		BHUDUpgradeBarParent bar = null;
		for(int i = 0; i < _sharedUpgradeBars.Length && bar == null; i++)
		{
			if(_sharedUpgradeBars[i].getBattleMapEntity() == entity)
			{
				bar = _sharedUpgradeBars[i];
			}
		}

		if(!show)
		{
			if(bar != null)
			{
				bar.setupWith(null, false);
			}
			return;
		}

		BattleMapEntityController controller = entity.getController();
		if(!controller.isUpgrading() && !controller.isCreating())
		{
			return;
		}

		if(bar == null)
		{
			for(int i = 0; i < _sharedUpgradeBars.Length && bar == null; i++)
			{
				if(!_sharedUpgradeBars[i].isEnable())
				{
					bar = _sharedUpgradeBars[i];
				}
			}
		}
		if(bar == null)
		{
			bar = newUpgradeBar(_sharedUpgradeBars.Length);
			_sharedUpgradeBars = append(_sharedUpgradeBars, bar);
		}

		bar.setupWith(entity, true);
		bar.show();
	}

	private void showSharedRemoveBar(BattleMapGameEntity entity)
	{
		if(entity == null || !entity.getController().isRemoving())
		{
			return;
		}

		BHUDRemoveBarParent bar = null;
		for(int i = 0; i < _sharedRemoveBars.Length && bar == null; i++)
		{
			if(_sharedRemoveBars[i].getBattleMapEntity() == entity || !_sharedRemoveBars[i].isEnable())
			{
				bar = _sharedRemoveBars[i];
			}
		}
		if(bar == null)
		{
			bar = newRemoveBar(_sharedRemoveBars.Length);
			_sharedRemoveBars = append(_sharedRemoveBars, bar);
		}

		bar.setupWith(entity, true);
	}

	private void showSharedRepairBar(BattleMapGameEntity entity)
	{
		if(entity == null || !entity.getController().isRepairing())
		{
			return;
		}

		BHUDRepairBarParent bar = null;
		for(int i = 0; i < _sharedRepairBars.Length && bar == null; i++)
		{
			if(_sharedRepairBars[i].getBattleMapEntity() == entity || _sharedRepairBars[i].getBattleMapEntity() == null)
			{
				bar = _sharedRepairBars[i];
			}
		}
		if(bar == null)
		{
			bar = newRepairBar(_sharedRepairBars.Length);
			_sharedRepairBars = append(_sharedRepairBars, bar);
		}

		bar.setupWith(entity, true);
	}

	public BHUDUpgradeBarParent[] getAllSharedUpgradeBar()
	{
		return _sharedUpgradeBars;
	}

	public BHUDRemoveBarParent[] getAllSharedRemoveBar()
	{
		return _sharedRemoveBars;
	}

	public BHUDRepairBarParent[] getAllSharedRepairBar()
	{
		return _sharedRepairBars;
	}

	public BHUDName getCurrentSharedName()
	{
		return _sharedName != null ? _sharedName.getBHUDName() : null;
	}

	private bool hasName(BattleMapGameEntity entity)
	{
		TID tid = entity.getCommonModel().getTID();
		return tid.isBuilding() || tid.isTrap() || tid.isEnvirorment();
	}

	/// <summary>
	/// The village entities get bars when they start an upgrade, a removal or a repair; those already busy
	/// get them now.
	/// </summary>
	private void hookVillageEntities()
	{
		Player defender = Singleton<DataPersistent>.Instance.getDefender();
		if(defender == null || defender.getEntitties() == null)
		{
			return;
		}

		List<Building> buildings = defender.getEntitties().getBuildings();
		for(int i = 0; i < buildings.Count; i++)
		{
			hookEntity(buildings[i]);
		}

		List<Trap> traps = defender.getEntitties().getTraps();
		for(int i = 0; i < traps.Count; i++)
		{
			hookEntity(traps[i]);
		}
	}

	private void hookEntity(BattleMapGameEntity entity)
	{
		if(entity == null || entity.getController() == null || _hookedEntities.ContainsKey(entity))
		{
			return;
		}

		SharedBarHooks hooks = new SharedBarHooks();
		hooks.upgrade = delegate { showSharedUpgradeBar(entity, true); };
		hooks.remove = delegate { showSharedRemoveBar(entity); };
		hooks.repair = delegate { showSharedRepairBar(entity); };

		IListener listeners = entity.getListenersInterface();
		listeners.addStartUpgradeListener(hooks.upgrade);
		listeners.addStartRemoveListener(hooks.remove);
		listeners.addStartRepairListener(hooks.repair);
		_hookedEntities.Add(entity, hooks);

		showSharedUpgradeBar(entity, true);
		showSharedRemoveBar(entity);
		showSharedRepairBar(entity);
	}

	private void unhookAllEntities()
	{
		foreach(KeyValuePair<BattleMapGameEntity, SharedBarHooks> pair in _hookedEntities)
		{
			if(pair.Key == null)
			{
				continue;
			}

			IListener listeners = pair.Key.getListenersInterface();
			if(listeners != null)
			{
				listeners.removeStartUpgradeListener(pair.Value.upgrade);
				listeners.removeStartRemoveListener(pair.Value.remove);
				listeners.removeStartRepairListener(pair.Value.repair);
			}
		}
		_hookedEntities.Clear();
	}

	private static T[] append<T>(T[] array, T element)
	{
		T[] result = new T[array.Length + 1];
		Array.Copy(array, result, array.Length);
		result[array.Length] = element;
		return result;
	}

	//---------------------------------------------------------------
	// WHAT THE SCENE WOULD HOLD

	/// <summary>
	/// A child made from the blank prefab of that name (a real prefab when one ships).
	/// </summary>
	private Transform createChild(Transform parent, string name)
	{
		GameObject prefab = Resources.Load<GameObject>(BLANK_PREFAB_PATH + name);
		GameObject child = prefab != null ? UnityEngine.Object.Instantiate(prefab, parent) : new GameObject();
		if(prefab == null)
		{
			child.transform.SetParent(parent, false);
		}
		child.name = name;
		return child.transform;
	}

	private Transform findOrCreateChild(Transform parent, string name)
	{
		Transform child = parent.Find(name);
		return child != null ? child : createChild(parent, name);
	}

	private T addComponent<T>(Transform target) where T : Component
	{
		T component = target.GetComponent<T>();
		return component != null ? component : target.gameObject.AddComponent<T>();
	}

	private void buildDialogs()
	{
		if(_dialogManager == null)
		{
			_dialogManager = addComponent<GUIDialogManager>(transform);
		}

		Transform dialogs = findOrCreateChild(_dialogManager.transform, "Dialogs");
		Transform contents = findOrCreateChild(dialogs, "Contents");

		if(_dialogManager._genericDialog == null)
		{
			_dialogManager._genericDialog = addComponent<GUIGenericDialog>(findOrCreateChild(dialogs, "GenericDialog"));
		}

		GUIGenericDialog generic = _dialogManager._genericDialog;
		generic.init();
		wire(generic.getExitButton(), generic.clickInExit);
		wire(generic.getBackButton(), generic.clickInBack);
		wire(generic.getBackground(), generic.clickInBackgrond);

		bool hasPages = false;
		foreach(Transform child in contents)
		{
			hasPages = hasPages || child.GetComponent<GUIDialogContent>() != null;
		}

		if(!hasPages)
		{
			for(int i = 0; i < CONTENT_TYPES.Length; i++)
			{
				Type contentClass = typeof(GUIManager).Assembly.GetType(CONTENT_CLASSES[i]);
				if(contentClass == null || contentClass.IsAbstract || !typeof(GUIDialogContent).IsAssignableFrom(contentClass))
				{
					continue;
				}

				Transform page = createChild(contents, CONTENT_TYPES[i].ToString());
				if(contentClass == typeof(GUIAttackSummaryDialog))
				{
					buildAttackSummaryTabs(page);
				}
				if(contentClass == typeof(DailyQuestDialog) || contentClass == typeof(GUIRankDialog) || contentClass == typeof(GUIShowdownDialog))
				{
					// their views count down once the page opens and sets them up: till then they wait inactive, as a prefab's would
					page.gameObject.SetActive(false);
				}
				GUIDialogContent content = (GUIDialogContent)page.gameObject.AddComponent(contentClass);
				content._type = CONTENT_TYPES[i];
				if(content is GUIAttackSummaryDialog)
				{
					wakeAttackSummary((GUIAttackSummaryDialog)content);
				}
				if(content is GUIAchievementDialog)
				{
					buildAchievementList((GUIAchievementDialog)content);
				}
				if(content is GUIHeroAltarDialog || content is GUISpellHouseDialog)
				{
					buildAvailableList(page);
				}
				if(content is DailyQuestDialog)
				{
					buildQuestBoard((DailyQuestDialog)content);
				}
				if(content is GUICreateClanDialog)
				{
					buildClanIconSelectors(content.transform);
				}
				if(content is GUIClanDialog)
				{
					buildClanLists(content.transform);
				}
				if(content is GUIRankDialog)
				{
					buildTopClansList(content.transform);
				}
				if(content is GUIAttackStationDialog)
				{
					buildSpellSlots((GUIAttackStationDialog)content);
				}
				wirePageButtons(content);
			}
		}

		if(_dialogManager._buttonToDialog == null || _dialogManager._buttonToDialog.Count == 0)
		{
			_dialogManager._buttonToDialog = new List<GUIDialogManager.GUIDialogManagerInfo>();
			addButtonToDialog(GUIBuildingButtonsManager.TYPE_BUTTON.REPAIR_TOWN_HALL, EDialogs.RepairDialog);
			addButtonToDialog(GUIBuildingButtonsManager.TYPE_BUTTON.SUPPORT_INFO, EDialogs.SupportCampDialog);
			addButtonToDialog(GUIBuildingButtonsManager.TYPE_BUTTON.ARMY_CAMP, EDialogs.ArmyCampDialog);
		}
	}

	/// <summary>
	/// The achievement page's infinite scroll: the rows it recycles while scrolling and the event that fills
	/// a row (the page's updateScroll). The page waits inactive, so the scroll wakes with its rows in place.
	/// </summary>
	private void buildAchievementList(GUIAchievementDialog page)
	{
		page.gameObject.SetActive(false);
		Transform scrollTransform = findOrCreateChild(findOrCreateChild(page.transform, "Bot"), "Scroll");
		RectTransform content = addComponent<RectTransform>(createChild(scrollTransform, "Content"));
		for(int i = 0; i < ACHIEVEMENT_ROWS; i++)
		{
			addComponent<GUIAchievementElement>(createChild(content, "Achievement" + i));
		}

		UIInfiniteScroll scroll = addComponent<UIInfiniteScroll>(scrollTransform);
		scroll.content = content;
		scroll.vertical = true;
		scroll.horizontal = false;
		if(scroll.OnNewIndexEvent == null)
		{
			scroll.OnNewIndexEvent = new UIInfiniteScroll.NewIndexEvent();
		}
		scroll.OnNewIndexEvent.RemoveAllListeners();
		scroll.OnNewIndexEvent.AddListener(page.updateScroll);
	}

	/// <summary>
	/// The bottom list of the hero altar and the spell house, with the rows of the prefab: the page makes each row its
	/// hero or spell element and drops the rows it does not need.
	/// </summary>
	private void buildAvailableList(Transform page)
	{
		Transform list = findOrCreateChild(findOrCreateChild(page, "Bot"), "List");
		for(int i = 0; i < AVAILABLE_ROWS; i++)
		{
			createChild(list, "Available" + i);
		}
	}

	/// <summary>
	/// The three selectors of a clan's flag: banner colour, symbol and symbol colour.
	/// </summary>
	private void buildClanIconSelectors(Transform page)
	{
		Transform selectors = findOrCreateChild(findOrCreateChild(page, "RightContent"), "IconSelector");
		addComponent<GUICreateClanSelectorBgColor>(findOrCreateChild(selectors, "FlagColorSelector"));
		addComponent<GUICreateClanSelectorIcon>(findOrCreateChild(selectors, "IconSelector"));
		addComponent<GUICreateClanSelectorIconColor>(findOrCreateChild(selectors, "IconColorSelector"));
	}

	/// <summary>
	/// The clan page's two infinite scrolls: the clans found (search tab) and the members of a clan (info tab), each
	/// with the rows it reuses and the tab's handler that fills a row. The page waits inactive, so the scrolls wake
	/// with their rows in place.
	/// </summary>
	private void buildClanLists(Transform page)
	{
		page.gameObject.SetActive(false);
		Transform tabs = findOrCreateChild(page, "Content");
		GUISearchClanTab search = addComponent<GUISearchClanTab>(findOrCreateChild(tabs, "TabSearchClan"));
		buildScrollRows<GUIClanInfoElement>(findOrCreateChild(search.transform, "Bot"), "Clan", CLAN_ROWS).OnNewIndexEvent.AddListener(search.updateClanInfo);
		GUIClanInfoTab info = addComponent<GUIClanInfoTab>(findOrCreateChild(tabs, "TabMyClan"));
		buildScrollRows<GUIClanUserInfo>(findOrCreateChild(info.transform, "Bot"), "Member", CLAN_ROWS).OnNewIndexEvent.AddListener(info.updateUserInfo);
	}

	/// <summary>
	/// The rank page's top clans: the rows of its infinite scroll, in place before the page (waiting inactive) wakes.
	/// </summary>
	private void buildTopClansList(Transform page)
	{
		Transform tab = findOrCreateChild(findOrCreateChild(page, "Content"), "TabTopClans");
		buildScrollRows<GUIRankClanInfo>(findOrCreateChild(tab, "Bot"), "Clan", CLAN_ROWS).OnNewIndexEvent.AddListener(addComponent<GUIRankTabTopClans>(tab).updateRankInfo);
	}

	/// <summary>
	/// A vertical infinite scroll "Scroll" under the parent whose content holds that many rows of T.
	/// </summary>
	private UIInfiniteScroll buildScrollRows<T>(Transform parent, string rowName, int rows) where T : Component
	{
		Transform scrollTransform = findOrCreateChild(parent, "Scroll");
		RectTransform content = addComponent<RectTransform>(findOrCreateChild(scrollTransform, "Content"));
		for(int i = 0; i < rows; i++)
		{
			addComponent<T>(createChild(content, rowName + i));
		}

		UIInfiniteScroll scroll = addComponent<UIInfiniteScroll>(scrollTransform);
		scroll.content = content;
		scroll.vertical = true;
		scroll.horizontal = false;
		if(scroll.OnNewIndexEvent == null)
		{
			scroll.OnNewIndexEvent = new UIInfiniteScroll.NewIndexEvent();
		}
		scroll.OnNewIndexEvent.RemoveAllListeners();
		return scroll;
	}

	/// <summary>
	/// The daily quest board: one register view per quest slot.
	/// </summary>
	private void buildQuestBoard(DailyQuestDialog page)
	{
		DailyQuestBoardView board = page.DailyQuestBoardView;
		board.QuestRegisterViews = new QuestRegisterView[DailyQuests.NUM_QUESTS];
		for(int i = 0; i < board.QuestRegisterViews.Length; i++)
		{
			board.QuestRegisterViews[i] = addComponent<QuestRegisterView>(createChild(board.transform, "QuestRegister" + i));
		}
	}

	/// <summary>
	/// The army summary's tab menu (army, troops, spells, beasts, heroes) and a page for each tab, in place before the
	/// summary wakes (it takes its pages and menu then). The menu wakes now, with its tabs; the summary waits.
	/// </summary>
	private void buildAttackSummaryTabs(Transform page)
	{
		Transform menu = createChild(page, SUMMARY_MENU);
		Type[] tabPages = { typeof(GUIArmyContent), typeof(GUIEquipUnitsContent), typeof(GUIEquipSpellsContent),
			typeof(GUIEquipBeastContent), typeof(GUIEquipHeroesContent) };
		for(int i = 0; i < tabPages.Length; i++)
		{
			string tab = ((GUIAttackSummaryDialog.SummaryTab)i).ToString();
			addComponent<GUISimpleTab>(createChild(menu, tab + "Tab"));
			createChild(page, tab).gameObject.AddComponent(tabPages[i]);
		}
		addComponent<GUITabMenu>(menu);
		page.gameObject.SetActive(false);
	}

	/// <summary>
	/// The summary takes the menu built for it, then wakes (the dialogs' start puts the page away again).
	/// </summary>
	private void wakeAttackSummary(GUIAttackSummaryDialog summary)
	{
		GUITabMenu menu = summary.transform.Find(SUMMARY_MENU).GetComponent<GUITabMenu>();
		if(summary.menu != null && summary.menu != menu)
		{
			DestroyImmediate(summary.menu.gameObject);
		}
		summary.menu = menu;
		summary.gameObject.SetActive(true);
	}

	/// <summary>
	/// The spell tab's drop places: its four slots for battle (by index) and the spell book, where a spell
	/// dropped from a slot is taken out.
	/// </summary>
	private void buildSpellSlots(GUIAttackStationDialog page)
	{
		Transform selection = page.transform.Find("SpellTab/SpellEquip");
		GUISpellSelection spells = addComponent<GUISpellSelection>(selection);
		if(spells._prefab != null)
		{
			Destroy(spells._prefab.gameObject);
		}
		spells._prefab = buildSpellCard(selection);
		for(int i = 0; i < SPELL_SLOTS; i++)
		{
			GUISpellSlot slot = addComponent<GUISpellSlot>(selection.Find("SpellForBattle/Spells/SpellForBattle0" + (i + 1)));
			slot._slotType = GUISpellSlot.SlotType.SLOT;
			slot._indexSlot = i;
		}
		addComponent<GUISpellSlot>(selection.Find("SpellPages"))._slotType = GUISpellSlot.SlotType.SPELL_BOOK;
	}

	/// <summary>
	/// The card of a spell in the spell book: a spell card and nothing else (a slot for battle is another thing), with
	/// its labels and images, and draggable.
	/// </summary>
	private GUIAttackStationItem buildSpellCard(Transform parent)
	{
		GameObject card = new GameObject("SpellCard");
		card.AddComponent<RectTransform>();
		card.transform.SetParent(parent, false);
		GUIAttackStationItem item = card.AddComponent<GUIAttackStationItem>();
		item._level = createChild(card.transform, "Level").gameObject.AddComponent<TMPro.TextMeshProUGUI>();
		item._bgImage = card.AddComponent<Image>();
		item._unitImage = createChild(card.transform, "UnitImage").gameObject.AddComponent<Image>();
		item._heroImage = createChild(card.transform, "HeroImage").gameObject.AddComponent<Image>();
		item._cards = createChild(card.transform, "Cards").gameObject.AddComponent<TMPro.TextMeshProUGUI>();
		item._cardsBar = createChild(card.transform, "CardsBar").gameObject.AddComponent<Image>();
		item._cost = createChild(card.transform, "Cost").gameObject.AddComponent<TMPro.TextMeshProUGUI>();
		item._costResource = createChild(card.transform, "CostResource").gameObject.AddComponent<Image>();
		item._lockText = createChild(card.transform, "LockText").gameObject;
		item._alreadyEquippedText = createChild(card.transform, "AlreadyEquippedText").gameObject;
		item._downImage = createChild(card.transform, "DownImage").gameObject;
		item._maxLevelText = createChild(card.transform, "MaxLevelText").gameObject.AddComponent<TMPro.TextMeshProUGUI>();
		card.AddComponent<GUISpellElementDraggable>();
		return item;
	}

	/// <summary>
	/// The buttons of a page that call its handlers: upgrade ("Footer/Button"), repair ("Bot/Button").
	/// </summary>
	private void wirePageButtons(GUIDialogContent content)
	{
		if(content is GUIUpgradeDataDialog)
		{
			wire(content.transform.Find("Footer/Button").GetComponent<Button>(), ((GUIUpgradeDataDialog)content).clickInUpgradeButton);
		}
		else if(content is GUIRepairDialog)
		{
			wire(content.transform.Find("Bot/Button").GetComponent<Button>(), ((GUIRepairDialog)content).clickInRepair);
		}
	}

	/// <summary>
	/// The frame's button calls the method, and only it (however often this runs).
	/// </summary>
	private void wire(Button button, UnityEngine.Events.UnityAction method)
	{
		if(button != null)
		{
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(method);
		}
	}

	private void addButtonToDialog(GUIBuildingButtonsManager.TYPE_BUTTON button, EDialogs dialog)
	{
		GUIDialogManager.GUIDialogManagerInfo info = new GUIDialogManager.GUIDialogManagerInfo();
		info.button = button;
		info.dialog = dialog;
		_dialogManager._buttonToDialog.Add(info);
	}

	/// <summary>
	/// One button per type (INFO is "InfoButton", UPGRADE "UpdateButton", FINISH_NOW "FinishNowButton"...),
	/// then the manager, which registers itself, then the lists of which buttons each state shows.
	/// </summary>
	private void buildBuildingButtons()
	{
		if(_buildingButtons != null || FindObjectOfType<GUIBuildingButtonsManager>() != null)
		{
			return;
		}

		Transform root = createChild(transform, "BuildingButtons");
		Transform buttons = findOrCreateChild(root, "Buttons");

		foreach(GUIBuildingButtonsManager.TYPE_BUTTON type in Enum.GetValues(typeof(GUIBuildingButtonsManager.TYPE_BUTTON)))
		{
			if(type == GUIBuildingButtonsManager.TYPE_BUTTON.SIZE)
			{
				continue;
			}

			Transform buttonTransform = createChild(buttons, buildingButtonName(type));
			GUIBuildingButton button = addComponent<GUIBuildingButton>(buttonTransform);
			button._type = type;
		}

		GUIBuildingButtonsManager manager = addComponent<GUIBuildingButtonsManager>(root);
		manager._standarsButtons = new List<GUIBuildingButtonsManager.TYPE_BUTTON> {
			GUIBuildingButtonsManager.TYPE_BUTTON.INFO, GUIBuildingButtonsManager.TYPE_BUTTON.UPGRADE };
		manager._upgradeButtons = new List<GUIBuildingButtonsManager.TYPE_BUTTON> {
			GUIBuildingButtonsManager.TYPE_BUTTON.INFO, GUIBuildingButtonsManager.TYPE_BUTTON.CANCEL, GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW };
		manager._removeButtons = new List<GUIBuildingButtonsManager.TYPE_BUTTON> {
			GUIBuildingButtonsManager.TYPE_BUTTON.INFO, GUIBuildingButtonsManager.TYPE_BUTTON.CANCEL, GUIBuildingButtonsManager.TYPE_BUTTON.FINISH_NOW };

		manager._buttonsPerBuildings = new List<GUIBuildingButtonsINFO>();
		addBuildingButtons(manager, TID.TID_BUILDING_GOLD_MINE, GUIBuildingButtonsManager.TYPE_BUTTON.COLLECT_GOLD);
		addBuildingButtons(manager, TID.TID_BUILDING_FOOD_COLLECTOR, GUIBuildingButtonsManager.TYPE_BUTTON.COLLECT_FOOD);
		addBuildingButtons(manager, TID.TID_BUILDING_STONE_COLLECTOR, GUIBuildingButtonsManager.TYPE_BUTTON.COLLECT_STONE);
		addBuildingButtons(manager, TID.TID_BUILDING_BARRACK, GUIBuildingButtonsManager.TYPE_BUTTON.TROOPS);
		addBuildingButtons(manager, TID.TID_BUILDING_BEASTIARY, GUIBuildingButtonsManager.TYPE_BUTTON.BEAST_TROOPS);
		addBuildingButtons(manager, TID.TID_BUILDING_HERO_ALTAR, GUIBuildingButtonsManager.TYPE_BUTTON.HERO_TROOPS);
		addBuildingButtons(manager, TID.TID_BUILDING_SPELL_HOUSE, GUIBuildingButtonsManager.TYPE_BUTTON.SPELLS);
		addBuildingButtons(manager, TID.TID_BUILDING_RESEARCH_LAB, GUIBuildingButtonsManager.TYPE_BUTTON.RESEARCH);
		addBuildingButtons(manager, TID.TID_BUILDING_SPECIAL_RESEARCH_LAB, GUIBuildingButtonsManager.TYPE_BUTTON.RESEARCH);

		manager._distanceBetweenButtons = 0.05f;
	}

	private void addBuildingButtons(GUIBuildingButtonsManager manager, TID building, GUIBuildingButtonsManager.TYPE_BUTTON button)
	{
		GUIBuildingButtonsINFO info = new GUIBuildingButtonsINFO();
		info.typeBuilding = building;
		info.buttons = new List<GUIBuildingButtonsManager.TYPE_BUTTON> { button };
		manager._buttonsPerBuildings.Add(info);
	}

	private static string buildingButtonName(GUIBuildingButtonsManager.TYPE_BUTTON type)
	{
		if(type == GUIBuildingButtonsManager.TYPE_BUTTON.UPGRADE)
		{
			return "UpdateButton";
		}

		string[] words = type.ToString().ToLower().Split('_');
		string name = string.Empty;
		for(int i = 0; i < words.Length; i++)
		{
			if(words[i].Length > 0)
			{
				name += char.ToUpper(words[i][0]) + words[i].Substring(1);
			}
		}
		return name + "Button";
	}

	private void buildSharedHUD()
	{
		Transform hud = null;

		if(_sharedName == null)
		{
			hud = findOrCreateChild(transform, "SharedHUD");
			Transform parent = createChild(hud, "SharedName");
			_sharedName = addComponent<BHUDNameParent>(parent);
			if(_sharedName._bHUDName == null)
			{
				_sharedName._bHUDName = addComponent<BHUDName>(createChild(parent, "Name"));
			}
		}
		if(_sharedName._bHUDName != null)
		{
			_sharedName._bHUDName.forceHide();
		}

		if(_sharedLevel == null)
		{
			hud = findOrCreateChild(transform, "SharedHUD");
			Transform parent = createChild(hud, "SharedLevel");
			_sharedLevel = addComponent<BHUDLevelParent>(parent);
			if(_sharedLevel._bHUDLevel == null)
			{
				_sharedLevel._bHUDLevel = addComponent<BHUDLevel>(createChild(parent, "Level"));
			}
		}
		if(_sharedLevel._bHUDLevel != null)
		{
			_sharedLevel._bHUDLevel.forceHide();
		}

		if(_sharedMoveArrow == null)
		{
			hud = findOrCreateChild(transform, "SharedHUD");
			_sharedMoveArrow = addComponent<MoveArrowParent>(createChild(hud, "SharedMoveArrows"));
		}
		if(_sharedMoveArrow.fourArrows == null || _sharedMoveArrow.fourArrows.Length == 0)
		{
			BHUDMoveArrow.EARROW_POS[] sides = { BHUDMoveArrow.EARROW_POS.TOP, BHUDMoveArrow.EARROW_POS.BOT,
				BHUDMoveArrow.EARROW_POS.LEFT, BHUDMoveArrow.EARROW_POS.RIGHT };
			_sharedMoveArrow.fourArrows = new BHUDMoveArrow[sides.Length];
			for(int i = 0; i < sides.Length; i++)
			{
				BHUDMoveArrow arrow = addComponent<BHUDMoveArrow>(createChild(_sharedMoveArrow.transform, "Arrow" + sides[i]));
				arrow._pos = sides[i];
				arrow.forceHide();
				_sharedMoveArrow.fourArrows[i] = arrow;
			}
		}

		if(_sharedConstruction == null)
		{
			hud = findOrCreateChild(transform, "SharedHUD");
			_sharedConstruction = addComponent<BHUDConstruction>(createChild(hud, "ConstructionButtons"));
		}
		_sharedConstruction.init();
		_sharedConstruction.forceHide();

		if(_sharedUpgradeBars == null || _sharedUpgradeBars.Length == 0)
		{
			_sharedUpgradeBars = new BHUDUpgradeBarParent[SHARED_BARS];
			for(int i = 0; i < SHARED_BARS; i++)
			{
				_sharedUpgradeBars[i] = newUpgradeBar(i);
			}
		}

		if(_sharedRemoveBars == null || _sharedRemoveBars.Length == 0)
		{
			_sharedRemoveBars = new BHUDRemoveBarParent[SHARED_BARS];
			for(int i = 0; i < SHARED_BARS; i++)
			{
				_sharedRemoveBars[i] = newRemoveBar(i);
			}
		}

		if(_sharedRepairBars == null || _sharedRepairBars.Length == 0)
		{
			_sharedRepairBars = new BHUDRepairBarParent[1];
			_sharedRepairBars[0] = newRepairBar(0);
		}
	}

	private BHUDUpgradeBarParent newUpgradeBar(int index)
	{
		Transform parent = createChild(findOrCreateChild(transform, "SharedHUD"), "UpgradeBar" + index);
		BHUDUpgradeBarParent bar = addComponent<BHUDUpgradeBarParent>(parent);
		if(bar._upgradeBarBG == null) bar._upgradeBarBG = addComponent<BHUDUpgradeBarBG>(createChild(parent, "BarBG"));
		if(bar._upgradeBar == null) bar._upgradeBar = addComponent<BHUDUpgradeBar>(createChild(parent, "Bar"));
		if(bar._upgradeBarTimeText == null) bar._upgradeBarTimeText = addComponent<BHUDUpgradeBarTimeText>(createChild(parent, "TimeText"));
		bar.gameObject.SetActive(false);
		return bar;
	}

	private BHUDRemoveBarParent newRemoveBar(int index)
	{
		Transform parent = createChild(findOrCreateChild(transform, "SharedHUD"), "RemoveBar" + index);
		BHUDRemoveBarParent bar = addComponent<BHUDRemoveBarParent>(parent);
		if(bar._upgradeBarBG == null) bar._upgradeBarBG = addComponent<BHUDRemoveBarBG>(createChild(parent, "BarBG"));
		if(bar._upgradeBar == null) bar._upgradeBar = addComponent<BHUDRemoveBar>(createChild(parent, "Bar"));
		if(bar._upgradeBarTimeText == null) bar._upgradeBarTimeText = addComponent<BHUDRemoveBarTimeText>(createChild(parent, "TimeText"));
		bar._upgradeBarBG.forceHide();
		bar._upgradeBar.forceHide();
		bar._upgradeBarTimeText.forceHide();
		return bar;
	}

	private BHUDRepairBarParent newRepairBar(int index)
	{
		Transform parent = createChild(findOrCreateChild(transform, "SharedHUD"), "RepairBar" + index);
		BHUDRepairBarParent bar = addComponent<BHUDRepairBarParent>(parent);
		if(bar._repairBarBG == null) bar._repairBarBG = addComponent<BHUDRepairBarBG>(createChild(parent, "BarBG"));
		if(bar._repairBar == null) bar._repairBar = addComponent<BHUDRepairBar>(createChild(parent, "Bar"));
		if(bar._repairBarTimeText == null) bar._repairBarTimeText = addComponent<BHUDRepairBarTimeText>(createChild(parent, "TimeText"));
		bar._repairBarBG.forceHide();
		bar._repairBar.forceHide();
		bar._repairBarTimeText.forceHide();
		return bar;
	}

	/// <summary>
	/// BothGUIManager and what it manages: alert messages, the confirmation dialog (its buttons wired), and
	/// the attack energy and full storage dialogs it finds by name, the league promotion dialog and the level-up notice.
	/// </summary>
	private void buildBothGUIParts()
	{
		Transform root = null;
		BothGUIManager both = SingletonMono<BothGUIManager>.InstanceNoNCreating;
		if(both == null)
		{
			root = createChild(transform, "BothGUIManager");
			both = addComponent<BothGUIManager>(root);
		}
		if(root == null)
		{
			root = findOrCreateChild(transform, "BothGUI");
		}

		// a BothGUIManager made before the GUI (by its first caller) has no message prefab: its pool gets the blank one
		if(both._prefabAlertMessages == null)
		{
			both._prefabAlertMessages = Resources.Load<GameObject>(BLANK_PREFAB_PATH + "AlertMessage");
			PoolSystem.initGUIMessagesPrefabPool(both._prefabAlertMessages, both._poolGUIContainer);
		}

		if(both._loadingImg == null)
		{
			both._loadingImg = addComponent<LoadingImg>(createChild(root, "LoadingImg"));
		}

		if(FindObjectOfType<GUIAlertMessageManager>() == null)
		{
			GUIAlertMessageManager messages = addComponent<GUIAlertMessageManager>(createChild(root, "AlertMessages"));
			messages._timeToDisapear = 2f;
			messages._distance = 40f;
		}

		if(both.getConfirmationDialog() == null && FindObjectOfType<GUIConfirmationDialog>() == null)
		{
			Transform dialogTransform = createChild(root, "ConfirmationDialog");
			GUIConfirmationDialog dialog = addComponent<GUIConfirmationDialog>(dialogTransform);
			dialogTransform.Find("Dialog/Content/TwoButtons/ButtonAccept").GetComponent<Button>().onClick.AddListener(dialog.clickInAccept);
			dialogTransform.Find("Dialog/Content/TwoButtons/ButtonDecline").GetComponent<Button>().onClick.AddListener(dialog.clickInReject);
			dialogTransform.Find("Dialog/Content/OneButton/Button").GetComponent<Button>().onClick.AddListener(dialog.clickInAccept);
			dialogTransform.Find("Dialog/Header/Exit").GetComponent<Button>().onClick.AddListener(dialog.clickInExit);
			dialogTransform.Find("Background").GetComponent<Button>().onClick.AddListener(dialog.clickInBackground);
		}

		string energyName = BothGUIManager.GUIElements.RechargeEnergyDialog.ToString();
		if(both.getOtherGUIByName(energyName) == null && FindObjectOfType<GUIRechargeEnergyDialog>() == null)
		{
			Transform dialogTransform = createChild(root, energyName);
			GUIRechargeEnergyDialog dialog = addComponent<GUIRechargeEnergyDialog>(dialogTransform);
			dialogTransform.Find("ImageBg/Button").GetComponent<Button>().onClick.AddListener(dialog.clickInRefill);
		}

		string storageName = BothGUIManager.GUIElements.StorageFullDialog.ToString();
		if(both.getOtherGUIByName(storageName) == null && FindObjectOfType<GUIStorageFullDialog>() == null)
		{
			Transform dialogTransform = createChild(root, storageName);
			GUIStorageFullDialog dialog = addComponent<GUIStorageFullDialog>(dialogTransform);
			dialogTransform.Find("ImageBg/YesButton").GetComponent<Button>().onClick.AddListener(dialog.clickOnYes);
			dialogTransform.Find("ImageBg/NoButton").GetComponent<Button>().onClick.AddListener(dialog.clickOnNo);
		}

		// the league promotion dialog (found by name, it registers itself) and the level-up notice
		if(both.getOtherGUIByName(PROMOTION_DIALOG) == null && FindObjectOfType<GUIPromotionDialog>() == null)
		{
			Transform dialogTransform = createChild(root, PROMOTION_DIALOG);
			GUIPromotionDialog dialog = addComponent<GUIPromotionDialog>(dialogTransform);
			dialogTransform.Find("Dialog/Content/OkButton").GetComponent<Button>().onClick.AddListener(dialog.clickInOk);
		}

		if(both.getOtherGUIByName(AFTER_BATTLE_CROWNS_DIALOG) == null && FindObjectOfType<GUIAfterBattleCrownsDialog>() == null)
		{
			Transform dialogTransform = createChild(root, AFTER_BATTLE_CROWNS_DIALOG);
			GUIAfterBattleCrownsDialog dialog = addComponent<GUIAfterBattleCrownsDialog>(dialogTransform);
			dialogTransform.Find("Dialog/Content/OkButton").GetComponent<Button>().onClick.AddListener(dialog.clickInOk);
		}

		if(FindObjectOfType<GUILevelUpDialog>() == null)
		{
			addComponent<GUILevelUpDialog>(findOrCreateChild(root, LEVEL_UP_DIALOG));
		}
	}
}
