/*
 * The research lab dialog (EDialogs.ResearchLabDialog). The bottom list has one card
 * (GUIAttackStationItem, named "<unit>ResearchButton") per element the lab researches: the attack
 * units and spells in the research lab, the heroes and beasts in the special research lab
 * (IsSpecialResearchLab, set by the building button before opening). Each card shows the level
 * reached, the cards and the cost of the next level, or why it is locked. Clicking a card opens the
 * upgrade dialog of that element (which starts the research through ResearchLab), its info button
 * the info dialog. The top shows the element being researched with its remaining time; finishing it
 * now costs gems (ResearchLab.finishResearch, which sends FinishNowResearch).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIResearchLabDialog : GUIDialogContent
{
	private const string ITEM_PREFAB_PATH = "gui/Dialogs/ResearchLabDialog/ResearchItem";

	public bool IsSpecialResearchLab { get; set; }

	private UIList _list;
	private List<GUIAttackStationItem> _items;
	private bool _itemsForSpecialLab;
	private bool _itemsCreated;

	private GameObject _production;
	private Image _productionImage;
	private TextMeshProUGUI _productionName;
	private TextMeshProUGUI _productionTime;
	private Image _productionBar;
	private TextMeshProUGUI _finishNowCost;
	private GameObject _noResearchText;

	private ResearchLab _researchLab;
	private bool _wasResearching;
	private int _gemsToFinish;

	//---------------------------------------------------------------------
	protected override void init()
	{
		base.init();

		_list = transform.Find("Bot/Units/Scroll/List").GetComponent<UIList>();
		_production = transform.Find("Top/Production").gameObject;
		_productionImage = transform.Find("Top/Production/Image").GetComponent<Image>();
		_productionName = transform.Find("Top/Production/Name").GetComponent<TextMeshProUGUI>();
		_productionTime = transform.Find("Top/Production/Bar/Time").GetComponent<TextMeshProUGUI>();
		_productionBar = transform.Find("Top/Production/Bar/Bar").GetComponent<Image>();
		_finishNowCost = transform.Find("Top/Production/FinishNowButton/Cost").GetComponent<TextMeshProUGUI>();
		_noResearchText = transform.Find("Top/NoResearch").gameObject;

		_items = new List<GUIAttackStationItem>();
	}

	//---------------------------------------------------------------------
	protected override void updateData()
	{
		_researchLab = _entity as ResearchLab;
		if (_researchLab == null)
		{
			_researchLab = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(IsSpecialResearchLab ? TID.TID_BUILDING_SPECIAL_RESEARCH_LAB : TID.TID_BUILDING_RESEARCH_LAB);
		}
		else
		{
			IsSpecialResearchLab = _researchLab.getCommonModel().getTID() == TID.TID_BUILDING_SPECIAL_RESEARCH_LAB;
		}

		if (!_itemsCreated || _itemsForSpecialLab != IsSpecialResearchLab)
		{
			createItems();
		}

		updateItems();
		updateProduction();
	}

	//---------------------------------------------------------------------
	private void createItems()
	{
		for (int i = 0; i < _items.Count; i++)
		{
			Destroy(_items[i].gameObject);
		}
		_items.Clear();

		foreach (UnitModel unit in BaseModel<UnitModel>.getAllExcelRowsFirstLevel())
		{
			if (isResearchedHere(unit))
			{
				createItem(unit);
			}
		}
		if (!IsSpecialResearchLab)
		{
			foreach (SpellModel spell in BaseModel<SpellModel>.getAllExcelRowsFirstLevel())
			{
				if (spell.ShowInResearchLab)
				{
					createItem(spell);
				}
			}
		}

		_list.Reposition(false);
		_list.resize(0, 0);

		_itemsForSpecialLab = IsSpecialResearchLab;
		_itemsCreated = true;
	}

	/// <summary>
	/// The research lab researches the attack units, the special research lab the heroes and the
	/// beasts (as ResearchLab.canResearch decides).
	/// </summary>
	private bool isResearchedHere(UnitModel unit)
	{
		if (!unit.ShowInResearchLab)
		{
			return false;
		}
		bool special = unit.UnitType == "Hero" || unit.UnitType == "Monster";
		if (IsSpecialResearchLab)
		{
			return special;
		}
		return !special && unit.UnitType != "Spell" && unit.UnitType != "Defense";
	}

	private void createItem(ICommonModel model)
	{
		GameObject prefab = Resources.Load<GameObject>(ITEM_PREFAB_PATH);
		GUIAttackStationItem item = Instantiate(prefab).GetComponent<GUIAttackStationItem>();
		item.transform.SetParent(_list.transform);
		item.transform.localScale = Vector3.one;
		item.name = model.getName() + "ResearchButton";
		item.init(model, clickInInfo, clickInItem);
		_items.Add(item);
	}

	//---------------------------------------------------------------------
	private void updateItems()
	{
		if (_researchLab == null)
		{
			// no research lab of that kind in the village: the cards stay as they are
			return;
		}
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		ResearchInfo researchInfo = player.getResearchInfo();
		ChestCardSystem cardSystem = player.getChestCardSystem();
		for (int i = 0; i < _items.Count; i++)
		{
			_items[i].updateDataResearch(researchInfo, cardSystem, _researchLab);
		}
	}

	//---------------------------------------------------------------------
	private void updateProduction()
	{
		_wasResearching = _researchLab != null && _researchLab.isResearchingOn() && _researchLab.getElementResearching() != null;
		_production.SetActive(_wasResearching);
		_noResearchText.SetActive(!_wasResearching);
		if (!_wasResearching)
		{
			return;
		}

		ICommonModel researching = _researchLab.getElementResearching();
		_productionImage.sprite = researching.getUISprite();
		_productionName.text = TextModel.findByNameAndReplaceLbs(researching.getNameTID());
		updateProductionTime();
	}

	private void updateProductionTime()
	{
		TimePlanner planner = _researchLab.getTimePlanner();
		if (planner == null)
		{
			return;
		}

		float remaining = (float)planner.remainingTotalTimeSec;
		_productionTime.text = TimeUtils.getTimeString(remaining);
		_productionBar.fillAmount = planner.totalTimeSec > 0 ? 1f - (float)(remaining / planner.totalTimeSec) : 1f;
		_gemsToFinish = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().gemsForTime(remaining);
		_finishNowCost.text = _gemsToFinish.ToString();
	}

	//---------------------------------------------------------------------
	void Update()
	{
		if (_researchLab == null)
		{
			return;
		}

		bool researching = _researchLab.isResearchingOn() && _researchLab.getElementResearching() != null;
		if (researching != _wasResearching)
		{
			// a research started or finished while the dialog is open
			updateItems();
			updateProduction();
		}
		else if (researching)
		{
			updateProductionTime();
		}
	}

	//---------------------------------------------------------------------
	public void clickInItem(GUIAttackStationItem item)
	{
		if (item.isMaxLevel())
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_RESEARCH_LAB_MESSAGE_MAX_LEVEL, Color.red);
			return;
		}

		GUIUpgradeDataDialog upgradeDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent<GUIUpgradeDataDialog>(GUIManager.EDialogs.UpgradeDataDialog);
		if (upgradeDialog != null)
		{
			upgradeDialog.IsSpecialResearchLab = IsSpecialResearchLab;
		}
		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.UpgradeDataDialog, item.getModel(), _entity);
	}

	public void clickInInfo(GUIAttackStationItem item)
	{
		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.InfoDataDialog, item.getModel(), _entity);
	}

	//---------------------------------------------------------------------
	public void clickInFinishNow()
	{
		if (_researchLab == null || !_researchLab.isResearchingOn())
		{
			return;
		}

		updateProductionTime();
		if (SingletonMono<GUIManager>.Instance.spendGems(_gemsToFinish))
		{
			_researchLab.finishResearch(true, _gemsToFinish);
			updateItems();
			updateProduction();
		}
	}

	//---------------------------------------------------------------------
	public override void onDisable()
	{
		base.onDisable();
		_researchLab = null;
	}
}
