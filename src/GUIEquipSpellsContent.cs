/*
 * Spell tab of the equip screen. Equipped slots come from the player's equipped-spell list, where
 * a TID of 0 is an empty position, and each slot is tagged with the spell house's building id.
 * Choices are first-level spell models with ShowInResearchLab set, split over two rows. Equip
 * writes the spell into the given position and reloads the choices one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIEquipSpellsContent : GUIEquipContent
{
    public const GUIAttackSummaryDialog.SummaryTab SummaryTabID = GUIAttackSummaryDialog.SummaryTab.Spells;

    public override GUIAttackSummaryDialog.SummaryTab SummaryTab
    {
        get { return GUIAttackSummaryDialog.SummaryTab.Spells; }
    }

    protected override void LoadEquippedItems()
    {
        // i counts only non-empty entries. It is both the number of slots filled so far and the
        // index of the next child to reuse.
        int i = 0;
        List<TID> equippedSpells = p.getSpellEquipped().getSpells();
        Building b = p.getEntitties().getBuildingByTID(TID.TID_BUILDING_SPELL_HOUSE);

        for (int u = 0; u < equippedSpells.Count; u++)
        {
            if (equippedSpells[u] == 0)
            {
                continue;
            }

            SpellModel m = BaseModel<SpellModel>.getByTID(equippedSpells[u]);
            int BuildingId = b.getID();
            GameObject go = null;

            // When no child exists at index i, a new slot is created with info and drop
            // components. Otherwise the existing child is reinitialised with the new spell.
            if (i == equiplayout.EquippedTransform.childCount)
            {
                go = GameObject.Instantiate(equiplayout.EquipPrefabRef);
                go.transform.SetParent(equiplayout.EquippedTransform);
                AttackInfoElementEquiped attackInfo = go.AddComponent<AttackInfoElementEquiped>();
                go.AddComponent<DragInAttackInfoElment>();
            }
            else
            {
                go = equiplayout.EquippedTransform.GetChild(i).gameObject;
            }
            i++;
            AttackInfoElementEquiped infoElem = go.GetComponent<AttackInfoElementEquiped>();
            infoElem.Init(m, BuildingId, this);
            DragInAttackInfoElment drag = go.GetComponent<DragInAttackInfoElment>();
            drag.Init(this);
        }
    }

    protected override void LoadChoices()
    {
        SpellModel[] models = SpellModel.getAllExcelRowsFirstLevel();
        Building spellHouse = p.getEntitties().getBuildingByTID(TID.TID_BUILDING_SPELL_HOUSE);

        // ChoicesCount applies the same ShowInResearchLab filter, so the first halfCount visible
        // spells go to row 1 and the rest to row 2. For example, 5 visible spells put 2 in row 1
        // and 3 in row 2.
        int halfCount = ChoicesCount / 2;

        int choicePosRow1 = 0;
        int choicePosRow2 = 0;

        for (int i = 0; i < models.Length; i++)
        {
            // Hidden spells take no position in either row.
            if(!models[i].ShowInResearchLab)
            {
                continue;
            }

            GameObject go = null;
            int pos = 0;
            Transform RowTransform;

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

            // Positions grow by one per placed spell and children are added only at pos equal to
            // childCount, so pos never skips past the row's end. A new choice gets info and
            // drag-out components, while an existing one is only reinitialised.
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
            // Every spell choice carries the spell house's building id.
            infoElem.Init(models[i], spellHouse.getID(), this);
        }
    }

    protected override int ChoicesCount
    {
        get
        {
            // Must match the filter in LoadChoices. Otherwise the row split and
            // RemoveUselessChoices would disagree with what was loaded.
            SpellModel[] models = SpellModel.getAllExcelRowsFirstLevel();
            int n = 0;
            for (int i = 0; i < models.Length; i++)
            {
                if (!models[i].ShowInResearchLab)
                {
                    continue;
                }
                n++;
            }
            return n;
        }
    }

    protected override int EquippedCount
    {
        get
        {
            int i = 0;
            List<TID> equippedSpells = p.getSpellEquipped().getSpells();

            for (int u = 0; u < equippedSpells.Count; u++)
            {
                // Zero entries are empty positions and are not counted, matching
                // LoadEquippedItems.
                if (equippedSpells[u] == 0)
                {
                    continue;
                }
                i++;
            }
            return i;
        }
    }

    public override void Equip(ICommonModel model, int position)
    {
        SpellEquipped equipped = p.getSpellEquipped();
        equipped.equipSpell(model.getTID(), position, true);
        // Only the choices are refreshed, on the frame after this one.
        StartCoroutine(LoadChoicesOneFrameLater());
    }

    IEnumerator LoadChoicesOneFrameLater()
    {
        yield return null;
        LoadChoices();
    }
}
