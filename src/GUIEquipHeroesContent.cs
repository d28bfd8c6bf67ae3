/*
 * Hero tab of the equip screen. Equipped slots come from the player's equipped-hero list, where a
 * TID of 0 is an empty position, and each slot is tagged with the hero altar's building id.
 * Choices are unit models of type "Hero". Equip writes the hero into the given position and
 * reloads the choices one frame later through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIEquipHeroesContent : GUIEquipTroopsContent
{
    public const GUIAttackSummaryDialog.SummaryTab SummaryTabID = GUIAttackSummaryDialog.SummaryTab.Heroes;

    public override GUIAttackSummaryDialog.SummaryTab SummaryTab
    {
        get { return GUIAttackSummaryDialog.SummaryTab.Heroes; }
    }

    protected override void LoadEquippedItems()
    {
        int i = 0;
        List<TID> equippedTroops = p.getHerosEquipped().getHeroes();
        Building b = p.getEntitties().getBuildingByTID(TID.TID_BUILDING_HERO_ALTAR);

        for (int u = 0; u < equippedTroops.Count; u++)
        {
            // An empty position is skipped without consuming a slot object, so i counts only
            // filled positions and indexes the next child to reuse.
            if (equippedTroops[u] == 0)
            {
                continue;
            }

            UnitModel m = BaseModel<UnitModel>.getByTID(equippedTroops[u]);
            int BuildingId = b.getID();
            GameObject go = null;

            // Once i reaches childCount there is no child left to reuse, so a new slot is built
            // from EquipPrefabRef with its info and drop components. For example, 3 existing
            // children and 4 heroes reuse children 0 to 2 and create the fourth.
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
        Building b = p.getEntitties().getBuildingByTID(TID.TID_BUILDING_HERO_ALTAR);
        LoadChoices("Hero", b.getID());
    }

    /// <summary>
    /// Counts the same non-zero entries LoadEquippedItems shows, so RemoveUselessEquiped trims
    /// exactly the slots left unused.
    /// </summary>
    protected override int EquippedCount
    {
        get
        {
            List<TID> equippedTroops = p.getHerosEquipped().getHeroes();
            int i = 0;
            for (int u = 0; u < equippedTroops.Count; u++)
            {
                if (equippedTroops[u] == 0)
                {
                    continue;
                }
                i++;
            }
            return i;
        }
    }

    protected override int ChoicesCount
    {
        get
        {
            return ChoicesCountByType("Hero");
        }
    }

    public override void Equip(ICommonModel model, int position)
    {
        HerosEquipped equipped = p.getHerosEquipped();
        equipped.equipHero(model.getTID(), position, true);

        // Only the choices are refreshed here. yield return null delays LoadChoices to the next
        // frame.
        StartCoroutine(LoadChoicesOneFrameLater());
        
    }

    IEnumerator LoadChoicesOneFrameLater()
    {
        yield return null;
        LoadChoices();
    }
}
