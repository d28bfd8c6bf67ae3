/*
 * The donate troops dialog (EDialogs.DonateTroopDialog), opened from the clan member menu or from a
 * donation request in the chat for one clan mate (setPlayerNameAndIdToRequest). The bottom list has
 * one element per kind of unit in the player's army with how many are left; clicking one moves a
 * unit to the top list of the units to donate, and the remove button of a top element moves it back.
 * Units that cannot be donated, or that would take more housing space than a support camp holds,
 * are refused with a message. Donate sends the chosen units to the clan mate over the big map
 * (SupportSys, which takes them from the army) and posts the donation in the clan chat.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIDonateTroopDialog : GUIDialogContent
{
	private const string AVAILABLE_PREFAB_PATH = "gui/Dialogs/DonateTroopDialog/AvailableUnit";
	private const string SELECTED_PREFAB_PATH = "gui/Dialogs/DonateTroopDialog/SelectedUnit";

	/// <summary>
	/// A kind of unit (tid and level) of the army: how many are still available (maxNumber) and how
	/// many are chosen for the donation (number).
	/// </summary>
	public class UnitCounter
	{
		public TID tid;
		public int level;
		public int maxNumber;
		public int number;

		public UnitCounter(TID tid, int level, int maxNumber)
		{
			this.tid = tid;
			this.level = level;
			this.maxNumber = maxNumber;
			this.number = 0;
		}
	}

	private string _playerNameToRequest;
	private string _playerIdToRequest;

	private UIList _availableList;
	private UIList _selectedList;
	private TextMeshProUGUI _adviceText;
	private TextMeshProUGUI _spaceText;
	private Image _spaceBar;
	private UIButton _donateButton;

	private List<UnitCounter> _counters;
	private Dictionary<UnitCounter, GUIDonateDialogElemnt> _availableElements;
	private Dictionary<UnitCounter, GUIDonateDialogElemntSelected> _selectedElements;

	private int _selectedHousingSpace;
	private int _maxHousingSpace;

	//---------------------------------------------------------------------
	protected override void init()
	{
		base.init();
		_availableList = transform.Find("Bot/Available/List").GetComponent<UIList>();
		_selectedList = transform.Find("Top/Selected/List").GetComponent<UIList>();
		_adviceText = transform.Find("Top/AdviceText").GetComponent<TextMeshProUGUI>();
		_spaceText = transform.Find("Top/Space/Text").GetComponent<TextMeshProUGUI>();
		_spaceBar = transform.Find("Top/Space/Bar").GetComponent<Image>();
		_donateButton = transform.Find("Top/DonateButton").GetComponent<UIButton>();

		_counters = new List<UnitCounter>();
		_availableElements = new Dictionary<UnitCounter, GUIDonateDialogElemnt>();
		_selectedElements = new Dictionary<UnitCounter, GUIDonateDialogElemntSelected>();
	}

	//---------------------------------------------------------------------
	public void setPlayerNameAndIdToRequest(string playerName, string playerId)
	{
		_playerNameToRequest = playerName;
		_playerIdToRequest = playerId;
	}

	//---------------------------------------------------------------------
	protected override void updateData()
	{
		clearLists();

		_maxHousingSpace = getMaxDonationHousingSpace();
		_selectedHousingSpace = 0;
		_adviceText.text = TextModel.findByNameAndReplaceLbs(TID.TID_DONATE_TROOP_DIALOG_ADVICE, "<current>", _playerNameToRequest ?? string.Empty);

		UnitProfiles army = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys().getAllProfiles();
		List<UnitProfiles.UnitPrototypeData> prototypes = army.getUnitPrototypes();
		for (int i = 0; i < prototypes.Count; i++)
		{
			if ((int)prototypes[i].count <= 0)
			{
				continue;
			}
			UnitCounter counter = new UnitCounter(prototypes[i].tid, prototypes[i].level, (int)prototypes[i].count);
			_counters.Add(counter);
			createAvailableElement(counter);
		}

		_availableList.Reposition(false);
		_selectedList.Reposition(false);
		updateSpace();
	}

	/// <summary>
	/// A donation fills at most one support camp: the housing space of the player's own support
	/// camps, or of a first-level one when the player has none.
	/// </summary>
	private int getMaxDonationHousingSpace()
	{
		int space = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getMaxHousingSpace();
		if (space <= 0)
		{
			BuildingModel supportCamp = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_SUPPORT_ARMY, 1);
			space = supportCamp != null ? supportCamp.HousingSpace : 0;
		}
		return space;
	}

	//---------------------------------------------------------------------
	private void createAvailableElement(UnitCounter counter)
	{
		GameObject obj = Instantiate(Resources.Load<GameObject>(AVAILABLE_PREFAB_PATH));
		obj.transform.SetParent(_availableList.transform);
		obj.transform.localScale = Vector3.one;
		GUIDonateDialogElemnt element = obj.GetComponent<GUIDonateDialogElemnt>();
		element.init(this, counter);
		_availableElements.Add(counter, element);
	}

	private void createSelectedElement(UnitCounter counter)
	{
		GameObject obj = Instantiate(Resources.Load<GameObject>(SELECTED_PREFAB_PATH));
		obj.transform.SetParent(_selectedList.transform);
		obj.transform.localScale = Vector3.one;
		GUIDonateDialogElemntSelected element = obj.GetComponent<GUIDonateDialogElemntSelected>();
		element.init(this, counter);
		_selectedElements.Add(counter, element);
		_selectedList.Reposition(false);
	}

	//---------------------------------------------------------------------
	private UnitCounter findCounter(UnitModel info)
	{
		for (int i = 0; i < _counters.Count; i++)
		{
			if (_counters[i].tid == info.TID && _counters[i].level == info.Level)
			{
				return _counters[i];
			}
		}
		return null;
	}

	//---------------------------------------------------------------------
	public void clickInUnit(UnitModel info)
	{
		UnitCounter counter = findCounter(info);
		if (counter == null || counter.maxNumber <= 0)
		{
			return;
		}

		if (!info.getBMFirstLevel(info.getTID()).CanDonate)
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CANNOT_DONATE_THIS_UNITS, Color.red);
			return;
		}

		if (_selectedHousingSpace + info.HousingSpace > _maxHousingSpace)
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CANNOT_DONATE_MORE_UNITS, Color.red);
			return;
		}

		counter.maxNumber--;
		counter.number++;
		_selectedHousingSpace += info.HousingSpace;

		_availableElements[counter].updateNumberUnits(counter.maxNumber);
		GUIDonateDialogElemntSelected selected;
		if (_selectedElements.TryGetValue(counter, out selected))
		{
			selected.updateNumberUnit(counter.number);
		}
		else
		{
			createSelectedElement(counter);
		}
		updateSpace();
	}

	//---------------------------------------------------------------------
	public void clickInRemoveUnit(UnitModel info)
	{
		UnitCounter counter = findCounter(info);
		if (counter == null || counter.number <= 0)
		{
			return;
		}

		counter.number--;
		counter.maxNumber++;
		_selectedHousingSpace -= info.HousingSpace;

		_availableElements[counter].updateNumberUnits(counter.maxNumber);
		GUIDonateDialogElemntSelected selected = _selectedElements[counter];
		if (counter.number <= 0)
		{
			_selectedElements.Remove(counter);
			selected.transform.SetParent(null);
			Destroy(selected.gameObject);
			_selectedList.Reposition(false);
		}
		else
		{
			selected.updateNumberUnit(counter.number);
		}
		updateSpace();
	}

	//---------------------------------------------------------------------
	private void updateSpace()
	{
		_spaceText.text = _selectedHousingSpace + "/" + _maxHousingSpace;
		_spaceBar.fillAmount = _maxHousingSpace > 0 ? _selectedHousingSpace / (float)_maxHousingSpace : 0f;
		_donateButton.interactable = _selectedHousingSpace > 0;
	}

	//---------------------------------------------------------------------
	public void clickInDonate()
	{
		if (_selectedHousingSpace <= 0 || string.IsNullOrEmpty(_playerIdToRequest))
		{
			return;
		}

		UnitProfiles donation = new UnitProfiles();
		for (int i = 0; i < _counters.Count; i++)
		{
			if (_counters[i].number > 0)
			{
				donation.addOrIncUnitPrototype(_counters[i].tid, _counters[i].level, _counters[i].number);
			}
		}

		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		player.getSupportSys().sendUnitsToAndRemoveThemFromSystem(new Point(-1, -1), _playerIdToRequest, donation, player.getAttackSys());

		GUIChat chat = SingletonMono<GUIManager>.Instance.getChat();
		if (chat != null)
		{
			chat.specialMsgDonationDone(_playerNameToRequest, donation, 0f);
		}

		SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CHAT_MSG_UNIT_DONATED, Color.white, "<current>", _playerNameToRequest ?? string.Empty);
		hide();
	}

	//---------------------------------------------------------------------
	private void clearLists()
	{
		foreach (KeyValuePair<UnitCounter, GUIDonateDialogElemnt> pair in _availableElements)
		{
			pair.Value.transform.SetParent(null);
			Destroy(pair.Value.gameObject);
		}
		foreach (KeyValuePair<UnitCounter, GUIDonateDialogElemntSelected> pair in _selectedElements)
		{
			pair.Value.transform.SetParent(null);
			Destroy(pair.Value.gameObject);
		}
		_availableElements.Clear();
		_selectedElements.Clear();
		_counters.Clear();
	}

	public override void onDisable()
	{
		base.onDisable();
		clearLists();
	}
}
