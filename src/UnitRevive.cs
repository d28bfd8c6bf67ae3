/*
 * Carries what a unit revival needs: the unit row, the revive count, the player, a
 * houseBuildingAss value, and either a buff or a resurrection HP percentage. The buff constructor
 * leaves the percentage at zero.
 */
using System;

public class UnitRevive {
	public UnitModel unitModel;
	public byte reviveCount;
	public Player p;
	public int houseBuildingAss;
	public EntityBuff buff;
	public int ResurectHPPercentage;

	public UnitRevive(UnitModel unitModel, byte reviveCount, Player p, int houseBuildingAss, EntityBuff buff) {
		this.unitModel = unitModel;
		this.reviveCount = reviveCount;
		this.p = p;
		this.houseBuildingAss = houseBuildingAss;
		this.buff = buff;
	}

	public UnitRevive(UnitModel unitModel, byte reviveCount, Player p, int houseBuildingAss, int resurectHPPercentage) {
		this.unitModel = unitModel;
		this.reviveCount = reviveCount;
		this.p = p;
		this.houseBuildingAss = houseBuildingAss;
		ResurectHPPercentage = resurectHPPercentage;
	}

	/// <summary>
	/// Resolves the unit row by name and level, then calls the percentage constructor with zero, so
	/// buff keeps its default value.
	/// </summary>
	public UnitRevive(String name, int lvl, byte reviveCount, Player p, int houseBuildingAss) : this(BaseModel<UnitModel>.FindByName(name, lvl), reviveCount, p, houseBuildingAss, 0) {
		
	}
}
