/*
 * Shows the main player's army-camp troops as one row per unit TID and lets the player mark units
 * for removal before confirming it. updateBot registers a population listener and builds the rows;
 * population changes rebuild them unless a removal is pending. Each removeUnit call lowers a row's
 * shown amount and adds to a pending housing-space total. Cancel puts the amounts back. Accept
 * removes the units from AttackSys, sends one RemoveUnit command and destroys rows left at zero.
 * onDisable unregisters the listener and destroys every row, so the next updateBot starts from an
 * empty list.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Prot2D;
using Prot2D.Game;
using SimpleJSON;
using TMPro;
using UnityEngine;

public class GUIArmyCampDataDialog : GUIInfoDataDialog, IInfoDialogWithUnits
{
    private UIList _list;
    /// <summary>
    /// Row per unit TID, reused across rebuilds so updateBotArmyCamp only refreshes amounts for
    /// TIDs it already shows.
    /// </summary>
    private Dictionary<TID, GUIItemAtInfo> _unitInfos;

    /// <summary>
    /// True while units are marked but not confirmed; blocks population-driven rebuilds that would
    /// overwrite the lowered amounts.
    /// </summary>
    private bool _removing = false;

    private GameObject _removeObject;
    /// <summary>
    /// Sum of HousingSpace of the marked units, not a unit count: marking two units with space 5
    /// gives 10. It is reset only when removal mode is switched on.
    /// </summary>
    private ObscuredInt _totalUnitToRemoved;
    /// <summary>
    /// Marked counts per UnitModel, so the same TID at two levels is tracked as two entries.
    /// </summary>
    private Dictionary<UnitModel,ObscuredInt> _numUnitToRemoved;

    private Color _defaultAmountColor;
    private Color _colorRemoving;

    private GUIFieldBarForDialogs _troopField;

    private TextMeshProUGUI _removeTroopText;    
   
    protected override void init()
    {
        base.init();
        _defaultAmountColor = Color.white;
        _colorRemoving = Color.red;
        _list = transform.Find("Bot/ArmyCamp/Scroll/List").GetComponent<UIList>();
        _removeObject = transform.Find("Bot/ArmyCamp/RemoveUnit").gameObject;
        _removeTroopText = transform.Find("Bot/ArmyCamp/RemoveUnit/RemoveText").GetComponent<TextMeshProUGUI>();
        // The remove panel stays hidden until the first unit is marked.
        _removeObject.SetActive(false);
        _unitInfos = new Dictionary<TID, GUIItemAtInfo>();
        _numUnitToRemoved = new Dictionary<UnitModel, ObscuredInt>();
    }

    public override void updateBot()
    {
		base.updateBot();
		TID tid = _model.getTID();
		
		switch (tid)    
        {
            case TID.TID_BUILDING_ARMY_CAMP:
                {
                    // Registered on every updateBot call for the army camp and removed only in
                    // onDisable.
                    Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(EResource.POBLATION, 
                        changeInPoblation);
                    updateBotArmyCamp();
                }
                break;
            default:
                _list.gameObject.SetActive(false);
                break;
        }

    }

    void updateBotArmyCamp()
    {
        _removing = false;

        Dictionary<TID, UnitProfiles.UnitPrototypeData> datas = new Dictionary<TID, UnitProfiles.UnitPrototypeData>();

        UnitProfiles profiles = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys().getAllProfiles();

        // With no units the description is shown and existing rows are left as they are.
        if (profiles.getUnitCount() > 0)
        {
            _description.gameObject.SetActive(false);
        }
        else
        {
            _description.gameObject.SetActive(true);
            return;
        }

        List<UnitProfiles.UnitPrototypeData> dataProfilesList = profiles.getUnitPrototypes();

        for (int i = 0; i < dataProfilesList.Count; i++)
        {
            // A later prototype with the same TID overwrites an earlier one, so one row per TID
            // shows the last count and level.
            datas[dataProfilesList[i].tid] = dataProfilesList[i];
        }

        GUIItemAtInfo unitInfoTmp;
        GUIItemAtInfo unitInfoPrefab = Resources.Load<GameObject>("gui/Dialogs/InfoDialog/NewItemAtInfo").GetComponent<GUIItemAtInfo>();
        GUIItemAtInfo newItem;
        foreach (KeyValuePair<TID, UnitProfiles.UnitPrototypeData>  tidToUnit in datas)
        {
            // Existing rows get the new amount; only TIDs without a row instantiate the prefab.
            if (_unitInfos.TryGetValue(tidToUnit.Key, out unitInfoTmp))
            {
                unitInfoTmp.updateData(this,tidToUnit.Key, (int)tidToUnit.Value.count, tidToUnit.Value.level);
            }
            else
            {
                newItem = Instantiate(unitInfoPrefab.gameObject).GetComponent<GUIItemAtInfo>();
                newItem.transform.SetParent(_list.transform);
                newItem.transform.localScale = Vector3.one;
                newItem.name = tidToUnit.Value.tid.ToString();
                newItem.updateData(this, tidToUnit.Key, (int)tidToUnit.Value.count, tidToUnit.Value.level);
                newItem.setTextColor(_defaultAmountColor);
                _unitInfos.Add(tidToUnit.Key, newItem);
            }
        }



        // Heroes are moved first before Reposition, so the layout reflects the new sibling order.
        orderHeroFirst();

        _list.Reposition(true);
        _list.resize(0f, 0f);
    }

    void orderHeroFirst()
    {
        if (_list.transform.childCount > 0)
        {
            // Each hero goes to index heroCount, which keeps heroes in their original relative
            // order. Example: [A, H1, B, H2] becomes [H1, A, B, H2], then [H1, H2, A, B].
            for (int i = 0, heroCount = 0; i < _list.transform.childCount; i++)
            {
                if (_list.transform.GetChild(i).GetComponent<GUIItemAtInfo>().getTID().isHero())
                    _list.transform.GetChild(i).SetSiblingIndex(heroCount++);
            }
        }
    }

    /// <summary>
    /// Both arguments are ignored; any population change rebuilds the rows unless a removal is
    /// pending.
    /// </summary>
    public void changeInPoblation(int currentPoblation, int maxPoblation)
    {
        if (!_removing)
            updateBotArmyCamp();
    }

    public void removeUnit(TID tid, int level)
    {
        UnitModel unitModel = BaseModel<UnitModel>.getByTID(tid, level);
        // The first mark enters removal mode, which also zeroes the pending housing-space total.
        if (!_removing)
            enableRemoveButtons(true);
        // At zero nothing is recorded, but the population text below is still refreshed.
        if (_unitInfos[tid].getAmount() > 0)
        {
            if (_numUnitToRemoved.ContainsKey(unitModel))
            {
                _numUnitToRemoved[unitModel]++;
            }
            else
            {
                _numUnitToRemoved.Add(unitModel, 1);
            }
            _unitInfos[tid].modifyAmount(-1);
            _totalUnitToRemoved += unitModel.HousingSpace;
            _unitInfos[tid].setTextColor(_colorRemoving);
        }

        int current = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.POBLATION);
        int max = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.POBLATION);
        // Shows population as if the marked units were already gone: current 40 with 10 pending
        // displays 30.
        KeyValuePair<string, string> currentParam = new KeyValuePair<string, string>("<current>", (current - _totalUnitToRemoved).ToString());
        KeyValuePair<string, string> maxParam = new KeyValuePair<string, string>("<count>", max.ToString());
        _removeTroopText.text = TextModel.findByNameAndReplaceLbs(TID.TID_BUILDING_ARMY_CAMP_INFO_REMOVE_TROOPS, currentParam, maxParam);
    }

    public void enableRemoveButtons(bool enable)
    {
        _removeObject.SetActive(enable);
        _removing = enable;

        // Leaving removal mode gives each row back its marked count and clears the marks. The
        // housing-space total stays until the next enable(true).
        if (!enable)
        {
            foreach (var pair in _numUnitToRemoved)
            {
                _unitInfos[pair.Key.TID].modifyAmount(pair.Value);
                _unitInfos[pair.Key.TID].setTextColor(_defaultAmountColor);
            }

            _numUnitToRemoved.Clear();
        }
        else
        {
            _totalUnitToRemoved = 0;
        }
    }

    public void clickInOkayButton()
    {
        GUIConfirmationDialogInfo confirmationInfo = new GUIConfirmationDialogInfo();
        confirmationInfo.oneButton = false;
        confirmationInfo.headerText = TID.TID_BUILDING_ARMY_CAMP_INFO_REMOVE_TROOPS_CONFIR_HEADER;
        confirmationInfo.mainText = TID.TID_BUILDING_ARMY_CAMP_INFO_REMOVE_TROOPS_CONFIR_TEXT;
        // Accept applies the removal; cancel runs the same restore path as the cancel button.
        confirmationInfo.acceptMethod = clickInOkayButtonInConfirmationDialog;
        confirmationInfo.cancelMethod = clickInCancelButton;
        BothGUIManager.Instance.showConfirmationDialog(confirmationInfo);
    }

    public void clickInOkayButtonInConfirmationDialog()
    {
        AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();

        JSONArray listUnitData = new JSONArray();
        foreach (UnitModel unitModel in _numUnitToRemoved.Keys)
        {
            int count = _numUnitToRemoved[unitModel];
            TID tid = unitModel.TID;
            int level = unitModel.Level;
            // Each entry carries type, TID, level and count as strings. Local removal happens in
            // the same loop, before the command is sent.
            JSONNode unitData = JSONNode.Parse("{}").AsObject;
            unitData["ty"] = unitModel.getTIDType().ToStringAsInt();
            unitData["t"] = tid.ToStringAsInt();  
            unitData["l"] = level.ToString();
            unitData["c"] = count.ToString();
            listUnitData.Add(unitData);
            attackSys.removeAnyUnits(tid, level, count);
        }


        // The command is sent only when at least one unit was marked.
        if (listUnitData.Count > 0)
            Client.sendCmd(CMD.RemoveUnit, attackSys, listUnitData.ToString());

        string message =
            TextModel.findByNameAndReplaceLbs(TID.TID_BUILDING_ARMY_CAMP_REMOVED_TROOPS); 
        BothGUIManager.Instance.showMessage(message, Color.white);

        // Removal mode ends here without enableRemoveButtons(false), because that would add the
        // marked counts back onto the rows.
        _removing = false;
        _removeObject.SetActive(false);
        bool deletedInList = false;
        foreach (var pair in _numUnitToRemoved)
        {
            _unitInfos[pair.Key.TID].setTextColor(_defaultAmountColor);
            if (_unitInfos[pair.Key.TID].getAmount() <= 0)
            {
                deletedInList = true;
                // Detaching first takes the row out of the list at once, because Destroy only
                // takes effect later; the rebuild below then sees the correct children.
                _unitInfos[pair.Key.TID].transform.SetParent(null);
                Destroy(_unitInfos[pair.Key.TID].gameObject);
                _unitInfos.Remove(pair.Key.TID);
            }
        }

        if (deletedInList)
        {
            // Rebuilds so the remaining rows are reordered and resized. Rows are not rebuilt when
            // nothing reached zero.
            updateBotArmyCamp();
        }
        // Cleared only after the loop above, which still reads the marks.
        _numUnitToRemoved.Clear();
    }

    public void clickInCancelButton()
    {
        enableRemoveButtons(false);
    }
    public override void hide()
    {
        base.hide();
    }
    public override void onDisable()
    {
        base.onDisable();
        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.POBLATION, 
            changeInPoblation);
        // Destroys all rows so reopening the dialog builds them fresh.
        clearList();
    }

    void clearList()
    {
        foreach (Transform child in _list.transform)
        {
            Destroy(child.gameObject);
        }
        _numUnitToRemoved.Clear();
        _unitInfos.Clear();
        _removing = false;
        _removeObject.SetActive(false);
    }

}
