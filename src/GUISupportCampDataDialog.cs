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

    private Dictionary<string, GUIItemAtInfo> _unitInfos;

    private bool _removing;

    private GameObject _removeObject;

    private ObscuredInt _totalUnitToRemoved;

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
		
        if (tID != TID.TID_BUILDING_SUPPORT_ARMY)
		{
			this._list.gameObject.SetActive(false);
			return;
		}

        Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnUnitChange += new SupportSys.UnitChange(changeInSupportArmy);
        updateBotSupportCamp();
	}

	private void updateBotSupportCamp() {
		this._removing = false;
		Dictionary<string, UnitProfiles.UnitPrototypeData> dictionary = new Dictionary<string, UnitProfiles.UnitPrototypeData>();
        UnitProfiles.UnitPrototypeData value;
        List<Unit> users = new List<Unit>();
		IList<Building> allBuildingsByType = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_SUPPORT_ARMY);

		foreach (Building building in allBuildingsByType)
		{
			users.AddRange(((SupportArmy)building).getSquad());
		}

        if(users.Count > 0)
        {
            this._description.gameObject.SetActive(false);
        }
        else
        {
            this._description.gameObject.SetActive(true);
        }

		for (int i = users.Count - 1; i >= 0; i--)
		{
			if (dictionary.TryGetValue(users[i].unitModel.TID.ToString() + users[i].unitModel.Level, out value))
			{
				value.count += 1;
			}
			else
			{
				value = new UnitProfiles.UnitPrototypeData();
                value.count = 1;
				value.tid = users[i].unitModel.TID;
                value.level = users[i].unitModel.Level;
				dictionary.Add(value.tid.ToString() + value.level, value);
			}
		}

		string path = "gui/Dialogs/InfoDialog/NewItemAtInfo";
		GUIItemAtInfo component = Resources.Load<GameObject>(path).GetComponent<GUIItemAtInfo>();
        GUIItemAtInfo item;
        GUIItemAtInfo itemPooled;
		foreach (KeyValuePair<string, UnitProfiles.UnitPrototypeData> keyValuePair in dictionary)
		{
			if (this._unitInfos.TryGetValue(keyValuePair.Key, out itemPooled))
			{
				itemPooled.updateData(this, keyValuePair.Value.tid, keyValuePair.Value.count, keyValuePair.Value.level);
				continue;
			}

			item = UnityEngine.Object.Instantiate<GameObject>(component.gameObject).GetComponent<GUIItemAtInfo>();
			item.transform.SetParent(this._list.transform);
			item.transform.localScale = UnityEngine.Vector3.one;
			item.name = keyValuePair.Value.tid.ToString();
            item.updateData(this, keyValuePair.Value.tid, keyValuePair.Value.count, keyValuePair.Value.level);
			item.setTextColor(this._defaultAmountColor);
			this._unitInfos.Add(keyValuePair.Key, item);
		}

		List<string> staleKeys = new List<string>();
		foreach (string key in this._unitInfos.Keys)
		{
			if (!dictionary.ContainsKey(key))
			{
				staleKeys.Add(key);
			}
		}
		foreach (string key in staleKeys)
		{
			this._unitInfos[key].transform.SetParent(null);
			UnityEngine.Object.Destroy(this._unitInfos[key].gameObject);
			this._unitInfos.Remove(key);
		}

		this._list.Reposition(true);
		this._list.resize(0f, 0f);
	}

    public void changeInSupportArmy(int currentPoblation, int maxPoblation)
    {
        if(!this._removing)
		{
			updateBotSupportCamp();
		}
    }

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
        int num = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getHousingSpaceAllUnits();
        int num2 = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().getMaxHousingSpace();
		KeyValuePair<string, string> keyValuePair = new KeyValuePair<string, string>("<current>", (num - this._totalUnitToRemoved).ToString());
		KeyValuePair<string, string> keyValuePair2 = new KeyValuePair<string, string>("<count>", num2.ToString());
        this._removeTroopText.text = TextModel.findByNameAndReplaceLbs(TID.TID_BUILDING_ARMY_CAMP_INFO_REMOVE_TROOPS, new KeyValuePair<string, string>[]
		{
			keyValuePair,
			keyValuePair2                                                                                                                                                                                                                                                                  	
		});
	}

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
		GUIConfirmationDialogInfo gUIConfirmationDialogInfo = new GUIConfirmationDialogInfo();
		gUIConfirmationDialogInfo.oneButton = false;
        gUIConfirmationDialogInfo.headerText = TID.TID_BUILDING_ARMY_CAMP_INFO_REMOVE_TROOPS_CONFIR_HEADER;
        gUIConfirmationDialogInfo.mainText = TID.TID_BUILDING_ARMY_CAMP_INFO_REMOVE_TROOPS_CONFIR_TEXT;
		gUIConfirmationDialogInfo.acceptMethod = new GUIConfirmationDialog.AcceptButton(this.clickInOkayButtonInConfirmationDialog);
		gUIConfirmationDialogInfo.cancelMethod = new GUIConfirmationDialog.CancelButton(this.clickInCancelButton);
		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(gUIConfirmationDialogInfo);
	}

	public  void clickInOkayButtonInConfirmationDialog()
	{
        SupportSys supportSys = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
		JSONArray jsonarray = new JSONArray();
		JSONNode jsonnode;
		Dictionary<string, JSONNode> dictionary;
		JSONArray jsonarray2;
		JSONNode jsonnode2;
		Dictionary<UnitModel, int> tempDictionaryUnits = new Dictionary<UnitModel, int>();
        foreach(var pair in this._numUnitToRemoved)
		{
			tempDictionaryUnits.Add(pair.Key, pair.Value);
		}

		bool supportArmyHaveUnitsToRemove = false;
        IList<Building> supportArmys = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_SUPPORT_ARMY);
		foreach (Building building in supportArmys)
		{
            SupportArmy supportArmy = building as SupportArmy;

            IList<Unit> squad = supportArmy.getSquad();

            jsonnode = SimpleJSON.JSONNode.Parse("{}");
			jsonnode["i"] = supportArmy.getID().ToString();
			jsonarray2 = new JSONArray();
			jsonnode["u"] = jsonarray2;
			dictionary = new Dictionary<string, JSONNode>();
			supportArmyHaveUnitsToRemove = false;
			for (int j = squad.Count - 1; j >= 0; j--)
			{
				UnitModel unitModel = squad[j].unitModel;
				if (this._numUnitToRemoved.ContainsKey(unitModel))
				{
                    TID tID = unitModel.TID;
                    int level = unitModel.Level;
					supportArmyHaveUnitsToRemove = true;
                    if (dictionary.TryGetValue(tID.ToString() + level, out jsonnode2))
					{
						jsonnode2["c"].AsInt = jsonnode2["c"].AsInt + 1;
					}
					else
					{
                        jsonnode2 = SimpleJSON.JSONNode.Parse("{}").AsObject;
						jsonnode2["t"] = tID.ToStringAsInt();
						jsonnode2["l"].AsInt = level;
						jsonnode2["c"].AsInt = 1;
						jsonarray2.Add(jsonnode2);
						dictionary.Add(tID.ToString() + level, jsonnode2);
					}
                    supportSys.removeAnyUnits(tID, level, 1);
					int num = this._numUnitToRemoved[unitModel] - 1;
					if (num <= 0)
					{
                        this._numUnitToRemoved.Remove(unitModel);
					}
					else
					{
                        this._numUnitToRemoved[unitModel] = num;
					}
				}
			}

			if (supportArmyHaveUnitsToRemove)
			{
				jsonarray.Add(jsonnode);
			}
		}

		if (jsonarray.Count > 0)
		{
            Client.sendCmd(CMD.KickOutSupportUnits, supportSys, new string[]
			{
				jsonarray.ToString()
			});
		}

		string text = TextModel.findByNameAndReplaceLbs(TID.TID_BUILDING_ARMY_CAMP_REMOVED_TROOPS, new KeyValuePair<string, string>[0]);
		SingletonMono<BothGUIManager>.Instance.showMessage(text, UnityEngine.Color.white);
		this._removing = false;
		this._removeObject.SetActive(false);
		bool flag = false;
		foreach(var pair in tempDictionaryUnits)
		{
			this._unitInfos[pair.Key.TID.ToString() + pair.Key.Level].setTextColor(this._defaultAmountColor);
			if (this._unitInfos[pair.Key.TID.ToString() + pair.Key.Level].getAmount() <= 0)
			{
				flag = true;
				this._unitInfos[pair.Key.TID.ToString() + pair.Key.Level].transform.SetParent(null) ;
				UnityEngine.Object.Destroy(this._unitInfos[pair.Key.TID.ToString() + pair.Key.Level].gameObject);
				this._unitInfos.Remove(pair.Key.TID.ToString() + pair.Key.Level);
			}
		}

		if (flag)
		{
			updateBotSupportCamp();
		}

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
