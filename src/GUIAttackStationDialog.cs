/*
 * The attack station dialog (EDialogs.AttackStationDialog), opened from a building's attack station
 * button. It hosts two tabs: the unit training tab (GUITrainTab, for a barrack) and the spell tab
 * (GUISpellTab, for the spell house's mana and the spells taken to battle). Opening it on the spell
 * house shows the spell tab, on any other building the training tab; the tab buttons switch between
 * them. The tabs read the building the dialog was opened on through getEntity.
 */
using UnityEngine;

public class GUIAttackStationDialog : GUIDialogContent
{
	/// <summary>
	/// What a card of a tab calls when it is clicked (info, or train/research).
	/// </summary>
	public delegate void AttackstationDelegate(GUIAttackStationItem item);

	private const string PREFABS_PATH = "gui/Dialogs/AttackStationDialog/";

	private GUITrainTab _trainTab;
	private GUISpellTab _spellTab;

	private GameObject _trainTabButtonSelected;
	private GameObject _spellTabButtonSelected;

	//---------------------------------------------------------------------
	protected override void init()
	{
		base.init();

		_trainTab = transform.Find("TrainTab").GetComponent<GUITrainTab>();
		_spellTab = transform.Find("SpellTab").GetComponent<GUISpellTab>();
		_trainTabButtonSelected = transform.Find("Tabs/TrainTabButton/Selected").gameObject;
		_spellTabButtonSelected = transform.Find("Tabs/SpellTabButton/Selected").gameObject;

		setMissingPrefabs();
		_trainTab.init(this);
		_spellTab.init(this);

		_trainTab.gameObject.SetActive(false);
		_spellTab.gameObject.SetActive(false);
	}

	/// <summary>
	/// The card prefabs the tabs make their lists from, when the tabs were not given them.
	/// </summary>
	private void setMissingPrefabs()
	{
		if (_trainTab._trainUnitPrefab == null)
		{
			_trainTab._trainUnitPrefab = Resources.Load<GameObject>(PREFABS_PATH + "TrainUnit").GetComponent<GUIAttackStationItem>();
		}
		if (_trainTab._productionTrainUnitPrefab == null)
		{
			_trainTab._productionTrainUnitPrefab = Resources.Load<GameObject>(PREFABS_PATH + "ProductionUnit").GetComponent<GUITrainTabBarrackProductionItem>();
		}

		GUISpellSelection spellSelection = _spellTab.transform.Find("SpellEquip").GetComponent<GUISpellSelection>();
		if (spellSelection._prefab == null)
		{
			spellSelection._prefab = Resources.Load<GameObject>(PREFABS_PATH + "Spell").GetComponent<GUIAttackStationItem>();
		}
	}

	//---------------------------------------------------------------------
	protected override void updateData()
	{
		if (_entity is SpellHouse)
		{
			showSpellTab();
		}
		else
		{
			showTrainTab();
		}
	}

	//---------------------------------------------------------------------
	private void showTrainTab()
	{
		if (_spellTab.gameObject.activeSelf)
		{
			_spellTab.hide();
			_spellTab.gameObject.SetActive(false);
		}
		_trainTab.gameObject.SetActive(true);
		_trainTab.updateData();
		_trainTabButtonSelected.SetActive(true);
		_spellTabButtonSelected.SetActive(false);
	}

	private void showSpellTab()
	{
		if (_trainTab.gameObject.activeSelf)
		{
			_trainTab.hide();
			_trainTab.gameObject.SetActive(false);
		}
		_spellTab.gameObject.SetActive(true);
		_spellTab.updateData();
		_trainTabButtonSelected.SetActive(false);
		_spellTabButtonSelected.SetActive(true);
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The training tab needs a barrack: on the spell house it stays on the spell tab.
	/// </summary>
	public void clickInTrainTab()
	{
		if (_entity == null || _entity is SpellHouse || _trainTab.gameObject.activeSelf)
		{
			return;
		}
		showTrainTab();
	}

	public void clickInSpellTab()
	{
		if (_spellTab.gameObject.activeSelf)
		{
			return;
		}
		showSpellTab();
	}

	//---------------------------------------------------------------------
	public GUISpellTab getSpellTab()
	{
		return _spellTab;
	}

	//---------------------------------------------------------------------
	public override void hide()
	{
		base.hide();
		if (_trainTab.gameObject.activeSelf)
		{
			_trainTab.hide();
		}
		if (_spellTab.gameObject.activeSelf)
		{
			_spellTab.hide();
		}
	}
}
