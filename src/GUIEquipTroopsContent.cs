/*
 * Shared base for the unit-based equip tabs. Equipped slots are the player's army camps, one per
 * camp in list order, each showing that camp's unit and the camp's own building id. Choices are
 * first-level unit models whose UnitType matches a string given by the subclass, split over two
 * rows. Equip replaces the unit model of the camp at the given position.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GUIEquipTroopsContent : GUIEquipContent
{



    protected override void LoadEquippedItems()
    {
        // countTotal is both the number of slots filled so far and the index of the next child to
        // reuse.
        int countTotal = 0;
        List<DefenseArmy> camps = p.getArmyCampList();

        for (int i = 0; i < camps.Count; i++)
        {
            UnitModel m = camps[i].getUnitModel();
            // Each slot uses its camp's own id, not one shared building id as on the choices.
            int BuildingId = camps[i].getID();
            GameObject go = null;

            // A new slot with info and drop components is created only when every existing child
            // has been used.
            if (countTotal == equiplayout.EquippedTransform.childCount)
            {
                go = GameObject.Instantiate(equiplayout.EquipPrefabRef);
                go.transform.SetParent(equiplayout.EquippedTransform);
                AttackInfoElementEquiped attackInfo = go.AddComponent<AttackInfoElementEquiped>();
                go.AddComponent<DragInAttackInfoElment>();
            }
            else
            {
                go = equiplayout.EquippedTransform.GetChild(countTotal).gameObject;
            }
            countTotal++;
            AttackInfoElementEquiped infoElem = go.GetComponent<AttackInfoElementEquiped>();
            infoElem.Init(m, BuildingId, this);
            DragInAttackInfoElment drag = go.GetComponent<DragInAttackInfoElment>();
            drag.Init(this);
        }
    }

    protected void LoadChoices(string unitType, int buildingId)
    {
        UnitModel[] models = UnitModel.getAllExcelRowsFirstLevel();

        // ChoicesCount is the subclass override. It must count the same unit type passed here, or
        // the halfCount split would not match the models placed.
        int counter = ChoicesCount;

        int halfCount = counter / 2;

        int choicePosRow1 = 0;
        int choicePosRow2 = 0;

        for (int i = 0; i < models.Length; i++)
        {
            if (models[i].UnitType != unitType)
            {
                continue;
            }

            GameObject go = null;
            int pos = 0;
            Transform RowTransform;

            // The first halfCount matching models fill row 1 and the rest fill row 2. For example,
            // 9 matches put 4 in row 1 and 5 in row 2.
            if (choicePosRow1 < halfCount)
            {
                pos = choicePosRow1;
                RowTransform = equiplayout.Row1Transform;
                choicePosRow1++;
            }
            else
            {
                pos = choicePosRow2;
                RowTransform = equiplayout.Row2Transform;
                choicePosRow2++;
            }

            // pos equal to childCount means the row has no child at that index yet, so a new
            // choice with info and drag-out components is added.
            if (pos == RowTransform.childCount)
            {
                go = GameObject.Instantiate(equiplayout.ChoicePrefabRef);
                go.transform.SetParent(RowTransform);
                AttackInfoElementChoice choiceInfo = go.AddComponent<AttackInfoElementChoice>();
                DragOutAttackInfoElment dragOut = go.AddComponent<DragOutAttackInfoElment>();
            }
            else
            {
                go = RowTransform.GetChild(pos).gameObject;
            }

            AttackInfoElementChoice infoElem = go.GetComponent<AttackInfoElementChoice>();
            infoElem.Init(models[i], buildingId, this);
        }
    }

    /// <summary>
    /// Counts first-level unit models whose UnitType equals unitType exactly.
    /// </summary>
    protected int ChoicesCountByType(string unitType)
    {
        UnitModel[] models = UnitModel.getAllExcelRowsFirstLevel();
        int counter = 0;

        for (int i = 0; i < models.Length; i++)
        {
            if (models[i].UnitType != unitType)
            {
                continue;
            }
            counter++;
        }
        return counter;
    }

    protected override int EquippedCount
    {
        get
        {
            // Every camp gets a slot, so the equipped count is simply the camp count.
            return p.getArmyCampList().Count;
        }
    }

    public override void Equip(ICommonModel model, int position)
    {
        // position indexes the camp list, so a value outside it throws from the list indexer. The
        // cast throws if model is not a UnitModel.
        DefenseArmy army = p.getArmyCampList()[position];
        army.changeUnitModel((UnitModel)model);
    }
}
