/*
 * Coordinates tactical-point generation and querying on the battle grid, and draws debug views of
 * the results. generateTacPoints builds the combat combinations. It has the Generator produce a
 * normalized point list for each unit-vs-building and unit-vs-unit combination and stores each
 * list in PointDb under its owner size, owner range and target size. It then creates per-building
 * point states from those lists and precomputes projectile Bezier curves into BezierCurveDb.
 * Points are kept as index offsets from an anchor cell index, so a map cell is recovered by adding
 * the entity's cell index and converting back. Queries are registered through the QueryLibrary,
 * and query() generates candidate points and lets the Evaluator pick one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cocos2D;

namespace Prot2D.Ai.TPS
{
    /// <summary>TPS coordinator</summary>
    public class TacticalPositionSystem
    {
        /// <summary>
        /// Holds the normalized point lists, looked up by owner size, owner range and target size,
        /// and the per-entity point states built from them; the same instance is handed to the
        /// Generator and the Evaluator in init.
        /// </summary>
        private PointDb pointDb;

        /// <summary>
        /// Produces normalized point lists and Bezier curve configs; it is built with the shared
        /// point database and query library.
        /// </summary>
        private Generator generator;

        /// <summary>
        /// Picks the best point from generated candidates in query(); it receives this coordinator
        /// as well as the shared point database.
        /// </summary>
        private Evaluator evaluator;

        /// <summary>
        /// Stores queries in two dictionaries, queriesByName and queriesById, which the query
        /// accessors below read directly.
        /// </summary>
        private QueryLibrary queryLibrary;

        /// <summary>
        /// Stays null until generateTacPoints runs; generateUnitPointStates, onGUI and render check
        /// for null and do nothing before that.
        /// </summary>
        private CombatCombination combatCombination;

        /// <summary>
        /// Cleared in clear(), drawn at the end of onGUI() and handed out by
        /// getHrchAttackRangeHelper().
        /// </summary>
        private HrchyAttackRangeHelper hrchAttackRangeHelper;

        /// <summary>
        /// Curve configs looked up by projectile name and by the grid offset (center minus point)
        /// recorded when the curves were generated.
        /// </summary>
        private BezierCurveDb bezierCurveDb;

        public TacticalPositionSystem(BattleMap world)
        {
            // init does all construction, so calling init again later swaps in new, empty stores,
            // generator and evaluator but leaves combatCombination untouched.
            this.init(world);
        }

        /// <summary>
        /// The order of steps matters. The combinations must exist before the generate methods read
        /// them. The unit-vs-building lists must be saved before generateBuildingPointStates, which
        /// throws when a list is missing. Unit point states are not made here;
        /// generateUnitPointStates does that per unit and needs the unit-vs-unit lists saved by
        /// this call.
        /// </summary>
        public void generateTacPoints(IList<UnitModel> unitModels, IList<BuildingModel> buildingModels)
        {
            this.combatCombination = new CombatCombination();
            this.combatCombination.createUnitsVsUnitsCombinationsCombatData(unitModels);
            this.combatCombination.createUnitsVsBuildingCombinationsCombatData(unitModels, buildingModels);

            this.generateAndSaveUnitVsBuildingNormPoints();
            this.generateAndSaveUnitVsUnitNormPoints();

            this.generateBuildingPointStates();

            this.generateAndSaveBezierCurvesForRangeEntities(unitModels, buildingModels);
        }

        public bool init(BattleMap world)
        {
            this.pointDb = new PointDb();
            this.bezierCurveDb = new BezierCurveDb();
            this.queryLibrary = new QueryLibrary();
            // The generator and evaluator share the same pointDb, so lists saved by one are
            // visible to the other; init always returns true.
            this.generator = new Generator(this.pointDb, this.queryLibrary);
            this.evaluator = new Evaluator(this, this.pointDb);
            this.hrchAttackRangeHelper = new HrchyAttackRangeHelper();
            return true;
        }

        public void initQueryLibrary()
        {
            // init only constructs the query library; its own init runs only through this call.
            this.queryLibrary.init();
        }


        /// <summary>
        /// For each unit-vs-building combination, generates points for an owner of ownerSize at
        /// ownerRange around a target of targetSize, then saves them under those three values.
        /// </summary>
        private void generateAndSaveUnitVsBuildingNormPoints()
        {
            List<PointMetadata> normalizedPointsMTDs = null;
            // Points are generated around the grid middle so they can be stored as offsets and
            // reused for an entity at any position. Integer division rounds down, so a 41-column
            // grid gives a center column of 20.
            Point center = new Point(Constants.BATTLE_MAP_GRID_SPACE.numCols / 2, Constants.BATTLE_MAP_GRID_SPACE.numRows / 2);

            IList<CombatCombination.CombatData> combatData = this.combatCombination.getUnitVsBuildingCombatData();
            for (int i = 0; i < combatData.Count; i++)
            {
                // targetSize is passed for both width and height and ownerSize likewise, so every
                // footprint is treated as square.
                normalizedPointsMTDs = this.generator.generateNormalizedPointMTDs(Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows, center, combatData[i].targetSize, combatData[i].targetSize, combatData[i].ownerRange, combatData[i].ownerSize, combatData[i].ownerSize);

                // The save call takes only the three sizes and not the kind of combination, so
                // unit-vs-unit lists are stored through the same call.
                this.pointDb.saveNormalizedPointMTDs(combatData[i].ownerSize, combatData[i].ownerRange, combatData[i].targetSize, normalizedPointsMTDs);
            }            
        }

        /// <summary>
        /// Same steps as the unit-vs-building version but over the unit-vs-unit combinations, which
        /// are later used by generateUnitPointStates and the unit debug views.
        /// </summary>
        private void generateAndSaveUnitVsUnitNormPoints()
        {
            List<PointMetadata> normalizedPointsMTDs = null;
            Point center = new Point(Constants.BATTLE_MAP_GRID_SPACE.numCols / 2, Constants.BATTLE_MAP_GRID_SPACE.numRows / 2);

            IList<CombatCombination.CombatData> combatData = this.combatCombination.getUnitVsUnitCombatData();
            for (int i = 0; i < combatData.Count; i++)
            {
                normalizedPointsMTDs = this.generator.generateNormalizedPointMTDs(Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows, center, combatData[i].targetSize, combatData[i].targetSize, combatData[i].ownerRange, combatData[i].ownerSize, combatData[i].ownerSize);
                this.pointDb.saveNormalizedPointMTDs(combatData[i].ownerSize, combatData[i].ownerRange, combatData[i].targetSize, normalizedPointsMTDs);
            }
        }

        /// <summary>
        /// For every building of every player, and for every unit-vs-building combination, creates
        /// that building's point states from the matching stored list. It throws UnityException if
        /// any list is missing. The flags passed (true first, false last) are the reverse of the
        /// unit call's.
        /// </summary>
        private void generateBuildingPointStates()
        {
            List<PointMetadata> normalizedPointsMTDs = null;
            // Buildings are read from the persistent data singleton, so they must already be there
            // when generateTacPoints runs; buildings added later get no states from this call.
            Player[] players = Singleton<DataPersistent>.Instance.getPlayers();

            /// For every player...
            for (int i = 0; i < players.Length; i++)
            {
                IList<Building> buildings = players[i].getEntitties().getBuildings();

                /// for every building...
                IList<CombatCombination.CombatData> combatData = this.combatCombination.getUnitVsBuildingCombatData();
                for (int j = 0; j < buildings.Count; j++)
                {
                    /// for every combatData...
                    for (int k = 0; k < combatData.Count; k++)
                    {
                        /// Load normalized points and create states for entity
                        if (this.pointDb.areNormalizedPointMTDsLoaded(combatData[k].ownerSize, combatData[k].ownerRange, combatData[k].targetSize))
                        {
                            normalizedPointsMTDs = this.pointDb.retrieveNormalizedPointMTDs(combatData[k].ownerSize, combatData[k].ownerRange, combatData[k].targetSize);
                        } else {
                            throw new UnityException("generateDefBuildingPointStates:: No NormalizedPointMTDsLoaded");
                        }
                        this.pointDb.createStatesForEntity(true, buildings[j].getID(), normalizedPointsMTDs,false);
                    }
                }
            }
        }

        /// <summary>
        /// Called per unit after generateTacPoints. Returns without doing anything while
        /// combatCombination is null, and throws when a unit-vs-unit list is missing.
        /// </summary>
        public void generateUnitPointStates(BattleMapGameEntity unit)
        {
            List<PointMetadata> normalizedPointsMTDs = null;

            if (this.combatCombination != null)
            {
                IList<CombatCombination.CombatData> combatData = this.combatCombination.getUnitVsUnitCombatData();
                for (int i = 0; i < combatData.Count; i++)
                {
                    /// Load normalized points and create states for entity
                    normalizedPointsMTDs = this.pointDb.tryToRetreiveNormalizedPointMTDsLoaded(combatData[i].ownerSize, combatData[i].ownerRange, combatData[i].targetSize);
                    // The try-retrieve call returns null when nothing is loaded for the key; that
                    // null takes the place of the separate loaded check used for buildings.
                    if (normalizedPointsMTDs == null)
                    {
                        throw new UnityException("generateUnitPointStates:: No NormalizedPointMTDsLoaded");
                    }
                    this.pointDb.createStatesForEntity(false, unit.getID(), normalizedPointsMTDs, true);
                }
            }
        }

        /// <summary>
        /// Buildings are processed first because the unit loop needs maxBuildingSize, the widest
        /// BuildingW found. Both lists are walked from last to first. A building whose projectile
        /// name has no match is logged and skipped by continue, which also skips its width in
        /// maxBuildingSize.
        /// </summary>
        private void generateAndSaveBezierCurvesForRangeEntities(IList<UnitModel> unitModels, IList<BuildingModel> buildingModels)
        {
            Int32 indx = buildingModels.Count;
            Int32 maxBuildingSize = 0;

            /// Generate ballistic curves for all towers projectiles
            while (indx-- > 0)
            {
                BuildingModel buildingModel = buildingModels[indx];
                if (!string.IsNullOrEmpty(buildingModel.Projectile))
                {
                    ProjectileModel projModel = BaseModel<ProjectileModel>.FindByName(buildingModel.Projectile);
                    if (projModel == null)
                    {
                        Debug.LogError("projectile name: "+ buildingModel.Projectile+" of building: "+ buildingModel.Name+" level: "+ buildingModel.Level + " in entities excel doesn't match any in Projectiles names excel!");
                        continue;
                    }
                    // Building curves span MinAttackRange up to AttackRange + BuildingW + 5 and
                    // are made whether or not the projectile is ballistic. Example: AttackRange 10
                    // and BuildingW 3 give an upper distance of 18.
                    generateAndSaveBezierCurvesForProjectile(projModel, buildingModel.MinAttackRange, buildingModel.AttackRange + buildingModel.BuildingW + 5);
                }

                if (buildingModel.BuildingW > maxBuildingSize) {
                    maxBuildingSize = buildingModel.BuildingW;
                }
            }

            /// Generate ballistic curves for all unit projectiles
            indx = unitModels.Count;
            while (indx-- > 0)
            {
                var model = unitModels[indx];
                int offset = 0;

                /// If unit's flying then need to take fixed offset to consider it's height
                if (model.IsFlying) { 
                    // Flying units add the cell length of half a world unit along x; only the
                    // primary projectile uses this offset.
                    offset = TileUtils.convertUnitsDistInCell(new Vector2(0.5f, 0f)).x;
                }

                /// if need ballistic curve
                if (!string.IsNullOrEmpty(model.Projectile)){
                    ProjectileModel projModel = BaseModel<ProjectileModel>.FindByName(model.Projectile);
                    // Unit projectiles get curves only when they resolve to a model marked
                    // ballistic; unknown names are skipped without logging.
                    if (projModel != null && projModel.IsBallistic)
                    {
                        // Example: AttackRange 5, maxBuildingSize 5 and offset 1 give 5 + 2 + 6 +
                        // 1 = 14, since 5 / 2 is integer division and gives 2.
                        generateAndSaveBezierCurvesForProjectile(projModel, 1, model.AttackRange + maxBuildingSize / 2 + 6 + offset);
                    }
                }

                if (!string.IsNullOrEmpty(model.Projectile2))
                {
                    ProjectileModel projModel = BaseModel<ProjectileModel>.FindByName(model.Projectile2);
                    if (projModel != null && projModel.IsBallistic)
                    {
                        generateAndSaveBezierCurvesForProjectile(projModel, 1, model.AttackRange + maxBuildingSize / 2 + 6);
                    }
                }

                // Each ability hook that names an ability adds curves for that ability's
                // projectile, using the same upper distance without the flying offset.
                generateBezierBurvesFromAbilities(model, maxBuildingSize, model.OnClick);
                generateBezierBurvesFromAbilities(model, maxBuildingSize, model.OnDeath);
                generateBezierBurvesFromAbilities(model, maxBuildingSize, model.OnTargetDeath);
                generateBezierBurvesFromAbilities(model, maxBuildingSize, model.OnTargetKill);
                generateBezierBurvesFromAbilities(model, maxBuildingSize, model.OnClick);
                generateBezierBurvesFromAbilities(model, maxBuildingSize, model.OnHit);
                generateBezierBurvesFromAbilities(model, maxBuildingSize, model.OnAfterHit);
                generateBezierBurvesFromAbilities(model, maxBuildingSize, model.OnHitFirst);
                generateBezierBurvesFromAbilities(model, maxBuildingSize, model.OnGetHit);
                generateBezierBurvesFromAbilities(model, maxBuildingSize, model.OnHitFirstEver);
            }

        }
        /// <summary>
        /// Skips a null or empty ability name, otherwise looks up the ability and its projectile.
        /// Curves run from 1 to AttackRange + maxBuildingSize / 2 + 6. Unlike the unit projectile
        /// path, there is no ballistic check here.
        /// </summary>
        private void generateBezierBurvesFromAbilities(UnitModel model, int maxBuildingSize, string abilityName) {
            if (!string.IsNullOrEmpty(abilityName))
            {
                AbilityModel abModel = BaseModel<AbilityModel>.FindByName(abilityName);
                if (!string.IsNullOrEmpty(abModel.Projectile))
                {
                    ProjectileModel projModel = BaseModel<ProjectileModel>.FindByName(abModel.Projectile);
                    if (projModel != null)
                        generateAndSaveBezierCurvesForProjectile(projModel, 1, model.AttackRange + maxBuildingSize / 2 + 6);
                }
            }
        }


        /// <summary>
        /// Collects 1x1 ring points for each distance from maxCellsDist - 1 down to minCellsDist.
        /// It builds a curve from the shooter to each point and saves it under the projectile name
        /// and the cell offset center - point.
        /// </summary>
        private void generateAndSaveBezierCurvesForProjectile(ProjectileModel projModel, int minCellsDist, int maxCellsDist)
        {
            Point center = new Point(Constants.BATTLE_MAP_GRID_SPACE.numCols / 2, Constants.BATTLE_MAP_GRID_SPACE.numRows / 2);
            // The loop below counts maxCellsDist down, so the original upper bound is kept here
            // for generateBezierCurve.
            Int32 origMaxCellsDist = maxCellsDist;

            IList<PointMetadata> normalizedPointsMTDs = new List<PointMetadata>(100);

            // A minimum of 0 becomes 1, so distance 0 never gets a ring.
            if (minCellsDist <= 0) {
                minCellsDist += 1;
            }

            Int32 numPoints = 0;
            // The post-decrement makes the upper bound exclusive and the lower one inclusive. With
            // min 1 and max 4 the rings generated are 3, 2 and 1. When min is at least max, no
            // curves are made.
            while (maxCellsDist-- > minCellsDist)
            {
                IList<PointMetadata> points = this.generator.generateNormalizedPointMTDs(Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows, center, 1, 1, maxCellsDist, 1, 1);
                Int32 indx = points.Count;
                if (numPoints == 0) { 
                    numPoints = indx;
                }
                while (indx-- >0) { 
                    // Each ring's points are appended in reverse of the order the generator
                    // returned them.
                    normalizedPointsMTDs.Add(points[indx]);
                }
            }

            /// For all normalized points, since the generator generated points not in real map coordiantes! (mirrored).
            for (int i = 0; i < normalizedPointsMTDs.Count; i++)
            {
                /// Convert normPointIndx into map grid coordiantes and world coordiantes
                int centerIndx = center.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
                // Adding the center's index turns the stored offset back into an absolute grid
                // index, which is then mapped back to a cell.
                int indx = normalizedPointsMTDs[i].normalizedIndx + centerIndx;
                Point point = indx.indxToCell(Constants.BATTLE_MAP_GRID_SPACE);
                Vector2 pointWorldSpace = point.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);
                Vector2 Vcenter = center.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);

                // The curve starts at zero and ends at the vector from the point to the center in
                // world space, so it is relative to the shooter's position.
                CCBezierConfig CCBezierConfig = generator.generateBezierCurve(projModel, Vector2.zero, Vcenter - pointWorldSpace, Constants.BATTLE_MAP_GRID_SPACE, origMaxCellsDist);
                // The key is the cell offset from point to center; getBezierConfig must be called
                // with an offset built the same way.
                this.bezierCurveDb.saveBezierConfig(projModel.Name, center - point, CCBezierConfig);
            }
        }

        /// <summary>
        /// toEnd must match a center - point offset saved during generation for this projectile
        /// name.
        /// </summary>
        public CCBezierConfig getBezierConfig(String projName, Point toEnd)
        {
            return this.bezierCurveDb.getBezierConfig(projName, toEnd);
        }

        /// <summary>
        /// Empties the point, curve, query and helper stores but keeps combatCombination, so onGUI
        /// and render still pass their null checks afterwards.
        /// </summary>
        public void clear()
        {
            this.pointDb.clear();
            this.bezierCurveDb.clear();
            this.queryLibrary.clear();
            this.hrchAttackRangeHelper.clear();            
        }

        public void clearONLYLIRARY_DEBUG()
        {
            // Clears only the query library and leaves point states and curves in place.
            this.queryLibrary.clear();
        }

        public CombatCombination getCombatCombination()
        {
            return this.combatCombination;
        }

        /// <summary>
        /// Returns 0 for an unknown name instead of throwing.
        /// </summary>
        public int getQueryID(string queryName)
        {
            Query query;
            if (!this.queryLibrary.queriesByName.TryGetValue(queryName, out query))
            {
                return 0;
            }
            return query.queryId;
        }

        public Query getQuery(int id)
        {
            Query query;
            // Returns null for an unknown id.
            if (!this.queryLibrary.queriesById.TryGetValue(id, out query))
            {
                return null;
            }
            return query;
        }

        public int createQueryID(string queryName)
        {
            return this.queryLibrary.createQuery(queryName).queryId;
        }

        /// <summary>
        /// The generation, weight and condition adders all store through the same addKeyValuePair
        /// call; the names only tell callers apart. Indexing queriesById throws
        /// KeyNotFoundException for an id that was never created.
        /// </summary>
        public void addToGeneration(int queryId, string generation, float value)
        {
            this.queryLibrary.queriesById[queryId].addKeyValuePair(generation, value);
        }

        public void addToWeights(int queryId, string weight, float value)
        {
            this.queryLibrary.queriesById[queryId].addKeyValuePair(weight, value);
        }

        public void addToConditions(int queryId, string condition, float value)
        {
            this.queryLibrary.queriesById[queryId].addKeyValuePair(condition, value);
        }

        /// <summary>
        /// The short and bool overloads forward the value with its own type to the matching
        /// addKeyValuePair overload.
        /// </summary>
        public void addToConditions(int queryId, string condition, short value)
        {
            this.queryLibrary.queriesById[queryId].addKeyValuePair(condition, value);
        }

        public void addToConditions(int queryId, string condition, bool value)
        {
            this.queryLibrary.queriesById[queryId].addKeyValuePair(condition, value);
        }

        /// <summary>
        /// Writes requester and target onto the Query object stored in the library, so they stay
        /// set after the call and the next call for this id overwrites them. The generator then
        /// builds candidates and the evaluator returns one.
        /// </summary>
        public PointMetadata query(int queryId, BattleMapGameEntity requester, BattleMapGameEntity target)
        {
            var query = this.queryLibrary.queriesById[queryId];
            query.entityRequester =  requester;
            query.entityTarget =  target;

            List<PointMetadata> pointsMTD = this.generator.generatePointMTD(query);

            PointMetadata bestPointID = this.evaluator.evaluatePMTD(pointsMTD, query);

            return bestPointID;
        }

        /// <summary>
        /// Returns unevaluated candidates, using whatever requester and target an earlier query
        /// call left on this query.
        /// </summary>
        public IList<PointMetadata> query(int queryId)
        {
            var query = this.queryLibrary.queriesById[queryId];

            return this.generator.generatePointMTD(query);
        }

        public IList<PointMetadata> retrieveNormalizedPoints(int ownerCollWidth, int range, int targetCollWidth)
        {
            return this.pointDb.retrieveNormalizedPointMTDs(ownerCollWidth, range, targetCollWidth);
        }

        /// <summary>
        /// Writes one state at one normalized index, with no widening for large owners.
        /// </summary>
        public void setPointState(int entityID, int indxPoint, byte state)
        {
            this.pointDb.setPointState(entityID, indxPoint, state);
        }

        public PointProperties getPointProperties(int entityId, int indxPoint)
        {
            return this.pointDb.getPointProperties(entityId, indxPoint);
        }

        public Dictionary<int, PointProperties> getPointStates(int entityId)
        {
            // Returns the entity's whole point-property map as held by pointDb.
            return this.pointDb.getPointProperties(entityId);
        }
        
        /// <summary>
        /// The offset is the owner's cell index minus the target's; for example 105 - 100 gives 5.
        /// Passing the metadata whose normalizedIndx equals that offset lets its pointID be used
        /// directly, skipping the list search.
        /// </summary>
        public void setPointStateOfTarget(Unit entity, BattleMapGameEntity target, byte state, PointMetadata pointMTD = null)
        {
            int ownerCellIndx = entity.cell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
            int targetCellIndx = 0;
            // The owner's target system, not the target's type, decides the building path; that
            // path casts target to Building and anchors it at its blocking pivot cell.
            if (entity.getTargetSys().isTargetingABuilding())
            {
                targetCellIndx = ((Building)target).getBlockingPivotCell().cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
            }
            else {
                targetCellIndx = target.cell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
            }

            int targetDist = ownerCellIndx - targetCellIndx;

            if (pointMTD != null && targetDist == pointMTD.normalizedIndx)
            {
                setPointState(target.getID(), pointMTD, entity.cellsCollW, entity.combatRangeBehavior.attackRange, target.cellsCollW, state);
            }
            else {
                setPointState(target.getID(), targetDist, entity.cellsCollW, entity.combatRangeBehavior.attackRange, target.cellsCollW, state);
            }
        }

        /// <summary>
        /// Same as the overload above, but the target cell is given by the caller. Exceptions from
        /// the search path are logged rather than thrown.
        /// </summary>
        public void setPointStateOfTarget(Unit entity, BattleMapGameEntity target, Point targetCell, byte state, PointMetadata pointMTD = null)
        {
            int ownerCellIndx = entity.cell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
            int targetCellIndx = targetCell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);

            int targetDist = ownerCellIndx - targetCellIndx;

            if (pointMTD != null && targetDist == pointMTD.normalizedIndx)
            {
                setPointState(target.getID(), pointMTD, entity.cellsCollW, entity.combatRangeBehavior.attackRange, target.cellsCollW, state);
            }
            else
            {
                try
                {
                    setPointState(target.getID(), targetDist, entity.cellsCollW, entity.combatRangeBehavior.attackRange, target.cellsCollW, state);
                }
                catch (Exception e)
                {
                    Debug.Log(e.ToString());
                }
            }
        }

        /// <summary>
        /// Owners wider than one cell mark several neighbouring points starting at the metadata's
        /// pointID; single-cell owners mark only its normalized index.
        /// </summary>
        private void setPointState(int targetID, PointMetadata pointMTD, int ownerSize, int range, int targetSize, byte state)
        {
            if (ownerSize > 1)
            {
                IList<PointMetadata> points = this.pointDb.retrieveNormalizedPointMTDs(ownerSize, range, targetSize);
                int pointId = pointMTD.pointID;
                setPointsStates(targetID, points, pointId, ownerSize, state);
            }
            else {
                setPointState(targetID, pointMTD.normalizedIndx, state);
            }
        }

        /// <summary>
        /// Searches the list for the normalized index. If no entry matches, a multi-cell owner sets
        /// nothing; a single-cell owner writes the index without any search.
        /// </summary>
        private void setPointState(int targetID, int normPointIndx, int ownerSize, int range, int targetSize, byte state)
        {
            if (ownerSize > 1)
            {
                IList<PointMetadata> points = this.pointDb.retrieveNormalizedPointMTDs(ownerSize, range, targetSize);
                int pointId = 0;
                for (; pointId < points.Count; pointId++) { 
                    if(points[pointId].normalizedIndx == normPointIndx){
                        break;
                    }
                }
                if (pointId < points.Count)
                {
                    setPointsStates(targetID, points, pointId, ownerSize, state);
                }
            }
            else
            {
                setPointState(targetID, normPointIndx, state);
            }
        }

        private void setPointsStates(int targetID, IList<PointMetadata> points, int pointId, int ownerSize, byte state)
        {
            // Marks ownerSize points. It steps forward on bottom, right and bottom-right sides and
            // backward on top and left sides, wrapping at the list ends. Example: size 2 starting
            // at index 0 on a top side sets 0 and then Count - 1. Any other side leaves the index
            // unchanged, so the same point is set again.
            for (; ownerSize > 0; ownerSize--) {
                setPointState(targetID, points[pointId].normalizedIndx, state);
                if (points[pointId].side == Side.bottom_side ||
                    points[pointId].side == Side.right_side ||
                    points[pointId].side == Side.bottom_right_side) {

                    pointId++;
                    if (pointId >= points.Count)
                    {
                        pointId = 0;
                    }
                }
                else if (points[pointId].side == Side.top_side ||
                        points[pointId].side == Side.left_side)
                {
                    pointId--;
                    if (pointId < 0)
                    {
                        pointId = points.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Draws debug labels at each point around every enabled building and every unit that
        /// matches the DebugConstants filters, showing either pointID or normalizedIndx. One style
        /// object is reused, so a state other than 0, 1 or 2 keeps the previous label's color.
        /// </summary>
        public void onGUI()
        {
            GUIStyle style = new GUIStyle(GUI.skin.label);
            style.normal.textColor = Color.red;

            if (this.combatCombination != null && (SingletonMono<DebugConstants>.Instance.drawBuildingTacticalPointsIDs || SingletonMono<DebugConstants>.Instance.drawBuildingTacticalPointsNormIndexes))
            {
                List<PointMetadata> normalizedPointsMetadata = null;
                Player[] players = Singleton<DataPersistent>.Instance.getPlayers();
                for (int i = 0; i < players.Length; i++)
                {
                    IList<Building> buildings = players[i].getEntitties().getBuildings();
                    IList<CombatCombination.CombatData> combatData = this.combatCombination.getUnitVsBuildingCombatData();
                    for (int j = 0; j < buildings.Count; j++)
                    {
                        if (buildings[j].isDisabled())
                        {
                            continue;
                        }
                        for (int k = 0; k < combatData.Count; k++)
                        {
                            /// Check if its the same settings we are look for, otherwise skip (continue).
                            if (combatData[k].ownerSize != SingletonMono<DebugConstants>.Instance.ownerSize && SingletonMono<DebugConstants>.Instance.ownerSize != 0 ||
                                (combatData[k].ownerRange != SingletonMono<DebugConstants>.Instance.ownerRange && SingletonMono<DebugConstants>.Instance.ownerRange != 0 ||
                                combatData[k].targetSize != SingletonMono<DebugConstants>.Instance.targetSize && SingletonMono<DebugConstants>.Instance.targetSize != 0))
                            {
                                continue;
                            }

                            // The building's own cellsCollW is used as the target size here, not
                            // the combination's targetSize.
                            normalizedPointsMetadata = this.pointDb.retrieveNormalizedPointMTDs(combatData[k].ownerSize, combatData[k].ownerRange, buildings[j].cellsCollW);

                            // Buildings are anchored at their blocking pivot cell index, the same
                            // anchor setPointStateOfTarget uses for building targets.
                            int center = buildings[j].getBlockingPivotCell().cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
                            for (int indx = 0; indx < normalizedPointsMetadata.Count; indx++)
                            {
                                if (getPointProperties(buildings[j].getID(), normalizedPointsMetadata[indx].normalizedIndx).state == 2)
                                {
                                    style.normal.textColor = Color.blue;
                                }
                                else if (getPointProperties(buildings[j].getID(), normalizedPointsMetadata[indx].normalizedIndx).state == 1)
                                {
                                    style.normal.textColor = Color.green;
                                }
                                else if (getPointProperties(buildings[j].getID(), normalizedPointsMetadata[indx].normalizedIndx).state == 0)
                                {
                                    style.normal.textColor = Color.green;
                                }

                                /// Convert pointindxNormalized to point in grid space
                                Point point = (center + normalizedPointsMetadata[indx].normalizedIndx).indxToCell(Constants.BATTLE_MAP_GRID_SPACE);

                                /// Convert point in grid space into World Space
                                Vector2 coordinates = point.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);

                                /// Conver coordinates to screen space
                                Vector3 position = Camera.main.WorldToScreenPoint(coordinates);

                                /// On UI show points numbers
                                if (SingletonMono<DebugConstants>.Instance.drawBuildingTacticalPointsIDs)
                                {
                                    // Screen.height - position.y flips y, because
                                    // WorldToScreenPoint counts from the bottom while GUI
                                    // rectangles count from the top.
                                    GUI.Label(new Rect(position.x, Screen.height - position.y, 100 + position.x, 20), normalizedPointsMetadata[indx].pointID.ToString(), style);
                                }
                                else
                                {
                                    GUI.Label(new Rect(position.x, Screen.height - position.y, 100 + position.x, 20), normalizedPointsMetadata[indx].normalizedIndx.ToString(), style);
                                }
                            }
                        }
                    }
                }
            }

            if (this.combatCombination != null && (SingletonMono<DebugConstants>.Instance.drawUnitsTacticalPointsIDs || SingletonMono<DebugConstants>.Instance.drawUnitsTacticalPointsNormIndexes))
            {
                List<PointMetadata> normalizedPointsMetadata = null;
                IList<CombatCombination.CombatData> combatData = this.combatCombination.getUnitVsUnitCombatData();

                Player[] players = Singleton<DataPersistent>.Instance.getPlayers();
                for (int i = 0; i < players.Length; i++)
                {
                    IList<Unit> units = players[i].getEntitties().getUnits();
                    for (int j = 0; j < units.Count; j++)
                    {
                        for (int k = 0; k < combatData.Count; k++)
                        {
                            /// Check if its the same settings we are look for, otherwise skip (continue).
                            if (combatData[k].ownerSize != SingletonMono<DebugConstants>.Instance.ownerSize && SingletonMono<DebugConstants>.Instance.ownerSize != 0 ||
                                (combatData[k].ownerRange != SingletonMono<DebugConstants>.Instance.ownerRange && SingletonMono<DebugConstants>.Instance.ownerRange != 0 ||
                                combatData[k].targetSize != SingletonMono<DebugConstants>.Instance.targetSize && SingletonMono<DebugConstants>.Instance.targetSize != 0))
                            {
                                continue;
                            }

                            normalizedPointsMetadata = this.pointDb.retrieveNormalizedPointMTDs(combatData[k].ownerSize, combatData[k].ownerRange, units[j].cellsCollW);

                            // Unit labels are anchored at the unit's cell shifted by (-1, 1),
                            // while render() anchors units at their plain cell.
                            int cell = (units[j].cell+ new Point(-1,1)).cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
                            for (int indx = 0; indx < normalizedPointsMetadata.Count; indx++)
                            {
                                if (getPointProperties(units[j].getID(), normalizedPointsMetadata[indx].normalizedIndx).state == 2)
                                {
                                    style.normal.textColor = Color.blue;
                                }
                                else if (getPointProperties(units[j].getID(), normalizedPointsMetadata[indx].normalizedIndx).state == 1)
                                {
                                    style.normal.textColor = Color.green;
                                }
                                else if (getPointProperties(units[j].getID(), normalizedPointsMetadata[indx].normalizedIndx).state == 0)
                                {
                                    style.normal.textColor = Color.green;
                                }

                                /// Convert pointindxNormalized to point in grid space
                                Point point = (cell + normalizedPointsMetadata[indx].normalizedIndx).indxToCell(Constants.BATTLE_MAP_GRID_SPACE);

                                /// Convert point in grid space into World Space
                                Vector2 coordinates = point.gridSpaceToWorldSpace(Constants.BATTLE_MAP_GRID_SPACE);

                                /// Conver coordinates to screen space
                                Vector3 position = Camera.main.WorldToScreenPoint(coordinates);

                                /// On UI show points numbers
                                if (SingletonMono<DebugConstants>.Instance.drawUnitsTacticalPointsIDs)
                                {
                                    GUI.Label(new Rect(position.x, Screen.height - position.y, 100 + position.x, 20), normalizedPointsMetadata[indx].pointID.ToString(), style);
                                }
                                else
                                {
                                    GUI.Label(new Rect(position.x, Screen.height - position.y, 100 + position.x, 20), normalizedPointsMetadata[indx].normalizedIndx.ToString(), style);
                                }
                            }
                        }
                    }
                }
            }

            this.hrchAttackRangeHelper.onGUI();
        }

        /// <summary>
        /// Draws one circle per point: red for state 2, magenta for 1, and for 0 the given color or
        /// green when none is given. Failures are logged per point so the rest still draw.
        /// </summary>
        private void renderEntityTPS(BattleMapGameEntity entity, int indxCell, IList<CombatCombination.CombatData> combatData, Color? color = null)
        {
            for (int k = 0; k < combatData.Count; k++)
            {

                /// Check if its the same settings we are look for, otherwise skip (continue).
                if (combatData[k].ownerSize != SingletonMono<DebugConstants>.Instance.ownerSize && SingletonMono<DebugConstants>.Instance.ownerSize != 0 ||
                    (combatData[k].ownerRange != SingletonMono<DebugConstants>.Instance.ownerRange && SingletonMono<DebugConstants>.Instance.ownerRange != 0 ||
                    combatData[k].targetSize != SingletonMono<DebugConstants>.Instance.targetSize && SingletonMono<DebugConstants>.Instance.targetSize != 0))
                {
                    continue;
                }

                List<PointMetadata> normalizedPointsMetadata = this.pointDb.retrieveNormalizedPointMTDs(combatData[k].ownerSize, combatData[k].ownerRange, entity.cellsCollW);
                
                for (int indx = 0; indx < normalizedPointsMetadata.Count; indx++)
                {
                    try
                    {
                        if (getPointProperties(entity.getID(), normalizedPointsMetadata[indx].normalizedIndx).state == 2)
                        {
                            DebugUtils.drawCircle((normalizedPointsMetadata[indx].normalizedIndx + indxCell).indxToCell(Constants.BATTLE_MAP_GRID_SPACE), 0.02f, Color.red, 4);
                        }
                        else if (getPointProperties(entity.getID(), normalizedPointsMetadata[indx].normalizedIndx).state == 1)
                        {
                            DebugUtils.drawCircle((normalizedPointsMetadata[indx].normalizedIndx + indxCell).indxToCell(Constants.BATTLE_MAP_GRID_SPACE), 0.02f, Color.magenta, 4);
                        }
                        else if (getPointProperties(entity.getID(), normalizedPointsMetadata[indx].normalizedIndx).state == 0)
                        {
                            if (color == null)
                            {
                                color = Color.green;
                            }

                            DebugUtils.drawCircle((normalizedPointsMetadata[indx].normalizedIndx + indxCell).indxToCell(Constants.BATTLE_MAP_GRID_SPACE), 0.02f, (Color)color, 4);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                }
            }
        }

        public void render()
        {
            // Does nothing unless drawTacticalPoints is on and combinations exist; each later
            // section has its own flag.
            if (SingletonMono<DebugConstants>.Instance.drawTacticalPoints)
            {
                if (this.combatCombination == null) {
                    return;
                }
                if (SingletonMono<DebugConstants>.Instance.drawTacticalBuildingsPoints)
                {
                    Player[] players = Singleton<DataPersistent>.Instance.getPlayers();
                    for (int i = 0; i < players.Length; i++)
                    {
                        IList<Building> buildings = players[i].getEntitties().getBuildings();
                        IList<CombatCombination.CombatData> combatData = this.combatCombination.getUnitVsBuildingCombatData();

                        for (int j = 0; j < buildings.Count; j++)
                        {
                            /// If building is a wall and debugConstants flag is false then skip
                            if (!SingletonMono<DebugConstants>.Instance.drawTacticalBuildingsPointsWalls &&
                                (buildings[j].buildingModel.TID == TID.TID_BUILDING_WALL ||
                                buildings[j].buildingModel.TID == TID.TID_BUILDING_STONE_WALL))
                            {
                                continue;
                            }

                            // Buildings cycle through six colors by list position, so building 7
                            // gets colors[1], red; the color shows only on state-0 points.
                            Color[] colors = { Color.white, Color.red, Color.green, Color.blue, Color.cyan, Color.yellow };

                            int center = buildings[j].getBlockingPivotCell().cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
                            renderEntityTPS(buildings[j], center, combatData, colors[j % colors.Length]);
                        }
                    }
                }

                // This block and the next draw every unit of every player the same way; either
                // flag turns on the same drawing.
                if (SingletonMono<DebugConstants>.Instance.drawTacticalDefUnitsPoints)
                {
                    Player[] players = Singleton<DataPersistent>.Instance.getPlayers();
                    for (int i = 0; i < players.Length; i++)
                    {
                        IList<Unit> units = players[i].getEntitties().getUnits();
                        IList<CombatCombination.CombatData> combatData = this.combatCombination.getUnitVsUnitCombatData();
                        for (int j = 0; j < units.Count; j++)
                        {
                            int cell = units[j].cell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
                            renderEntityTPS(units[j], cell, combatData);
                        }
                    }
                }

                if (SingletonMono<DebugConstants>.Instance.drawTacticalAttUnitsPoints)
                {
                    Player[] players = Singleton<DataPersistent>.Instance.getPlayers();
                    for (int i = 0; i < players.Length; i++)
                    {
                        IList<Unit> units = players[i].getEntitties().getUnits();
                        IList<CombatCombination.CombatData> combatData = this.combatCombination.getUnitVsUnitCombatData();
                        for (int j = 0; j < units.Count; j++)
                        {
                            int cell = units[j].cell.cellToIndx(Constants.BATTLE_MAP_GRID_SPACE);
                            renderEntityTPS(units[j], cell, combatData);
                        }
                    }
                }

                // For each building with a ballistic projectile, draws every curve stored for it
                // from the building's blocking center moved by the projectile's start offset and
                // height.
                if (SingletonMono<DebugConstants>.Instance.drawBuildingsProjBezCurve)
                {
                    Player[] players = Singleton<DataPersistent>.Instance.getPlayers();
                    for (int i = 0; i < players.Length; i++)
                    {
                        IList<Building> buildings = players[i].getEntitties().getBuildings();
                        for (int j = 0; j < buildings.Count; j++)
                        {
                            if (!string.IsNullOrEmpty(buildings[j].buildingModel.Projectile))
                            {
                                ProjectileModel projModel = BaseModel<ProjectileModel>.FindByName(buildings[j].buildingModel.Projectile);
                                // The result of FindByName is used without a null check here,
                                // unlike the generation code.
                                if (projModel.IsBallistic)
                                {
                                    IDictionary<Point, CCBezierConfig> allCurves = this.bezierCurveDb.getAllBezierConfig(projModel.Name);
                                    foreach (var pCurve in allCurves.Keys)
                                    {
                                        CCBezierConfig bezier = allCurves[pCurve];
                                        Vector2 pos = buildings[j].getBlockingCenter();
                                        pos += new Vector2(projModel.StartOffset, projModel.StartHeight);
                                        DebugUtils.drawBezierCurve(pos, bezier, Color.red, 10);
                                    }

                                }
                            }
                        }
                    }
                }

            }
        }

        public HrchyAttackRangeHelper getHrchAttackRangeHelper()
        {
            return this.hrchAttackRangeHelper;
        }
    }
}
