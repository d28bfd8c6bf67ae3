/*
 * Fills army camps with defending units when the scene is the village or a scout view; other
 * scenes load none.
 */
using UnityEngine;
using SimpleJSON;

public class UnitsLoader
{
    public UnitsLoader()
    {
    }

    public void loadDefenseUnits(BattleMap battleMap)
    {
        if (SingletonMono<SceneManager>.Instance.isVillage() || SingletonMono<SceneManager>.Instance.isScout())
        {
            var ts = new TID[] { TID.TID_BUILDING_ARMY_CAMP };
            for (int i = 0; i < ts.Length; i++)
            {
                var ddds = battleMap.getAllBuildingsByTypeLink<DefenseArmy>(ts[i]);
                for (var it = ddds.First; it != null; it = it.Next)
                {
                    var dda = it.Value;
                    var isBusy = dda.getController().isCreating() || dda.getController().isUpgrading();

                    var ul = dda.getUnitModel();
                    var researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
                    // Each camp's unit model is replaced by the same unit at the main player's
                    // research level before the units are counted.
                    var researchLevel = (int)researchInfo.getLevel(ul.TID);

                    ul = BaseModel<UnitModel>.getByTID(ul.TID, researchLevel);
                    dda.setUnitModel(ul);

                    if (!isBusy) //正在升级的时候会报错,如果正在升级时,不用下面的计算方式.
                    {
                        // Integer division gives how many units fit, e.g. camp space 20 and unit
                        // space 3 give 6 units, each with a new battle ID; camps busy creating or
                        // upgrading get none here.
                        var unitCount = dda.buildingModel.HousingSpace / dda.getUnitModel().HousingSpace;
                        for (int j = 0; j < unitCount; ++j)
                        {
                            var id = AdminID.getNextValidUnitBattleID();
                            dda.createUnit(id);
                        }
                    }
                }
            }
        }
    }
}
