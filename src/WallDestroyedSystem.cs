/*
 * Tracks destroyed walls and, once the area around one is sparse enough, places a trigger over it
 * that messages attacker ground units in range. addDestroyedWall stamps each wall with the
 * scheduler clock. update is called repeatedly and checks each record whose next check time has
 * passed, letting tryToSpawnWallTrigger test the density of the wall's cell in the coarser
 * hierarchy grid. A record is dropped once its trigger is registered and is otherwise checked
 * again later. clear discards all pending records.
 */
using System.Collections.Generic;
using EvtaDor.Messages;

public class WallDestroyedSystem {
    const int WDRMAXLifeTimeMS = 1000;
    const int WDRRespawnMS = 5000;
    public class WallDestroyedRecord {
        public long timeWasDestroyedMS;
        public long nextTriggerTSMS;
        public Wall wall;
        public WallDestroyedRecord(Wall wall, long timeWasDestroyedMS) {
            this.wall = wall;
            this.timeWasDestroyedMS = timeWasDestroyedMS;
            // The first density check falls due 100 ms after the wall was destroyed.
            nextTriggerTSMS = timeWasDestroyedMS + 100;
        }
    }
    IList<WallDestroyedRecord> wallsDestroyedRecords;
    BattleMap world;
    public WallDestroyedSystem(BattleMap world) {
        this.world = world;
        wallsDestroyedRecords = new List<WallDestroyedRecord>();
    }

    public void addDestroyedWall(Wall wall) {
        WallDestroyedRecord wdr = new WallDestroyedRecord(wall, SingletonMono<SchedulerMono>.Instance.getScheduler().GetClock().GetTime());
        wallsDestroyedRecords.Add(wdr);
    }

    bool tryToSpawnWallTrigger(WallDestroyedRecord WDR, long nowMS) {
        Point wallCell = WDR.wall.cell;

        // Density is stored per cell of the coarser hierarchy grid, so the wall's battle-map cell
        // is converted before the lookup.
        Point hrchyCell = GridExtensions.gridSpaceToGridSpace(wallCell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        int densityInDestroyedWallCell = world.map.hrchyDensityGrid.getValue(hrchyCell.x, hrchyCell.y);
        // Below 8 the trigger is spawned. At 8 or more nothing changes, so the record stays due
        // and is checked again on the next update.
        if(densityInDestroyedWallCell < 8) {
            WDR.nextTriggerTSMS = nowMS + WDRRespawnMS;

            int range = 20;
            GameTrigger.TriggerInfo triggerInfo = createDestroyedTrigger(range, wallCell);
            // The trigger region is a rectangle over the wall's own cells, with the 20-tile range
            // stored as its maximum radius.
            GameTrigger destroyTrigger = world.map.getTriggerFactory().createGameTrigger(triggerInfo, WDR.wall.cell, WDR.wall.cellsCollW, WDR.wall.cellsCollH, GameTriggerRegion.Shape.Rect);

            world.map.registerGameTrigger(destroyTrigger);
            // Handlers are attached after registration, so every entity reported through OnTrigger
            // gets a low-density message.
            registerHandlers(destroyTrigger);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a shared trigger description with zero delay and zero duration, aimed only at the
    /// attacker's ground units; buildings, traps, dead characters and air targets are excluded.
    /// </summary>
    static GameTrigger.TriggerInfo createDestroyedTrigger(int tileRange, Point entityLowerLeft) {
        GameTrigger.TriggerInfo info = new GameTrigger.TriggerInfo();
        info.radiusMax = tileRange;
        info.startDelay = 0;
        info.durationActive = 0;
        info.targetPerSec = 0;
        info.shared = true;
        info.targetsAttacker = true;
        info.targetsDefender = false;
        info.targetUnits = true;
        info.targetBuildings = false;
        info.targetsTraps = false;
        info.targetsDeadCharacters = false;
        info.airTargets = false;
        info.groundTargets = true;
        info.sharedName = "TID_TRIGGER_WALL_DESTROYED";
        info.preferedTargetDamageMod = 0;
        info.preferedTargetClass = string.Empty;
        info.onlyPreferedTarget = false;
        return info;
    }

    public void update() {
        int fortressCount = wallsDestroyedRecords.Count;
        if(fortressCount > 0) {
            long nowMS = SingletonMono<SchedulerMono>.Instance.getScheduler().GetClock().GetTime();
            // Walks the list from the back so RemoveAt never shifts a record still to be visited;
            // e.g. with 3 records it checks indexes 2, 1, then 0.
            while(fortressCount-- > 0) {
                WallDestroyedRecord wdr = wallsDestroyedRecords[fortressCount];
                // A record is due once nowMS has reached its nextTriggerTSMS.
                if(wdr.nextTriggerTSMS - nowMS <= 0) {
                    if(tryToSpawnWallTrigger(wdr, nowMS)) {
                        wallsDestroyedRecords.RemoveAt(fortressCount);
                    }
                }
            }
        }
    }

    public void clear() {
        wallsDestroyedRecords.Clear();
    }

    public void registerHandlers(GameTrigger gameTrigger) {
        gameTrigger.OnTrigger += onTriggerHandler;
    }

    /// <summary>
    /// Sends sender id 0 and no payload; only the entity id identifies the receiver.
    /// </summary>
    void onTriggerHandler(BattleMapGameEntity entity) {
        SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0,
            entity.getID(), MessageType.Msg_WallDestroyedHasLowDensity, null);
    }
}
