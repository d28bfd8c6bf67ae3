/*
 * Builds each battle-map object factory once, each bound to its own pool transform under
 * SwapActive/Pools of the given BattleMap, and offers a shortcut for creating units.
 */
using UnityEngine;

public struct BattleMapFactories
{
    public UnitFactory unitFactory;
    public UnitHeroFactory unitHeroFactory;
    public ProjectileFactory projectileFactory;
    public BuildingFactory buildingFactory;
    public ComplementFactory complementFactory;
    public FloatingElementFactory floatingElementFactory;
    public EnvironmentFactory envFactory;
    public SpellFactory spellFactory;
    public TrapFactory trapFactory;
    public DeadCharacterFactory deadCharFactory;
    public SquareSpawnProtectionAreaFactory SPAfactory;

    public BattleMapFactories (BattleMap bm)
    {
        // All pool paths are relative to this transform, so the BattleMap must already contain the
        // SwapActive/Pools hierarchy.
        var bmTrans = bm.transform;

        // Created first because the unit, hero and building factories each receive it.
        complementFactory = new ComplementFactory ();
        // Unit and hero factories share the same UnitsPool transform; Transform.Find gives null if
        // a path is missing.
        unitFactory = new UnitFactory (bm, complementFactory, bmTrans.Find(@"SwapActive/Pools/UnitsPool"));
        unitHeroFactory = new UnitHeroFactory (bm, complementFactory, bmTrans.Find (@"SwapActive/Pools/UnitsPool"));
        envFactory = new EnvironmentFactory (bmTrans.Find(@"SwapActive/Pools/EnvPool"));
        spellFactory = new SpellFactory (bm, bmTrans.Find (@"SwapActive/Pools/SpellsPool"));
        trapFactory = new TrapFactory (bm, bmTrans.Find (@"SwapActive/Pools/TrapsPool"));
        projectileFactory = new ProjectileFactory (bm, bmTrans.Find (@"SwapActive/Pools/ProjectilesPool"));
        buildingFactory = new BuildingFactory (complementFactory, bmTrans.Find(@"SwapActive/Pools/BuildingsPool"));
        floatingElementFactory = new FloatingElementFactory (bmTrans.Find(@"SwapActive/Pools/FloatingElementPool"));
        deadCharFactory = new DeadCharacterFactory (bm, bmTrans.Find (@"SwapActive/Pools/DeadCharactersPool"));
        SPAfactory = new SquareSpawnProtectionAreaFactory (bmTrans.Find (@"SwapActive/Pools/SPAPool"));
    }


    /// <summary>
    /// Forwards all arguments unchanged to unitFactory and returns the unit it creates.
    /// </summary>
    public Unit createUnit (UnitModel unitModel, int unitID, Player p, bool atkRole, bool readyForBattle)
    {
        var factory = this.unitFactory;
        var unit = factory.createUnit (unitModel, unitID, p, atkRole, readyForBattle);

        return unit;
    }
}
