/*
 * Holds the battle map's shared state: the grid `Map`, path manager, spatial hash grid, tactical
 * position system, entity factories and spawn protection area. It drives the per-frame simulation
 * for village, scout, attack and replay scenes. `Awake` builds these objects and leaves the
 * component disabled. `onGameOpen` reads the scene type, creates a `BattleManager` for attack,
 * replay or scout, and enables `Update`. `fixedUpdate` dispatches on that scene type. Entities are
 * built by the factories, registered in their owner's `PlayerEntities`, and blocked on or released
 * from the map through `place`/`unplace`. `onGameClose` clears every subsystem for the next open.
 */
using System.Collections.Generic;
using UnityEngine;
using Cocos2D;
using Prot2D;
using Prot2D.Game;
using Prot2D.Replay;
using Prot2D.MemStream;
using Prot2D.Ai.TPS;

public class BattleMap : SingletonMono<BattleMap>, Prot2D.MemStream.ITMemoryStream {
	public Map map;
	/// <summary>
	/// Only the army camp group is added in `Awake`, so looking up any other TID through
	/// `getBuildingGroup` or `getBuildingCanHoldUnit` throws `KeyNotFoundException` from the
	/// dictionary indexer.
	/// </summary>
	IDictionary<TID, BuildingGroup> buildingGroups;
	SpellBlackBoard spellBlackBoard;

	public PathManager pathManager;

	SpatialHashGrid spatialGrid;

	TacticalPositionSystem TPSystem;
	public BuildingClassesCounter buildingClassesCounter;
	SpawnProtectionArea spawnProtectionArea;
	WallDestroyedSystem wallDestroyedSys;
	/// <summary>
	/// Stays null until `onGameOpen` runs in attack, replay or scout, or until `setBattleManager`
	/// sets it. `Update` dereferences it, which is why the component is kept disabled outside those
	/// scenes.
	/// </summary>
	BattleManager attackManager = null;

	BattleBatchUpdate battleBatchUpdate;



	BattleMapRefresh battleMapRefresh;

	public SpriteRenderer[] grids;
	public bool updateEnvEntitySprites;

	CCActionManagerBattle actionMBattle;

	public BattleMapFactories factories;

	BattleMapEntities bmEntities;

	/// <summary>
	/// Set by `onGameOpen` or `setSceneMode`. It picks the update path in `fixedUpdate` and decides
	/// whether `create` generates tactical position states for new units.
	/// </summary>
	EScene sceneMode;
	/// <summary>
	/// Fetched once in `Awake`. Entries may be null, so every loop over it skips null slots.
	/// </summary>
	Player[] players;

	/// <summary>
	/// `map` is constructed before `init()` because `init` calls `map.init()` and hands `map` to
	/// the `PathManager`. Disabling the component last keeps `Update` from running before
	/// `onGameOpen` has created `attackManager`.
	/// </summary>
	public override void Awake() {
		base.Awake();
		InputOutputString.init();
		buildingGroups = new Dictionary<TID, BuildingGroup>(1);
		bmEntities = new  BattleMapEntities (0);
		buildingGroups.Add(TID.TID_BUILDING_ARMY_CAMP , new BuildingGroup());
		map = new Map(this);
		buildingClassesCounter = new BuildingClassesCounter();
		initFactories();
		init();
		// Looked up only here. If no `SPAPool` object exists, `spawnProtectionArea` stays null.
		GameObject spaPoll = GameObject.Find("SPAPool");
		if(spaPoll != null) {
			spawnProtectionArea = spaPoll.GetComponent<SpawnProtectionArea>();
		}
			
		battleBatchUpdate = Singleton<BattleBatchUpdate>.Instance;
		registerEvents();
		battleMapRefresh = new BattleMapRefresh();
		spellBlackBoard = new SpellBlackBoard();
		actionMBattle = Singleton<CCActionManagerBattle>.Instance;
		players = Singleton<DataPersistent>.Instance.getPlayers();
		this.enabled = false;
	}



	/// <summary>
	/// If any subscription throws, the method schedules itself again after 0.02 seconds through
	/// `GlobalTimePlanner`, repeating until it gets through. When that planner instance is null, no
	/// retry is scheduled.
	/// </summary>
	private void registerEvents() {
		try {
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading += onBattleMapStartLoading;
			GameClientStatus status = Client.Status;
			status.OnGameClientIsAboutToDisconnect += onDisconnecting;
		}catch {
			if(SingletonMono<GlobalTimePlanner>.Instance != null) {
				SingletonMono<GlobalTimePlanner>.Instance.callInXSeconds(registerEvents , 0.02f);
			}
		}

	}

	/// <summary>
	/// Removes its own handler, so it runs at most once per registration.
	/// </summary>
	private void onDisconnecting() {
		GameClientStatus status = Client.Status;
		status.OnGameClientIsAboutToDisconnect -= onDisconnecting;
	}
	private void clearEvents( GameScene gameScene ) {
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading -= onBattleMapStartLoading;
	}

	public void init( ) {

		map.init( );
		spatialGrid = new SpatialHashGrid( 44f , 29.474998f , 2.5f , new Vector2( 0f , 16.94f ) );
		// Takes both `map` and `spatialGrid`, so both must be ready before this line.
		pathManager = new PathManager( 200 , map , spatialGrid );
		wallDestroyedSys = new WallDestroyedSystem( this );
		// `GameObject.Find` must locate `BuildingTargetCrossPool` in the scene; otherwise
		// accessing `.transform` on the null result throws.
		PoolSystem.initPrefabPool( "buildingTargetCrossPool" , Resources.Load<GameObject>( "items/buildings/BuildingTargetCross" ) , GameObject.Find( "BuildingTargetCrossPool" ).transform , 5 , 20 );
		
	}

	/// <summary>
	/// Reuses an existing system by clearing it rather than allocating a new one.
	/// </summary>
	public void initTPS() {
		if(TPSystem == null) {
			TPSystem = new TacticalPositionSystem(this);
		}else {
			TPSystem.clear();
		}
	}


	private void onBattleMapStartLoading(GameScene newScene ) {
		SingletonMono<MessageDispatcher>.Instance.clearBattleMsgs( );
	}
	
	/// <summary>
	/// The spawn protection area is rebuilt only for attack or replay scenes, while the grid and
	/// forest sprites are refreshed on every battle map load.
	/// </summary>
	private void onBattleMapSceneWasLoaded( GameScene gameScene ) {
		if(gameScene.isAttackOrReplay()) {
			recreateSpawnProtectionArea();
		}
		updateBattleMapSprites();
	}

	/// <summary>
	/// The volcano grid is used when the opponent's TID is PVE or showdown in attack/replay, or
	/// showdown while scouting; otherwise the normal grid and the main player's environment are
	/// used. For example, scouting a PVE base that is not showdown leaves both flags false, so the
	/// normal sprites apply. The pair not in use is unloaded first so only one pair stays cached.
	/// </summary>
	void updateBattleMapSprites() {
		Prot2DSpriteCache sc = SpriteCache<Prot2DSpriteCache>.Instance;
		bool pve = false;	
		bool showdown = false;	
		if(SingletonMono<SceneManager>.Instance.isAttackOrReplay()) {
			pve = Singleton<DataPersistent>.Instance.getOtherPlayer().getPlayerInfo().getTID().isPVE();
			showdown = Singleton<DataPersistent>.Instance.getOtherPlayer().getPlayerInfo().getTID().isShowdown();
		}		

		if(SingletonMono<SceneManager>.Instance.isScout()) {
			showdown = Singleton<DataPersistent>.Instance.getOtherPlayer().getPlayerInfo().getTID().isShowdown();
		}

		if(pve || showdown) {
			sc.unloadSprite("battlemap_normal_grid1");
			sc.unloadSprite("battlemap_normal_grid2");
			grids[0].sprite = sc.spriteByName("battlemap_volcano_grid1" , "textures/battlemap");
			grids[1].sprite = sc.spriteByName("battlemap_volcano_grid2" , "textures/battlemap");

			List<EnvironmentEntity> envs = Singleton<DataPersistent>.Instance.getOtherPlayer().getEntitties().getEnv();
			for(int i=envs.Count - 1; i >= 0 ;--i) {
				factories.envFactory.updateForestSprite(envs[i] , true);
			}

		}else {
			sc.unloadSprite("battlemap_volcano_grid1");
			sc.unloadSprite("battlemap_volcano_grid2");
			grids[0].sprite = sc.spriteByName("battlemap_normal_grid1" , "textures/battlemap");
			grids[1].sprite = sc.spriteByName("battlemap_normal_grid2" , "textures/battlemap");

			List<EnvironmentEntity> envs = Singleton<DataPersistent>.Instance.getMainPlayer().getEntitties().getEnv();
			for(int i=envs.Count - 1; i >= 0 ;--i) {
				factories.envFactory.updateForestSprite(envs[i] , false);
			}
		}
	}

	void initFactories() {
		factories = new BattleMapFactories(this);
	}

	/// <summary>
	/// Each non-null player's team is told, whether attacker or defender.
	/// </summary>
	public void notifyAllUnitsOfUnitRemoval(Unit unitRemoved) {
		for(int i=0; i < players.Length; i++) {
			if(players[i] != null) {
				players[i].getEntitties().notifyTeamOfUnitRemoval(unitRemoved);
			}
		}
	}


	/// <summary>
	/// Village and scout run only the general update. Attack and replay first run the action
	/// manager and the trigger system. Any other `EScene` value does nothing.
	/// </summary>
	public void fixedUpdate( float dt ) {
		switch(sceneMode) {
			case EScene.Village:
			case EScene.Scout:
				updateGeneral(dt);
				break;
			case EScene.Attack:
			case EScene.Replay:
				updateAttackAndReplay(dt);
				break;
		}
	}

	void Update() {

		Media replayMedia = Singleton<DataPersistent>.Instance.getMedia();
		bool paused = replayMedia.isPause();
		// The forward speed is truncated to an int: 2.0 gives two battle updates per frame with
		// the same `dt`, while 0.5 gives none.
		int forwardSpeed = (int)(replayMedia.getForwardSpeed());
		float dt = Time.deltaTime;
		
		// Post-decrement makes the loop run exactly `forwardSpeed` times; zero or a negative value
		// runs none.
		while(forwardSpeed-- > 0) {
			attackManager.update(dt , paused);	
		}

		// While paused, path searches still advance here with the same 250 budget that
		// `updateGeneral` uses.
		if(paused) {
			pathManager.updateSearches(250);
		}
	}
	

	void updateAttackAndReplay( float dt ) {
		attackOrReplay( dt );
		updateGeneral( dt );
	}
	
	void attackOrReplay( float dt ) {
		
		actionMBattle.update( dt );
		
		// Both `players[0]` and `players[1]` must be non-null. If `players[0]` is the attacker and
		// `players[1]` is not, units come from `players[0]` and buildings from `players[1]`; the
		// reverse case swaps them.
		PlayerEntities teamUnits = (players[0].isAttacker()? players[0]:players[1]).getEntitties();
		PlayerEntities teamBuildings = (players[1].isAttacker()? players[0]:players[1]).getEntitties();
		
		map.updateGameTriggerSystem(
			teamBuildings.getUnits( ) ,
			teamBuildings.getBuildings( ) ,
			teamBuildings.getDeadCharacters( ) ,
			teamBuildings.getTraps() ,
			teamUnits.getUnits( ),
			teamUnits.getDeadCharacters( ) ,
			dt
			);
	}

	void updateGeneral( float dt ) {
		battleBatchUpdate.update(dt);
		
		updatePlayers( dt );
		
		updateDamageFloatingNumbers( dt );
		
		pathManager.updateSearches(250);
	}

	void updatePlayers( float dt ) {

		for(int i=0; i < players.Length; i++) {
			if(players[i] != null) {
				players[i].getEntitties().update( dt );
			}
		}

	}
	
	/// <summary>
	/// Iterates backwards so that `RemoveAt` does not shift elements that have not been visited
	/// yet. Finished elements go back to the pool that matches their type; the rest are advanced by
	/// `dt`.
	/// </summary>
	void updateDamageFloatingNumbers( float dt ) {

		var i = bmEntities.damageFloatNumbers.Count;

		while(i-- > 0) {

			if(bmEntities.damageFloatNumbers[i].done) {

				FloatingElement fe = bmEntities.damageFloatNumbers[i];
				switch(fe.type) {
				case FloatingElementType.TEXT:
					PoolSystem.floatingElementPrefabPool.free( fe.gameObject );
					break;
				case FloatingElementType.CRITICAL_TEXT:
					PoolSystem.criticalDamageFloatingNumberPrefabPool.free( fe.gameObject );
					break;
				case FloatingElementType.IMAGE:
					PoolSystem.imageFloatingElementPrefabPool.free( fe.gameObject );
					break;
				}

				bmEntities.damageFloatNumbers.RemoveAt( i );
			}
			else {
				bmEntities.damageFloatNumbers[i].update( dt );
			}
		
		}

	}
	

	public bool tryToSpawnUnit(Point cell) {
		return true;
	}


	/// <summary>
	/// The first deployment starts the battle if the static flag is not yet set. The unit is
	/// spawned through the attacker's entities, its deploy effect is played, and then the
	/// protection area is painted transparent.
	/// </summary>
	public Unit spawnUnitInBattle(int ID ,Point cell ) {
		if( !BattleController.BATTLE_STARTED ) {
			attackManager.getBattleController().startTheBattle();
		}
		var spawnedUnit = Singleton<DataPersistent>.Instance.getAttacker().getEntitties().spawnUnitInBattle( ID , cell);
		Locator.getEffectSys().playEffect(spawnedUnit.unitModel.DeployEffect, null, false);
		spawnProtectionArea.paintTransparentAfterFirstSpawn();
		return spawnedUnit;
	}

	/// <summary>
	/// Returns false if the battle has ended, if the cell lies outside the battle grid, or if the
	/// selected attack item fails its spell constraints.
	/// </summary>
	public bool tryToSpawnSpell ( Point cell) {
		if(attackManager.getBattleController().isBattleEnded()) {
			return false;	
		}
		AttackItems ai = attackManager.getAttackItems();
		if ( !GridExtensions.validCell(cell.x,cell.y,Constants.BATTLE_MAP_GRID_SPACE.numCols,Constants.BATTLE_MAP_GRID_SPACE.numRows) ) {
			return false;
		}else {
			AttackItem selectedItem = ai.getItemSelected();
			bool canSpawnSpell = ActionConstraints.checkCanSpawnSpellConstraints(this,selectedItem, cell);
			if(!canSpawnSpell) {
				return false;
			}
		}  
		return true;
	}

	//-----------------------------------------------------------------------------------
	public Unit create(UnitModel unitModel, Player p, int unitID, bool atkRole, bool readyForBattle, bool addToTeam = true) {

		// Tactical position states are generated only in attack or replay, and `getTPS` creates
		// the system on first use. Passing `addToTeam` false leaves registration with the player
		// to the caller.
		Unit u = factories.createUnit(unitModel, unitID, p, atkRole , readyForBattle);

		if( sceneMode == EScene.Attack || sceneMode == EScene.Replay ) {
			getTPS().generateUnitPointStates(u);
		}
		
		if( addToTeam ) {
			p.getEntitties().add( u );
		}

		return u;

	}

	public Building create(BuildingModel model, Player p , int id , Point cell, bool readyForBattle ) {

		// Only builds the building; it is neither added to the player nor blocked on the map until
		// `add` is called.
		return factories.buildingFactory.createBuilding( this , model , p , cell , id , readyForBattle);
	}

	public Trap create(TrapModel model , Player p , int id , Point cell, bool triggered = false) {

		return factories.trapFactory.createTrap( model , p , cell ,   id , triggered);
	}
	public Projectile create(ProjectileModel projModel, Unit shooter, int damage, int damageRadius , Vector2 target , AbilityModel abModel = null) {
		// Unit shooters carry a single damage and radius, so the second and third damage slots are
		// passed as zero.
		return factories.projectileFactory.createProjectile( projModel , shooter , damage , damageRadius , 0 , 0 , 0 , 0 , target , abModel);
	}

	public Projectile create( ProjectileModel projModel , Building shooter , int damage , int damageRadius , int damage2 , int damageRadius2 , int damage3 , int damageRadius3 , Vector2 target ) {
		return factories.projectileFactory.createProjectile( projModel , shooter , damage , damageRadius , damage2 , damageRadius2 , damage3 , damageRadius3, target);
	}

	public DeadCharacter create(UnitModel unitModel, Player p , Vector2 pos , Utils.Orientation or, int formationId , bool captain) {
		return factories.deadCharFactory.create( unitModel , p , pos , or , formationId , captain );
	}

	public Spell create( SpellModel spellModel , Player p ,  Point cell , Building target ) {
		return factories.spellFactory.createSpell( spellModel , cell , p , target , false );
	}

	//-----------------------------------------------------------------------------------
	public void add(BattleMapGameEntity e) {
		// Only building or trap TIDs are added to the player's lists, but `place` runs for every
		// entity.
		if(e.getCommonModel().getTID().isBuilding()) {
			e.getPlayer().getEntitties().add((Building) e);
		}else if(e.getCommonModel().getTID().isTrap()) {
			  e.getPlayer().getEntitties().add((Trap) e);
		}
		place( e );
	}
	public void add(Building b) {
		b.player.getEntitties().add(b);
		place(b);
	}

	public void add(Trap t) {
		t.player.getEntitties().add(t);
		place(t);
	}

	/// <summary>
	/// Projectiles, dead characters and spells are only registered with their player and never
	/// block map cells.
	/// </summary>
	public void add(Projectile p) {
		p.player.getEntitties().add(p);
	}

	public void add(DeadCharacter dc) {
		dc.player.getEntitties().add(dc);
	}

	public void add(Spell s) {
		// Disabled spells are dropped without being registered.
		if(s.isDisabled()) { return; }
		s.player.getEntitties().add(s);
	}

	public void remove(DeadCharacter dc) {
		// The dead character is recycled before it is removed from its owner's list.
		dc.recycle();
		dc.getPlayer().getEntitties().remove(dc);
	}

	/// <summary>
	/// The building class count is reduced by one whatever the remove call returns, and `unplace`
	/// runs only when removal succeeded. Entities whose TID is not building, trap or environment
	/// keep `removed` true and are unplaced without leaving any list.
	/// </summary>
	public void remove(BattleMapGameEntity entity) {
		bool removed = true;
		if(entity.getCommonModel().getTID().isBuilding()) {
			Building b = (Building) entity;
			removed = entity.getPlayer().getEntitties().remove(b);	
			buildingClassesCounter.Add(b , -1); 
		}else if (entity.getCommonModel().getTID().isTrap()) {
			removed = entity.getPlayer().getEntitties().remove((Trap)entity);
		}else if(entity.getCommonModel().getTID().isEnvirorment()) {
			removed = entity.getPlayer().getEntitties().remove((EnvironmentEntity) entity);
		}
		if(removed) {
			unplace( entity );
		}
	}

	public void place(BattleMapGameEntity entity) {
		// Passes true here, whereas `addEnvEntity` blocks environment entities with false.
		map.blockFromCenter(entity , true);
	}

	public void unplace(BattleMapGameEntity entity) {
		map.unblockFromCenter(entity , true);
	}

	//-----------------------------------------------------------------------------------


	public void addFloatingElement(FloatingElementInfo DFNI) {
		// The element stays in `damageFloatNumbers` until it reports done;
		// `updateDamageFloatingNumbers` then returns it to its pool.
		FloatingElement DFN = factories.floatingElementFactory.createDamFloatNumber(DFNI);
		bmEntities.damageFloatNumbers.Add(DFN);
	}

	//-------------------------------------------------------------
	public bool isBuildingAtCell(Point cell) {
		return getBuildingAtCell(cell) != null;
	}

	public Building getBuildingAtCell(Point cell) {
		// Returns the first match in player array order.
		for(int i=0; i < players.Length; i++) {
			if(players[i] != null) {
				Building b = players[i].getEntitties().getBuildingAtCell(cell);
				if(b != null) {
					return b;	
				}
			}
		}
		
		return null;
	}

	//-------------------------------------------------------------

	
	//-------------------------------------------------------------
	public bool isUnitAtPos(Vector2 worldPos) {
		return getUnitAtPos(worldPos) != null;
	}

	public Unit getUnitAtPos(Vector2 worldPos) {
		for(int i=0; i < players.Length; i++) {
			if(players[i] != null) {
				Unit u = players[i].getEntitties().getUnitAtPos( worldPos );
				if(u != null) {
					return u;	
				}
			}
		}
		
		return null;
	}

	//-------------------------------------------------------------
	public bool isUnitAtCell(Point cell) {
		for(int i=0; i < players.Length; i++) {
			if(players[i] != null) {
				bool thereIsUnit = players[i].getEntitties().isUnitAtCell( cell );
				if(thereIsUnit) {
					return true;	
				}
			}
		}
		
		return false;
	}

	//-------------------------------------------------------------
	public EnvironmentEntity addEnvEntity(EntityProcessor.EntityState entityState , EnvironmentModel envModel, Player p, Point cell, int intID) {

		TID id = envModel.TID;
		EnvironmentEntity envEntity = factories.envFactory.createEnvEntity(envModel, p, cell, this,intID , entityState);
		// The extra spawn protection entity is converted to the hierarchical grid cell, registered
		// as permanent protection on both the protection area and the map, and its game object is
		// hidden.
		if(id == TID.TID_ENV_EXTRA_PROTECTION_SPAWN_AREA) {	
			
			//SPA
			
			Point cell1 = GridExtensions.gridSpaceToGridSpace(cell ,Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			
			spawnProtectionArea.addPermanentProtection(cell1);
			map.addExtraProtectionSpawnArea(cell1);
			envEntity.gameObject.SetActive(false);
		}else {
			// Impassable entities with dynamic blocking are not blocked here; `changeEntityState`
			// blocks them through `blockForestEnvEntity`.
			if(!envModel.Passable) {
				if(!envModel.DynamicBlocking) {
					map.blockFromCenter(envEntity,false);
				}
			}
		}
		// Every created environment entity is registered with its player, including the hidden
		// spawn protection one.
		p.getEntitties().add(envEntity);
		
		return envEntity;
	}

	public void changeEntityState(EntityProcessor.EntityState newState , EnvironmentEntity envEntity) {
		factories.envFactory.changeEntityState(envEntity , newState);
		// Only dynamically blocking entities get their blocking recomputed after the state change.
		if(envEntity.envModel.DynamicBlocking) {
			blockForestEnvEntity(envEntity);
		}	
	}
	//-------------------------------------------------------------
	public void blockForestEnvEntity(EnvironmentEntity envEntity) {

		Point areaCell = new Point();
		Point areaSize = new Point();
		int numAreas = 4;

		map.blockOrUnblockEnvEntity(envEntity.cell , envEntity.cellsCollW , envEntity.cellsCollH ,
		                             TID.TID_NONE , TID.TID_NONE,true );

		map.blockOrUnblockEnvEntity(envEntity.cell , envEntity.cellsCollW , envEntity.cellsCollH ,
		                             envEntity.envModel.TID , envEntity.envModel.TID,false);

		for ( int i = 0; i < numAreas; i++ ) {
			
			// The loop casts 0 to 3, so it covers the first four values of `EnvEntityArea`.
			EnvironmentEntity.EnvEntityArea curArea = (EnvironmentEntity.EnvEntityArea)i;
			
			bool block = envEntity.needToBlockArea (curArea);			
			
			if ( block ) {

				envEntity.getBlockArea (curArea,ref areaCell,ref areaSize);
				map.blockOrUnblockEnvEntity( areaCell , areaSize.x , areaSize.y , envEntity.envModel.TID, TID.TID_BLOCKED,true);
				
			}
		
		}
	}

	//----------------------------------------
	public bool tryToDeleteBuilding(Point cell) {
		// Deletion queries act only on the defender's entities.
		return Singleton<DataPersistent>.Instance.getDefender().getEntitties().tryToDeleteBuilding(cell);
	}

	public bool tryToDeleteUnit(Point cell) {
		return Singleton<DataPersistent>.Instance.getDefender().getEntitties().tryToDeleteUnit(cell);
	}


	public bool tryToDeleteEnvEntity(EnvironmentEntity entity) {

		// The footprint is cleared and the entity destroyed before removal, so both happen even if
		// `remove` returns false.
		map.blockOrUnblockEnvEntity(entity.cell , entity.cellsCollW , entity.cellsCollH ,
		                            TID.TID_NONE , TID.TID_NONE,true );
		entity.destroy();

		return entity.getPlayer().getEntitties().remove(entity);

	}

	/// <summary>
	/// Unlike `tryToDeleteEnvEntity`, this destroys only after a successful removal and leaves map
	/// cells untouched.
	/// </summary>
	bool removeEnvEntityAndDestroy(EnvironmentEntity entity) {
		bool removed = entity.getPlayer().getEntitties().remove( entity );
		if(removed) {
			entity.destroy();
		}

		return removed;
	}

	//------------

	public EnvironmentEntity createEnvEntity(EnvironmentModel envModel, Player p, Point cell, int ID) {
		// Creates the entity in the Middle state without registering it with the player or
		// blocking map cells.
		return factories.envFactory.createEnvEntity(envModel, p, cell, this , ID , EntityProcessor.EntityState.Middle);
	}

	

	public PathManager getPathManager() {
		return pathManager;
	}

	public List<Building> getAllBuildingsByType(TID tid) {
		return Singleton<DataPersistent>.Instance.getDefender().getEntitties().getAllBuildingsByType(tid);
		
	}

	public List<T> getAllBuildingsByType<T>(TID tid) where T : Building {
		return Singleton<DataPersistent>.Instance.getDefender().getEntitties().getAllBuildingsByType<T>(tid);
	}

	public LinkedList<T> getAllBuildingsByTypeLink<T>(TID tid) where T : Building {
		return Singleton<DataPersistent>.Instance.getDefender().getEntitties().getAllBuildingsByTypeLink<T>(tid);
	}
	public T getBuildingByType<T>(TID tid) where T : Building {

		// Each step of the chain is null-checked so the lookup returns null instead of throwing
		// when no defender or entities exist.
		if(Singleton<DataPersistent>.Instance != null && Singleton<DataPersistent>.Instance.getDefender() != null && Singleton<DataPersistent>.Instance.getDefender().getEntitties() != null) {
			return Singleton<DataPersistent>.Instance.getDefender().getEntitties().getBuildingByType<T>(tid);
		}
		return null;
	}
	
	public Building getBuildingByTID(TID tid) {	
		return Singleton<DataPersistent>.Instance.getDefender().getEntitties().getBuildingByTID(tid);
	}

	public UnitFactory getUnitFactory() {
		return factories.unitFactory;
	}

	public ComplementFactory getComplementFactory() {	
		return factories.complementFactory;
	}

	public SpatialHashGrid getSpatialHashGrid() {
		return spatialGrid;
	}

	public int getNumBuildingsDefenders() {
		return Singleton<DataPersistent>.Instance.getDefender().getEntitties().getNumBuildings();
	}

	public bool isOnlyOneBuildingRemaining() {
		// True only for exactly one remaining defender building; zero returns false.
		return getNumBuildingsDefenders() == 1;
	}

	public BuildingGroup getBuildingGroup(TID TID) {
		return buildingGroups[TID];
	}

	public Building getBuildingCanHoldUnit(TID buildingGroupTID, int hs) {
		return buildingGroups[buildingGroupTID].getBuildingCanHoldHS(hs);
	}

	public TacticalPositionSystem getTPS() {
		if(TPSystem == null) {
			initTPS();
		}
		return TPSystem;
	}

	public void onGameOpen() {
		// Must run before `fixedUpdate` and `Update`, since it sets `sceneMode` and creates
		// `attackManager`. Battle map limits for path finding are enabled only in attack or
		// replay.
		sceneMode = SingletonMono<SceneManager>.Instance.getCurScene().sceneType;
		pathManager.setUseBattleMapLimits(SingletonMono<SceneManager>.Instance.isAttackOrReplay());

		if(SingletonMono<SceneManager>.Instance.isAttackOrReplay() || SingletonMono<SceneManager>.Instance.isScout()) {
			attackManager = new BattleManager(this);
			this.enabled = true;	
		}else {	
			this.enabled = false;
		}
		
	}

	public void onGameClose() {
		
		// Player entities are cleared first, then each subsystem. `attackManager` is closed and
		// set to null, and the unit ID counter is reset so the next game starts numbering again.
		for(int i=0; i < players.Length; i++) {
			if(players[i] != null) {
				players[i].getEntitties().clear();
			}
		}
		wallDestroyedSys.clear();
		clearFloatingElements();
		buildingClassesCounter.clear();
		spawnProtectionArea.clear();
		factories.buildingFactory.clear();
		if(attackManager != null) {
			attackManager.onGameClose();
			attackManager = null;
		}
		map.onGameClose();
		foreach(var bg in buildingGroups.Values) {		
			bg.clear();
		}
		
		pathManager.clear();
		spatialGrid.clear();
		AdminID.resetNextUnitValidID();
		battleBatchUpdate.clear();

	}

	/// <summary>
	/// Every element is released to its pool whether or not it is done, unlike the update loop, and
	/// the list ends empty.
	/// </summary>
	void clearFloatingElements() {
		var i = bmEntities.damageFloatNumbers.Count;
		
		while(i-- > 0) {
			FloatingElement fe = bmEntities.damageFloatNumbers[i];
			switch(fe.type) {
			case FloatingElementType.TEXT:
				PoolSystem.floatingElementPrefabPool.free( fe.gameObject );
				break;
			case FloatingElementType.CRITICAL_TEXT:
				PoolSystem.criticalDamageFloatingNumberPrefabPool.free( fe.gameObject );
				break;
			case FloatingElementType.IMAGE:
				PoolSystem.imageFloatingElementPrefabPool.free( fe.gameObject );
				break;
			}						
			bmEntities.damageFloatNumbers.RemoveAt( i );
		}
		
		bmEntities.damageFloatNumbers.Clear();
	}

	public WallDestroyedSystem getWallDestroyedSys() {
		return wallDestroyedSys;
	}


	public void recreateSpawnProtectionArea() {
		spawnProtectionArea.recreateGrid( this );
		spawnProtectionArea.recreateSpriteRenderers();
		if(SingletonMono<SceneManager>.Instance.isVillage()) {
			Color white = SpawnProtectionArea.white;
			// `Color` is a struct, so this changes only the local copy and leaves
			// `SpawnProtectionArea.white` intact.
			white.a = 0.0f;
			// In the village the area is lerped to white and then to that transparent copy; in
			// every other scene it is lerped to red.
			spawnProtectionArea.colorLerp( 0.0f , 1.0f , SpawnProtectionArea.white , false );
			spawnProtectionArea.colorLerp( 3.0f , 1.0f , white , true );
		}else {
			spawnProtectionArea.colorLerp( 0.0f , 0.0f , SpawnProtectionArea.red , false );
		}
	}

	public BattleManager getAttackManager() {
		return attackManager;
	}

	public SpawnProtectionArea getSpawnProcArea() {
		return spawnProtectionArea;
	}

	public void SaveState (TMemoryStream memStream) {
		
		
	}
	
	public void RestoreState (TMemoryStream memStream) {
	}
	
	public void AssertState (TMemoryStream memStream) {
	}

	public BattleMapRefresh getBattleMapRefresh() {
		return battleMapRefresh;
	}

	public SquareSpawnProtectionAreaFactory getSPAFactory() {
		return factories.SPAfactory;
	}

	void OnDestroy() {
		// Null checks cover the case where `Awake` did not finish assigning these fields.
		if(battleMapRefresh != null) {
			battleMapRefresh.dispose();
		}
		if(players != null) {
			for(int i=0; i < players.Length; i++) {
				if(players[i] != null && players[i].getEntitties() != null) {
					players[i].getEntitties().dispose();
				}
			}
		}
	}

	public SpellBlackBoard getSpellBlackBoard() {
		return spellBlackBoard;
	}


	public void setBattleManager(BattleManager bm) {
		attackManager = bm;
	}

	public void setSceneMode(EScene scene) {
		sceneMode = scene;
	}


	/******************************************************/
	public bool isPointObstructed( Vector2 A , bool predictingPath , bool isFlying , bool canJumpWalls ) {
		// Flying movers are never obstructed.
		if(isFlying) {return false;}
		Point Acell = GridExtensions.worldSpaceToGridSpace(A , Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		
		// A hierarchical cell with value 1 is blocked outright.
		if( map.hrchyNavGrid.getValue(Acell.x , Acell.y) == 1) {//or if blocked
			return true;
		}
		Building building = null;
		// When a building owns the hierarchical cell, walls are ignored for wall jumpers, and
		// buildings tagged destroyed in the current path prediction are ignored while predicting.
		// Otherwise the point is obstructed only if its fine grid cell touches the building's
		// bounding rectangle with zero margin.
		if( map.hrchCellToBuilding.TryGetValue(Acell , out building)) {

			if(canJumpWalls && building.isWall) {
				return false;
			}
			if(predictingPath && building.predictDestroyedTag == DijkstraPath.CurrentTag) {
				return false;
			}
			GameTriggerRegionTileRectangle br = building.boundingCellRect();
			Point Acell2 = GridExtensions.worldSpaceToGridSpace(A , Constants.BATTLE_MAP_GRID_SPACE);
			if(br.isTouching(Acell2,0,0)) {
				return true;
			}

		}
		return false;
	}

	/// <summary>
	/// Samples points every 0.16003 (half of 0.32006) along the line from A and stops once within
	/// 0.32006 of B, since 0.32006 squared is about 0.10243841. A itself is not tested. For A to B
	/// of length 1.0, samples fall at 0.16003, 0.32006, 0.48009, 0.64012 and 0.80015, after which
	/// the remaining 0.19985 ends the loop. When A equals B the loop never runs and the result is
	/// false.
	/// </summary>
	public bool isPathObstructed( Vector2 A, Vector2 B , float boundingRadius , bool predictingPath , bool flyIng, bool canJumpWalls ) {
		Vector2 dir = (B - A).normalized;
		Vector2 pos = A;
		float rSqr = 0.10243841f;								
		while(Vector2Utils.distanceSq(pos , B) > rSqr) {									
			pos += dir * 0.5f * 0.32006f;
			if(isPointObstructed(pos , predictingPath, flyIng,canJumpWalls)) {
				return true;					
			}									
		}
		return false;
	}

	/// <summary>
	/// Uses the same hierarchical cell lookup as `isPointObstructed`, but widens the touch test by
	/// `rad` cells on both axes and returns the building instead of a flag.
	/// </summary>
	public Building getBuildingAt(Vector2 A , int rad ) {

		Point Acell = GridExtensions.worldSpaceToGridSpace(A , Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		Building building = null;
		
		if( map.hrchCellToBuilding.TryGetValue(Acell , out building)) {
			
			GameTriggerRegionTileRectangle br = building.boundingCellRect();
			Point Acell2 = GridExtensions.worldSpaceToGridSpace(A , Constants.BATTLE_MAP_GRID_SPACE);
			if(br.isTouching(Acell2,rad,rad)) {
				return building;
			}
			
		}
		return null;
	}
}
