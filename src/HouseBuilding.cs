/*
 * A building that houses a squad of units: the army camps (DefenseArmy) and the clan support camp
 * (SupportArmy). Its housing space is the model's HousingSpace; each unit takes its own. The units
 * are map units of the building's player, standing in a grid inside the building's cells; they
 * move with it and are told when it moves. In a battle the building does not shoot: it watches
 * for attackers and sends its units at them (DetectUnitsDefenesArmyState).
 * OnRegisterListenersHandler / OnUnRegisterListenersHandler let the HUD re-attach its listeners
 * each time the village is loaded.
 */
using System.Collections.Generic;
using EvtaDor.Messages;
using UnityEngine;

public class HouseBuilding : DefenseBuilding, IUnitHolder
{
    public delegate void ListenersDependencies();
    public event ListenersDependencies OnRegisterListenersHandler;
    public event ListenersDependencies OnUnRegisterListenersHandler;

    public delegate void HousingSpaceChange(int current, int max);
    /// <summary>
    /// The housing space taken by the squad and the house's housing space, after each change of
    /// the squad.
    /// </summary>
    public event HousingSpaceChange OnHousingSpaceChange;

    protected List<Unit> squad = new List<Unit>();

    //------------------------------------------------------------------------
    // Housing of a list of houses
    //------------------------------------------------------------------------
    /// <summary>
    /// Housing space of the houses that are built (not being built).
    /// </summary>
    public static int getTotalHousingSpace(IList<HouseBuilding> houses)
    {
        int total = 0;
        if (houses == null)
        {
            return total;
        }

        for (int i = 0; i < houses.Count; i++)
        {
            if (houses[i] != null && !houses[i].isBeingBuilt())
            {
                total += houses[i].getMaxHS();
            }
        }
        return total;
    }

    /// <summary>
    /// The first built house with room for a unit of housing space hs, or null.
    /// </summary>
    public static HouseBuilding getHouseBuilding(int hs, IList<HouseBuilding> houses)
    {
        if (houses == null)
        {
            return null;
        }

        for (int i = 0; i < houses.Count; i++)
        {
            HouseBuilding house = houses[i];
            if (house != null && !house.isBeingBuilt() && house.getFreeHS() >= hs)
            {
                return house;
            }
        }
        return null;
    }

    //------------------------------------------------------------------------
    public override bool init(BattleMap world, BuildingModel buildingModel, Player p, Point cell, int id, bool readyForBattle)
    {
        squad.Clear();
        bool ret = base.init(world, buildingModel, p, cell, id, readyForBattle);

        if (SingletonMono<SceneManager>.Instance.isVillage())
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
            if (!SingletonMono<SceneManager>.Instance.isLoadingScene())
            {
                onBattleMapSceneWasLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
            }
        }
        return ret;
    }

    private void onBattleMapSceneWasLoaded(GameScene gameScene)
    {
        if (gameScene.isVillage() && OnRegisterListenersHandler != null)
        {
            if (OnUnRegisterListenersHandler != null)
            {
                OnUnRegisterListenersHandler();
            }
            OnRegisterListenersHandler();
        }
    }

    /// <summary>
    /// In a battle the house only looks for attackers; its units fight them.
    /// </summary>
    public override void initDefense()
    {
        base.initDefense();
        if (readyForBattle && stateMachine != null)
        {
            stateMachine.setCurrentState(DetectUnitsDefenesArmyState.Instance);
        }
    }

    private bool isBeingBuilt()
    {
        return getController() != null && (getController().isCreating() || getController().isPreCreating());
    }

    //------------------------------------------------------------------------
    // Squad
    //------------------------------------------------------------------------
    public IList<Unit> getSquad()
    {
        return squad;
    }

    public int getUnitCount()
    {
        return squad.Count;
    }

    public int getMaxHS()
    {
        return buildingModel.HousingSpace;
    }

    public int getUsedHS()
    {
        int used = 0;
        for (int i = 0; i < squad.Count; i++)
        {
            used += squad[i].unitModel.HousingSpace;
        }
        return used;
    }

    public int getFreeHS()
    {
        return getMaxHS() - getUsedHS();
    }

    /// <summary>
    /// A unit of the house at its place in the house.
    /// </summary>
    public Unit createUnit(int unitID, UnitModel model)
    {
        Unit unit = newUnit(unitID, model);
        unit.spawn(getSlotCell(squad.Count - 1, Mathf.Max(squad.Count, expectedSquadSize(model))));
        return unit;
    }

    /// <summary>
    /// A unit that appears at spawnCell and goes into the house.
    /// </summary>
    public Unit createUnitAt(int unitID, UnitModel model, Point spawnCell, int count = 0)
    {
        Unit unit = newUnit(unitID, model);
        unit.spawn(spawnCell);
        return unit;
    }

    /// <summary>
    /// A unit that appears inside the house; count is how many the squad will hold.
    /// </summary>
    public Unit createUnitIn(int unitID, UnitModel model, int count = 0)
    {
        Unit unit = newUnit(unitID, model);
        int size = Mathf.Max(squad.Count, count > 0 ? count : expectedSquadSize(model));
        unit.spawn(getSlotCell(squad.Count - 1, size));
        return unit;
    }

    private Unit newUnit(int unitID, UnitModel model)
    {
        Unit unit = battleMap.create(model, player, unitID, false, readyForBattle, true);
        squad.Add(unit);
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0, getID(), unit.getID(), MessageType.Msg_AssociateHouseBuilding, this);
        housingSpaceChanged();
        return unit;
    }

    private int expectedSquadSize(UnitModel model)
    {
        int hs = Mathf.Max(1, model.HousingSpace);
        return Mathf.Max(1, getMaxHS() / hs);
    }

    /// <summary>
    /// Takes one unit of that kind and level out of the house and off the map.
    /// </summary>
    public bool removeUnit(TID tid, int level)
    {
        for (int i = squad.Count - 1; i >= 0; i--)
        {
            Unit unit = squad[i];
            if (unit.unitModel.TID == tid && unit.unitModel.Level == level)
            {
                squad.RemoveAt(i);
                player.getEntitties().removeUnit(unit);
                housingSpaceChanged();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Forgets the unit; the caller takes it off the map.
    /// </summary>
    public void removeUnit(Unit unit)
    {
        if (squad.Remove(unit))
        {
            housingSpaceChanged();
        }
    }

    /// <summary>
    /// Takes every unit of the house off the map.
    /// </summary>
    public void clear()
    {
        for (int i = squad.Count - 1; i >= 0; i--)
        {
            Unit unit = squad[i];
            if (unit != null && player != null)
            {
                player.getEntitties().removeUnit(unit);
            }
        }
        squad.Clear();
        housingSpaceChanged();
    }

    private void housingSpaceChanged()
    {
        if (OnHousingSpaceChange != null)
        {
            OnHousingSpaceChange(getUsedHS(), getMaxHS());
        }
    }

    /// <summary>
    /// True when the unit is one of the house's and stands inside the building's cells.
    /// </summary>
    public bool isAtBuilding(Unit u)
    {
        if (u == null || !squad.Contains(u))
        {
            return false;
        }
        Point c = u.getCell();
        return c.x >= cell.x && c.x < cell.x + width && c.y >= cell.y && c.y < cell.y + height;
    }

    //------------------------------------------------------------------------
    // Places
    //------------------------------------------------------------------------
    /// <summary>
    /// Cell of place index of a squad of size units: a grid inside the building's cells.
    /// </summary>
    protected Point getSlotCell(int index, int size)
    {
        size = Mathf.Max(1, size);
        index = Mathf.Clamp(index, 0, size - 1);

        int cols = Mathf.CeilToInt(Mathf.Sqrt(size));
        int rows = Mathf.CeilToInt(size / (float)cols);

        int innerW = Mathf.Max(1, width - 2);
        int innerH = Mathf.Max(1, height - 2);

        int col = index % cols;
        int row = index / cols;

        int x = cell.x + 1 + (innerW * (2 * col + 1)) / (2 * cols);
        int y = cell.y + 1 + (innerH * (2 * row + 1)) / (2 * rows);
        return new Point(x, y);
    }

    /// <summary>
    /// Puts the units back at their places; (dx, dy) is how far the house moved, for units that
    /// keep their own place (the bandit camps).
    /// </summary>
    public void resetSquadPosition(int dx, int dy)
    {
        for (int i = 0; i < squad.Count; i++)
        {
            Unit unit = squad[i];
            Point newCell = (dx == 0 && dy == 0) ? getSlotCell(i, squad.Count) : unit.cell + new Point(dx, dy);
            unit.setCell(newCell);
            unit.updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
        }
    }

    /// <summary>
    /// The units face the front of the map.
    /// </summary>
    public void orientUnits()
    {
        for (int i = 0; i < squad.Count; i++)
        {
            squad[i].setAnimAndOr("idle", Utils.Orientation.Or_S, 0);
        }
    }

    /// <summary>
    /// Each unit starts its idle animation at another frame, so the squad does not move as one.
    /// </summary>
    public void rndStartStateTimeUnits()
    {
        for (int i = 0; i < squad.Count; i++)
        {
            AnimatorSystem animSys = squad[i].getAnimSys();
            if (animSys != null)
            {
                animSys.reset();
                animSys.update(Utils.genNextDeterministicRandNum(100) / 100f);
            }
        }
    }

    /// <summary>
    /// The units walk back to the house.
    /// </summary>
    public void notifyUnitsHouseBuildingMoved()
    {
        for (int i = 0; i < squad.Count; i++)
        {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0, getID(), squad[i].getID(), MessageType.Msg_EntityMoved, null);
        }
    }

    /// <summary>
    /// Sends the units at the attacker the house has seen.
    /// </summary>
    public void notifyUnitsToAttackTarget(BattleMapGameEntity target)
    {
        for (int i = 0; i < squad.Count; i++)
        {
            Unit unit = squad[i];
            if (unit != null && unit.isAlive() && unit.getTargetSys() != null && !unit.getTargetSys().isTargetPresent())
            {
                unit.getTargetSys().setTarget(target);
            }
        }
    }

    /// <summary>
    /// The battle's defending units are loaded: an army camp without units gets its squad now (in
    /// the village the units loader fills the camps), and every unit knows its house.
    /// </summary>
    protected void onUnitsWhereLoaded()
    {
        DefenseArmy defenseArmy = this as DefenseArmy;
        if (defenseArmy != null && squad.Count == 0 && defenseArmy.getUnitModel() != null
            && !getController().isCreating() && !getController().isUpgrading())
        {
            int hs = Mathf.Max(1, defenseArmy.getUnitModel().HousingSpace);
            int unitsQuantity = buildingModel.HousingSpace / hs;
            for (int i = 0; i < unitsQuantity; i++)
            {
                defenseArmy.createUnit(AdminID.getNextValidUnitBattleID());
            }
        }

        notifyUnitsHouseBuildingMoved();
    }

    //------------------------------------------------------------------------
    public override void destroy()
    {
        if (!(GameApplication.reLoading || GameApplication.quitting))
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
            if (OnUnRegisterListenersHandler != null)
            {
                OnUnRegisterListenersHandler();
            }
        }
        OnRegisterListenersHandler = null;
        OnUnRegisterListenersHandler = null;
        OnHousingSpaceChange = null;
        base.destroy();
    }
}
