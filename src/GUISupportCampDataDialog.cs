/*
 * Shows the units held in support army buildings, one row per unit type and level, and lets the
 * player mark units to kick out and then confirm. updateBot subscribes to the support system's
 * unit-change event and builds the rows, which live in _unitInfos and are reused, added or
 * destroyed on each refresh. removeUnit enters removing mode, lowers a row's shown amount and
 * records the unit in _numUnitToRemoved. Cancelling adds those counts back; confirming removes the
 * units, sends one KickOutSupportUnits command and clears the pending state. While removing is
 * active, change events do not rebuild the list, so pending edits stay visible; hide unsubscribes
 * and destroys every row.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using SimpleJSON;
using Prot2D.Game;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class GUISupportCampDataDialog : GUIInfoDataDialog, IInfoDialogWithUnits
{
    private UIList _list;

    /// <summary>
    /// Rows are keyed by TID.ToString() followed by the level, e.g. a TID name plus "3"; every
    /// lookup below builds the key the same way and throws KeyNotFoundException if the row is
    /// absent.
    /// </summary>
    private Dictionary<string, GUIItemAtInfo> _unitInfos;

    /// <summary>
    /// True while the remove panel is open; changeInSupportArmy skips refreshes while it is set.
    /// </summary>
    private bool _removing;

    private GameObject _removeObject;

    /// <summary>
    /// Housing space of the marked units, not a unit count; reset to 0 only when
    /// enableRemoveButtons(true) runs.
    /// </summary>
    private ObscuredInt _totalUnitToRemoved;

    /// <summary>
    /// Pending removals per unit model; emptied by cancel, by confirm and by clearList.
    /// </summary>
    private Dictionary<UnitModel, ObscuredInt> _numUnitToRemoved; 
    private Color _defaultAmountColor;

    private Color _colorRemoving;

    private GUIFieldBarForDialogs _troopField;

    private TextMeshProUGUI _removeTroopText;

    private SupportArmy _supportArmy;

    protected override void init()
    {
        base.init();
        this._defaultAmountColor = Color.white;
        this._colorRemoving = Color.red;
        this._list = transform.Find("Bot/ArmyCamp/Scroll/List").GetComponent<UIList>() ;
        this._removeObject = transform.Find("Bot/ArmyCamp/RemoveUnit").gameObject ;
        this._removeTroopText = transform.Find("Bot/ArmyCamp/RemoveUnit/RemoveText").GetComponent<TextMeshProUGUI>() ;
        this._removeObject.SetActive(false);
        this._unitInfos = new Dictionary<string, GUIItemAtInfo>();
        this._numUnitToRemoved = new Dictionary<UnitModel, ObscuredInt>();
    }

    public override void updateBot()
    {
		base.updateBot();
		TID tID = this._model.getTID();
		
        // For any other building the unit list is hidden and no event subscription is made.
        if (tID != TID.TID_BUILDING_SUPPORT_ARMY)
		{
			this._list.gameObject.SetActive(false);
			return;
		}

        // Each pass through here adds one handler; hide removes it, because a delegate built from
        // the same method and target compares equal.
        Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnUnitChange += new SupportSys.UnitChange(changeInSupportArmy);
        updateBotSupportCamp();
	}

	private void updateBotSupportCamp() {
		this._removing = false;
		Dictionary<string, UnitProfiles.UnitPrototypeData> prototypes = new Dictionary<string, UnitProfiles.UnitPrototypeData>();
        UnitProfiles.UnitPrototypeData prototype;
        List<Unit> users = new List<Unit>();
		IList<Building> allBuildingsByType = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_SUPPORT_ARMY);

		// The cast throws InvalidCastException if a building of this type is not a SupportArmy.
		foreach (Building building in allBuildingsByType)
		{
			users.AddRange(((SupportArmy)building).getSquad());
		}

        // The description text is shown only when no support units are present.
        if(users.Count > 0)
        {
            this._description.gameObject.SetActive(false);
        }
        else
        {
            this._description.gameObject.SetActive(true);
        }

		// Groups units by type and level. Example: two level-3 and one level-1 unit of one TID
		// give two entries, with counts 2 and 1.
		for (int i = users.Count - 1; i >= 0; i--)
		{
			if (prototypes.TryGetValue(users[i].unitModel.TID.ToString() + users[i].unitModel.Level, out prototype))
			{
				prototype.count += 1;
			}
			else
			{
				prototype = new UnitProfiles.UnitPrototypeData();
                prototype.count = 1;
				prototype.tid = users[i].unitModel.TID;
                prototype.level = users[i].unitModel.Level;
				prototypes.Add(prototype.tid.ToString() + prototype.level, prototype);
			}
		}

		string path = "gui/Dialogs/InfoDialog/NewItemAtInfo";
		GUIItemAtInfo itemPrefab = Resources.Load<GameObject>(path).GetComponent<GUIItemAtInfo>();
        GUIItemAtInfo item;
        GUIItemAtInfo itemPooled;
		foreach (KeyValuePair<string, UnitProfiles.UnitPrototypeData> pair in prototypes)
		{
			// An existing row is updated in place rather than recreated.
			if (this._unitInfos.TryGetValue(pair.Key, out itemPooled))
			{
				itemPooled.updateData(this, pair.Value.tid, pair.Value.count, pair.Value.level);
				continue;
			}

			item = UnityEngine.Object.Instantiate<GameObject>(itemPrefab.gameObject).GetComponent<GUIItemAtInfo>();
			item.transform.SetParent(this._list.transform);
			// The scale is reset after reparenting because SetParent keeps the world transform.
			item.transform.localScale = UnityEngine.Vector3.one;
			item.name = pair.Value.tid.ToString();
            item.updateData(this, pair.Value.tid, pair.Value.count, pair.Value.level);
			item.setTextColor(this._defaultAmountColor);
			this._unitInfos.Add(pair.Key, item);
		}

		// Keys are collected first, since removing entries while enumerating Keys would throw.
		List<string> staleKeys = new List<string>();
		foreach (string key in this._unitInfos.Keys)
		{
			if (!prototypes.ContainsKey(key))
			{
				staleKeys.Add(key);
			}
		}
		foreach (string key in staleKeys)
		{
			// The row is detached first because Destroy only takes effect at the end of the frame,
			// and the list layout below must not count it.
			this._unitInfos[key].transform.SetParent(null);
			UnityEngine.Object.Destroy(this._unitInfos[key].gameObject);
			this._unitInfos.Remove(key);
		}

		this._list.Reposition(true);
		this._list.resize(0f, 0f);
	}

    /// <summary>
    /// The population arguments are ignored; the event only triggers a full refresh.
    /// </summary>
    public void changeInSupportArmy(int currentPoblation, int maxPoblation)
    {
        if(!this._removing)
		{
			updateBotSupportCamp();
		}
    }

	/// <summary>
	/// Marks one unit per call; the first call opens removing mode and zeroes the total. A row with
	/// amount 0 marks nothing, but the text is still refreshed.
	/// </summary>
	public void removeUnit(TID tid, int level)
	{
        UnitModel unitModel = BaseModel<UnitModel>.getByTID(tid, level);
		if (!this._removing)
		{
			this.enableRemoveButtons(true);
		}

		if (this._unitInfos[tid.ToString() + level].getAmount() > 0)
		{
			if (this._numUnitToRemoved.ContainsKey(unitModel))
			{
				this._numUnitToRemoved[unitModel] += 1;
			}
			else
			{
                this._numUnitToRemoved.Add(unitModel, 1);
			}
			this._unitInfos[tid.ToString() + level].modifyAmount(-1);
			this._totalUnitToRemoved += unitModel.HousingSpace;
			this._unitInfos[tid.ToString() + level].setTextColor(this._colorRemoving);
		}
        int housingSpace = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getHousingSpaceAllUnits();
        int maxHousingSpace = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getMaxHousingSpace();
		// Example: 20 occupied and two marked units of housing 5 each show 10 as current.
		KeyValuePair<string, string> currentPair = new KeyValuePair<string, string>("<current>", (housingSpace - this._totalUnitToRemoved).ToString());
		KeyValuePair<string, string> countPair = new KeyValuePair<string, string>("<count>", maxHousingSpace.ToString());
        this._removeTroopText.text = TextModel.findByNameAndReplaceLbs(TID.TID_BUILDING_ARMY_CAMP_INFO_REMOVE_TROOPS, new KeyValuePair<string, string>[]
		{
			currentPair,
			countPair                                                                                                                                                                                                                                                                  	
		});
	}

	/// <summary>
	/// Passing false puts each pending count back onto its row and restores the default colour
	/// before clearing; passing true only opens the panel and zeroes the total.
	/// </summary>
	public void enableRemoveButtons(bool enable)
	{
        this._removeObject.SetActive(enable);
		this._removing = enable;
		if (!enable)
		{
            foreach(var pair in this._numUnitToRemoved)
            {
                this._unitInfos[pair.Key.TID.ToString() + pair.Key.Level].modifyAmount(pair.Value);
                this._unitInfos[pair.Key.TID.ToString() + pair.Key.Level].setTextColor(this._defaultAmountColor);
            }
            this._numUnitToRemoved.Clear();
		}
		else
		{
            this._totalUnitToRemoved = 0;
		}
	}

	public void clickInOkayButton()
	{
		// Accept leads to clickInOkayButtonInConfirmationDialog; cancel leads to
		// clickInCancelButton, which restores the shown amounts.
		GUIConfirmationDialogInfo dialogInfo = new GUIConfirmationDialogInfo();
		dialogInfo.oneButton = false;
        dialogInfo.headerText = TID.TID_BUILDING_ARMY_CAMP_INFO_REMOVE_TROOPS_CONFIR_HEADER;
        dialogInfo.mainText = TID.TID_BUILDING_ARMY_CAMP_INFO_REMOVE_TROOPS_CONFIR_TEXT;
		dialogInfo.acceptMethod = new GUIConfirmationDialog.AcceptButton(this.clickInOkayButtonInConfirmationDialog);
		dialogInfo.cancelMethod = new GUIConfirmationDialog.CancelButton(this.clickInCancelButton);
		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(dialogInfo);
	}

	public  void clickInOkayButtonInConfirmationDialog()
	{
        SupportSys supportSys = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
		JSONArray armiesJson = new JSONArray();
		JSONNode armyNode;
		Dictionary<string, JSONNode> unitNodes;
		JSONArray unitsJson;
		JSONNode unitNode;
		// Snapshot taken because the loop below consumes _numUnitToRemoved, while the row reset
		// afterwards still needs every marked model.
		Dictionary<UnitModel, int> tempDictionaryUnits = new Dictionary<UnitModel, int>();
        foreach(var pair in this._numUnitToRemoved)
		{
			tempDictionaryUnits.Add(pair.Key, pair.Value);
		}

		bool supportArmyHaveUnitsToRemove = false;
        IList<Building> supportArmys = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_SUPPORT_ARMY);
		// Pending counts are used up building by building, walking each squad from its end.
		// Example: with 3 pending, building A holding 2 and B holding 2, A gives 2 and B gives 1.
		foreach (Building building in supportArmys)
		{
            SupportArmy supportArmy = building as SupportArmy;

            IList<Unit> squad = supportArmy.getSquad();

            // Each entry has the form {"i": building id, "u": [{"t": tid, "l": level, "c":
            // count}]}.
            armyNode = SimpleJSON.JSONNode.Parse("{}");
			armyNode["i"] = supportArmy.getID().ToString();
			unitsJson = new JSONArray();
			armyNode["u"] = unitsJson;
			unitNodes = new Dictionary<string, JSONNode>();
			supportArmyHaveUnitsToRemove = false;
			for (int j = squad.Count - 1; j >= 0; j--)
			{
				UnitModel unitModel = squad[j].unitModel;
				if (this._numUnitToRemoved.ContainsKey(unitModel))
				{
                    TID tID = unitModel.TID;
                    int level = unitModel.Level;
					supportArmyHaveUnitsToRemove = true;
                    if (unitNodes.TryGetValue(tID.ToString() + level, out unitNode))
					{
						unitNode["c"].AsInt = unitNode["c"].AsInt + 1;
					}
					else
					{
                        unitNode = SimpleJSON.JSONNode.Parse("{}").AsObject;
						unitNode["t"] = tID.ToStringAsInt();
						unitNode["l"].AsInt = level;
						unitNode["c"].AsInt = 1;
						unitsJson.Add(unitNode);
						unitNodes.Add(tID.ToString() + level, unitNode);
					}
                    // Any unit-change event raised here does not rebuild rows, because _removing
                    // stays true until after the loop.
                    supportSys.removeAnyUnits(tID, level, 1);
					int remaining = this._numUnitToRemoved[unitModel] - 1;
					if (remaining <= 0)
					{
                        this._numUnitToRemoved.Remove(unitModel);
					}
					else
					{
                        this._numUnitToRemoved[unitModel] = remaining;
					}
				}
			}

			// Buildings with no matching units are left out of the command.
			if (supportArmyHaveUnitsToRemove)
			{
				armiesJson.Add(armyNode);
			}
		}

		// The command is sent only when at least one unit matched.
		if (armiesJson.Count > 0)
		{
            Client.sendCmd(CMD.KickOutSupportUnits, supportSys, new string[]
			{
				armiesJson.ToString()
			});
		}

		// The confirmation message is shown even if nothing matched.
		string text = TextModel.findByNameAndReplaceLbs(TID.TID_BUILDING_ARMY_CAMP_REMOVED_TROOPS, new KeyValuePair<string, string>[0]);
		SingletonMono<BothGUIManager>.Instance.showMessage(text, UnityEngine.Color.white);
		this._removing = false;
		this._removeObject.SetActive(false);
		bool anyItemRemoved = false;
		// Row amounts were already lowered in removeUnit, so they are not restored here; only the
		// colour is reset and emptied rows are destroyed.
		foreach(var pair in tempDictionaryUnits)
		{
			this._unitInfos[pair.Key.TID.ToString() + pair.Key.Level].setTextColor(this._defaultAmountColor);
			if (this._unitInfos[pair.Key.TID.ToString() + pair.Key.Level].getAmount() <= 0)
			{
				anyItemRemoved = true;
				this._unitInfos[pair.Key.TID.ToString() + pair.Key.Level].transform.SetParent(null) ;
				UnityEngine.Object.Destroy(this._unitInfos[pair.Key.TID.ToString() + pair.Key.Level].gameObject);
				this._unitInfos.Remove(pair.Key.TID.ToString() + pair.Key.Level);
			}
		}

		// After rows are destroyed, the list is rebuilt from the live squads to lay it out again.
		if (anyItemRemoved)
		{
			updateBotSupportCamp();
		}

		// Clears any models that matched no squad unit.
		this._numUnitToRemoved.Clear();
		tempDictionaryUnits.Clear();
	}

	public void clickInCancelButton()
	{
		this.enableRemoveButtons(false);
	}

    public override void hide()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnUnitChange -= new SupportSys.UnitChange(changeInSupportArmy);
        this.clearList();
        base.hide();
    }

    private void clearList()
    {
        // Destroys every child of the list, including objects not tracked in _unitInfos.
        foreach (Transform transform in this._list.transform)
        {
            UnityEngine.Object.Destroy(transform.gameObject);
        }

        this._numUnitToRemoved.Clear();
        this._unitInfos.Clear();
        this._removing = false;
        this._removeObject.SetActive(false);
    }

}
