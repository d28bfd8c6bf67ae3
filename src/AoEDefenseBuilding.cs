/*
 * Builds the weapon system for an area defense from its model's attack speed, damage and trigger
 * info.
 */
using UnityEngine;

public class AoEDefenseBuilding : DefenseBuilding
{
    public override bool init(BattleMap world, BuildingModel buildingInfo, Player p, Point cell, int id, bool readyForBattle)
    {
        bool wasInitialized = base.init(world, buildingInfo, p, cell, id, readyForBattle);
                
        return wasInitialized;
    }

    public override void initDefense()
    {
        base.initDefense();

        int range = buildingModel.AttackRange;
        float frequency = buildingModel.AttackSpeed;
        int damage = buildingModel.Damage;
        GameTrigger.TriggerInfo triggerInfo = buildingModel.TriggerInfo();

        // 1.0f / frequency turns AttackSpeed into its reciprocal: 2 gives 0.5, and 0 gives float
        // infinity.
        AoEWeapon aoeWeap = new AoEWeapon(this, int.MaxValue, int.MaxValue, damage, 0, 0, 1.0f / frequency, triggerInfo);
        TID type = buildingModel.TID;
        switch(type)
        {
            // Only the bomb tower gets AoEDamageShoot; other TIDs get no setShootBehaviour call
            // here.
            case TID.TID_BUILDING_BOMB_TOWER: aoeWeap.setShootBehaviour(new AoEDamageShoot()); break;
        }

        weaponSys = new WeaponSystem(this, 0.0, 1.0, 0.0, aoeWeap);
    }
}
