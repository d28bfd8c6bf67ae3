/*
 * A house building that keeps a list of unit models for battle. On an upgrade it notifies the
 * player's support system of the change. The list and the support-units-loaded subscription exist
 * only when the building is initialised ready for battle, and destroy removes that subscription
 * under the same condition.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;

public class SupportArmy : HouseBuilding
{
    private IList<UnitModel> unitModels;

    public override bool init(BattleMap world, BuildingModel buildingInfo, Player p, Point cell, int id, bool readyForBattle)
    {
        bool b = base.init(world, buildingInfo, p, cell, id, readyForBattle);

        if (readyForBattle)
        {
            // Created only for battle, so getUnitModels returns null otherwise.
            unitModels = new List<UnitModel>(5);
            Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnSupportUnitsWhereLoaded += onUnitsWhereLoaded;
        }

        return b;
    }

    protected override void finishUpgrade(bool finishOk)
    {
        base.finishUpgrade(finishOk);
        Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().onSupportChange();
    }

    public void addUnitModelForBattle(UnitModel unitM)
    {
        // The same model is never added twice.
        if (!unitModels.Contains(unitM))
            unitModels.Add(unitM);
    }

    public IList<UnitModel> getUnitModels()
    {
        return unitModels;
    }

    public override void destroy()
    {
        base.destroy();
        if (readyForBattle)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys().OnSupportUnitsWhereLoaded -= onUnitsWhereLoaded;
        }
    }

    /// <summary>
    /// Overrides the base defense deactivation with an empty body.
    /// </summary>
    protected override void desactivateDefense()
    {

    }
}
