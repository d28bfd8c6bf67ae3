/*
 * A defense building with a diamond piece above it that fills as attack items spawn while its
 * defense is active. The piece is placed 1.85 units above the building's centre, parented to it
 * and sorted by its height. It is destroyed when the building dies, or on destroy during an attack
 * or replay.
 */
using UnityEngine;

public class TowerTestBuilding : DefenseBuilding
{
    public DiamondPiece diamondPiece;

    public override bool init(BattleMap world, BuildingModel buildingModel, Player p, Point cell, int id, bool readyForBattle)
    {
        bool result = base.init(world, buildingModel, p, cell, id, readyForBattle);
        diamondPiece = DiamondPiece.GetInstance();

        diamondPiece.transform.position = getCenter() + new Vector2(0, 1.85f);
        diamondPiece.transform.SetParent(transform);
        diamondPiece.SetSortingOrder(TileUtils.calculateLayerSortingOrder(diamondPiece.transform.position.y));

        return result;
    }

    public override void initDefense()
    {
        base.initDefense();

        if (defenseActive)
        {
            // Attacks use a storm weapon firing every 1 / AttackSpeed seconds, so an AttackSpeed
            // of 2 gives 0.5 seconds.
            WeaponStorm storm = new WeaponStorm(this, int.MaxValue, int.MaxValue, buildingModel.Damage, 1f / buildingModel.AttackSpeed);
            weaponSys = new WeaponSystem(this, 0, 1, 0, storm);
        }
    }

    protected override void OnAtkItemEventHandler(AttackItem item, Daldevo.CompactVersion.WLEventType eventType)
    {
        base.OnAtkItemEventHandler(item, eventType);

        if (defenseActive)
        {
            if (eventType == Daldevo.CompactVersion.WLEventType.Spawn)
            {
                // The fill is deployCount over NumDeploysToActivate, for example 3 of 6 gives 0.5.
                // The max-charge effect plays only when it equals exactly 1.
                float fill = deployCount / (float)buildingModel.NumDeploysToActivate;
                diamondPiece.Fill(fill);

                if (fill == 1)
                    Locator.getEffectSys().playEffect(buildingModel.DoomChargeMaxEffect, null, false);
            }
        }
    }

    protected override void onDeath()
    {
        base.onDeath();

        if (diamondPiece != null)
            Destroy(diamondPiece.gameObject);
    }

    public override void destroy()
    {
        base.destroy();

        if (SingletonMono<SceneManager>.Instance.isAttackOrReplay() && diamondPiece != null)
            Destroy(diamondPiece.gameObject);
    }
}
