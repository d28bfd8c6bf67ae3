/*
 * Tile variant for items already equipped. Units and beasts show how many fit in the owning
 * building as "xN", heroes always show x1, and the top-right icon is hidden. On the Beasts tab a
 * unit tile is blocked once the player's monster camps reach the beastiary's NumUnits.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackInfoElementEquiped : AttackInfoElement {

	protected override void UpdateSpell(SpellModel model)
	{
		base.UpdateSpell(model);
		Layout.BottomImage.enabled = Layout.BottomText.enabled = false;
		Layout.TopRightIconImage.enabled = false;
	}
		
	protected override void UpdateUnit(UnitModel model)
	{
		base.UpdateUnit(model);
		UpdateHousing(model);
		Layout.BottomImage.enabled = Layout.BottomText.enabled = true;
		Layout.TopRightIconImage.enabled = false;

		// lvlRequired is reused here as the block flag for the beast capacity limit.
		bool isBeastWithoutLvl = parent.SummaryTab == GUIAttackSummaryDialog.SummaryTab.Beasts;
		if(isBeastWithoutLvl) {
			Building building = (Building)Singleton<EntityManager>.Instance.getEntityFromID(buildingID);
			Building beastiary = building.getPlayer().getEntitties().getBuildingByTID(TID.TID_BUILDING_BEASTIARY);
			if(beastiary!=null) {
				lvlRequired = false;
				int numUnits = beastiary.buildingModel.NumUnits;
				List<DefenseArmy> units = building.getPlayer().getArmyCampList();
				for (int i = 0; i < units.Count; i++) {
					UnitModel um = units[i].getUnitModel();
					if (um.UnitType == "Monster") {
						numUnits--;
						// Counts down one per monster camp; e.g. NumUnits 2 and two monster camps
						// reach 0 and block the tile.
						if(numUnits == 0) {
							lvlRequired = true;
							break;
						}
					}
				}
				if (lvlRequired) {
					SetBlockColor();
				}
			}
		}
	}

	protected override void UpdateBeast(UnitModel model)
	{
		base.UpdateBeast(model);
		UpdateHousing(model);
		Layout.BottomImage.enabled = Layout.BottomText.enabled = true;
		Layout.TopRightIconImage.enabled = false;
	}


	protected override void UpdateHero(UnitModel model)
	{
		base.UpdateHero(model);
		UpdateNumber(1, 1);
		Layout.BottomImage.enabled = Layout.BottomText.enabled = false;
		Layout.TopRightIconImage.enabled = false;
	}

	private void UpdateHousing(UnitModel model) {
		Building building = (Building)Singleton<EntityManager>.Instance.getEntityFromID(buildingID);
		int maxHS = building.buildingModel.HousingSpace;
		UpdateNumber(model.getHousingSpace(), maxHS);
	}

	private void UpdateNumber(int unitHS, int maxHS) {
		// Integer division, e.g. housing space 20 and unit size 5 give "x4"; any remainder is
		// dropped.
		Layout.BottomText.text = "x"+(maxHS / unitHS);
	}
}
