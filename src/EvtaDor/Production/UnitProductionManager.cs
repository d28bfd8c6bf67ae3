/*
 * Keeps a list of productions, each either a unit queue or a resource run, keyed by building ID,
 * and advances them frame by frame in Update. Loading from JSON rebuilds each building's unit
 * queue. Only the first entry carries the queue's leftover count and complete time, and later
 * entries are appended to the same production. Each frame, an unpaused production that reports it
 * needs to produce makes one item, raises OnProduceAUnit, and pauses itself if the next item would
 * not fit in free population or mana is full. Completed productions are removed in Update with
 * OnProductionFinish. Update disables the component when it removes the last one, and the add
 * methods enable it again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace EvtaDor.Production
{

    public class UnitProductionManager : SingletonMono<UnitProductionManager>
    {
        public delegate void ProductionUpdated(int buildingID, Production production);
        /// <summary>
        /// Raised when a production is created for a building, and again by startAllProductions for
        /// each production it resumes.
        /// </summary>
        public event ProductionUpdated OnProductionStart;
        public event ProductionUpdated OnProductionChanged;
        public event ProductionUpdated OnProductionFinish;
        /// <summary>
        /// Raised by pauseProduction and startAllProductions; pauseAllProductions changes pause
        /// state without raising it.
        /// </summary>
        public event ProductionUpdated OnProductionPaused;
        public event ProductionUpdated OnUnitPrototypeInProgressChanged;

        /// <summary>
        /// For unit productions tid and level are the unit's TID and research level;
        /// produceResource passes the resource TID and level 0.
        /// </summary>
        public delegate void ProduceAUnit(int buildingID, TID tid, int level, int unitID);
        public event ProduceAUnit OnProduceAUnit;

        /// <summary>
        /// Searched linearly by building ID; the add methods reuse an existing entry, so they keep
        /// at most one entry per building.
        /// </summary>
        List<Production> productions = new List<Production>();

        // Load

        public void loadProductions(SimpleJSON.JSONNode prodNode)
        {
            // Null or empty input loads nothing and leaves the current list as it is.
            if (prodNode == null || prodNode.Count == 0) return;
            // Queues sit under "uq" as an object whose keys are building IDs written as strings.
            SimpleJSON.JSONNode productionsAsNode = prodNode["uq"];
            // Any failure, such as a key that int.Parse rejects, logs an error and stops the loop;
            // buildings loaded before the failure stay in the list.
            try
            {
                int buildingId;
                foreach (KeyValuePair<string, SimpleJSON.JSONNode> item in productionsAsNode.AsObject)
                {
                    buildingId = int.Parse(item.Key);
                    loadProductionsQueue(item.Value, buildingId);
                }
            }
            catch (Exception)
            {
                Debug.LogError("FIXME! server side");
            }

        }

        /// <summary>
        /// Feeds each entry of "q" to addProduction. The first call creates the building's
        /// UnitProduction unless one already exists, and later calls find it and add to it.
        /// </summary>
        void loadProductionsQueue(SimpleJSON.JSONNode production, int buildingID)
        {

            SimpleJSON.JSONArray q = production["q"].AsArray;

            SimpleJSON.JSONNode prod;

            int numUnits = production["tl"].AsInt;// total leftover, number of units remaining in the queue

            double completeTimeFirstUnit = production["ct"].AsDouble; // complete time in unix

            // Only the first entry gets the leftover count, complete time and pause check; later
            // entries pass -1 for both values and start unpaused.
            bool firstUnitOfTheQ = true;

            ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();


            for (int i = 0; i < q.Count; i++)
            {
                prod = q[i];

                TID tid = (TID)prod["t"].AsInt;

                int count = prod["c"].AsInt;
                // A missing or zero count is treated as 1.
                count = Mathf.Max(1, count);

                // The level comes from the main player's current research, not from the saved
                // entry.
                int level = (int)researchInfo.getLevel(tid);

                int unitID = AdminID.getNextValidID();

                if (firstUnitOfTheQ)
                {

                    firstUnitOfTheQ = false;

                    // Free population is max minus current. The result is passed as
                    // addProduction's paused argument, so the queue starts paused when the first
                    // unit does not fit. Example: max 20 and current 18 give room 2; with housing
                    // space 5, 2 < 5, so it starts paused.
                    EResource resourceTID = EResource.POBLATION;
                    int resouceMaxValue = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(resourceTID);

                    resouceMaxValue -= Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(resourceTID);

                    bool needToProduce = resouceMaxValue < BaseModel<UnitModel>.getByTID(tid, level).getHousingSpace();

                    // The building level is passed as 1 on both load paths.
                    addProduction( buildingID, 1, unitID, tid, level, count, numUnits, completeTimeFirstUnit, needToProduce, true);

                }
                else
                {
                    addProduction( buildingID, 1, unitID, tid, level, count, -1, -1, false, true);
                }
            }

        }

        /********************************************************************
        * ADD 
        ********************************************************************/

        public void addProduction(int buildingID, int buildingLvl, int unitID, TID tid, int level, int numUnits, int remaininSecFirstUnit, double completeTimeFirstUnit,
                                 bool paused = false, bool forceCreate = false)
        {
            // The cast assumes any existing production for the building is a UnitProduction; an
            // explicit cast of another type throws. An existing production grows through
            // addOrIncUnitPrototype, and a new one is created otherwise.
            UnitProduction uProd = (UnitProduction)getProduction(buildingID);
            if (uProd == null)
            {
                uProd = new UnitProduction(buildingID, buildingLvl, unitID, tid, level, numUnits, paused, remaininSecFirstUnit, completeTimeFirstUnit);

                productions.Add(uProd);

                if (OnProductionStart != null)
                    OnProductionStart(uProd.getBuildingID(), uProd);
            }
            else
            {
                uProd.addOrIncUnitPrototype(tid, level, unitID, numUnits, forceCreate);

                if (OnProductionChanged != null)
                    OnProductionChanged(uProd.getBuildingID(), uProd);
            }

            // Turns Update back on, since Update may have disabled the component when the list
            // emptied.
            enabled = true;

        }

        /// <summary>
        /// Same create-or-grow pattern as addProduction, for a ResourceProduction: creating one
        /// raises OnProductionStart, and adding units to an existing one raises
        /// OnProductionChanged.
        /// </summary>
        public void addResourceProduction(int buildingID, int buildingLvl, TID buildingTID, TID resourceTID, int numResourceUnits, double completeTime, float reaminingSecFirstUnit)
        {
            ResourceProduction rProd = (ResourceProduction)getProduction(buildingID);
            if (rProd == null)
            {
                rProd = new ResourceProduction(buildingID, buildingLvl, buildingTID, resourceTID, numResourceUnits, completeTime, reaminingSecFirstUnit);

                productions.Add(rProd);

                if (OnProductionStart != null)
                    OnProductionStart(rProd.getBuildingID(), rProd);
            }
            else
            {
                rProd.addResourceUnits(numResourceUnits);

                if (OnProductionChanged != null)
                    OnProductionChanged(rProd.getBuildingID(), rProd);
            }
            enabled = true;
        }

        void  onUnitsWereLoadedHandler()
        {
            // Re-evaluates pause state for every production through startAllProductions.
            startAllProductions();
        }

        public  void startAllProductions()
        {
            // During attack or replay nothing is started or paused, and pause states stay as they
            // were.
            if (SingletonMono<SceneManager>.Instance.isAttackOrReplay())
            {
                return;
            }
            // Fullness is read once before the loop, so every production in this call is judged
            // against the same values.
            bool EnoughMana = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.MANA);
            bool EnoughPoblacion = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.POBLATION);

            for (int i = 0; i < productions.Count; i++)
            {

                // Unit productions run only while population is not full, and resource productions
                // only while mana is not full. Example: full population with room for mana pauses
                // unit productions and resumes resource ones.
                bool canContinueWithProduction = (productions[i].isUnitProdution() && !EnoughPoblacion) || (!productions[i].isUnitProdution() && !EnoughMana);

                if (canContinueWithProduction)
                {
                    productions[i].setPaused(false);
                    if (OnProductionStart != null)
                        OnProductionStart(productions[i].getBuildingID(), productions[i]);
                }
                else
                {
                    productions[i].setPaused(true);
                    if (OnProductionPaused != null)
                        OnProductionPaused(productions[i].getBuildingID(), productions[i]);
                }

            }
        }


        /********************************************************************
        * REMOVE
        ********************************************************************/

        public  void removePartOfTheProduction(int buildingID, int index, TID tid, int level, int numUnits = 1)
        {

            // Does nothing if the building has no production; the cast assumes it is a unit
            // production.
            UnitProduction uProd = (UnitProduction)getProduction(buildingID);
            if (uProd != null)
            {

                uProd.removeOrDecUnitPrototype(tid, level, index, numUnits);

                if (OnProductionChanged != null)
                    OnProductionChanged(uProd.getBuildingID(), uProd);
            }
        }

        public void removePartOfTheResouceProduction(int buildingID, int nUnits)
        {
            // Does nothing if the building has no production; the cast assumes it is a resource
            // production.
            ResourceProduction rProd = (ResourceProduction)getProduction(buildingID);
            if (rProd != null)
            {
                rProd.removeResourceUnits(nUnits);
                if (OnProductionChanged != null)
                    OnProductionChanged(rProd.getBuildingID(), rProd);
            }
        }

        /// <summary>
        /// Completes the current item at once through produceAUnit or produceResource; unlike
        /// Update, no free-population check is made first.
        /// </summary>
        public void finishOneUnitOfTheProductionInProgress(int buildingID)
        {
            Production production = getProduction(buildingID);
            if (production != null)
            {
                if (production.isUnitProdution())
                {
                    produceAUnit((UnitProduction)production);
                }
                else
                {
                    produceResource((ResourceProduction)production);
                }
            }

        }

        /// <summary>
        /// For unit productions, raises OnProduceAUnit once per entry of getUnitPrototypes() with a
        /// fresh battle ID, without changing population. It then raises OnProductionFinish and
        /// removes the production.
        /// </summary>
        public void finishAndRemoveProduction(Production productionToBeRemoved)
        {
            if (productionToBeRemoved != null)
            {
                if (productionToBeRemoved.isUnitProdution())
                {
                    UnitProduction prod = (UnitProduction)productionToBeRemoved;

                    List<UnitProfiles.UnitPrototypeData> unitPrototypes = prod.getUnitPrototypes();

                    for (int i = 0; i < unitPrototypes.Count; ++i)
                    {
                        UnitProfiles.UnitPrototypeData prototypeData = unitPrototypes[i];
                        TID tidUnitInProgress = prototypeData.tid;
                        int currentLevel = prototypeData.level;
                        if (OnProduceAUnit != null)
                            OnProduceAUnit(productionToBeRemoved.getBuildingID(), tidUnitInProgress, currentLevel, AdminID.getNextValidUnitBattleID());
                    }
                }

                if (OnProductionFinish != null)
                    OnProductionFinish(productionToBeRemoved.getBuildingID(), productionToBeRemoved);

                // Removal comes after the events, so listeners can still find the production
                // through getProduction.
                productions.Remove(productionToBeRemoved);
            }
        }

        /// <summary>
        /// Removes only the first match, after raising OnProductionFinish; unlike Update it leaves
        /// the component enabled when the list becomes empty.
        /// </summary>
        public void removeProduction(int buildingID)
        {
            for (int i = 0; i < productions.Count; i++)
            {
                if (buildingID == productions[i].getBuildingID())
                {
                    Production prod = productions[i];
                    if (OnProductionFinish != null)
                        OnProductionFinish(prod.getBuildingID(), prod);

                    productions.RemoveAt(i);

                    break;
                }
            }

        }

        /// <summary>
        /// Used by Update; raises OnProductionFinish before removal so listeners can still read the
        /// entry.
        /// </summary>
        void removeProductionAt(int indx)
        {
            Production production = productions[indx];

            if (OnProductionFinish != null)
                OnProductionFinish(production.getBuildingID(), production);

            productions.RemoveAt(indx);
        }

        /********************************************************************
        * GETTERS
        ********************************************************************/

        public Production getProduction(int buildingID)
        {
            for (int i = 0; i < productions.Count; i++)
            {
                if (buildingID == productions[i].getBuildingID())
                {
                    return productions[i];
                }
            }

            return null;
        }

        public IList<Production> getAllProductions()
        {
            // Returns the live list itself, so changes made by callers change the manager's state.
            return productions;
        }



        /********************************************************************
        * PAUSE 
        ********************************************************************/

        public void pauseProduction(int buildingID, bool paused)
        {

            // Requires a production for the building: the lookup result is used without a null
            // check.
            Production prod = getProduction(buildingID);

            prod.setPaused(paused);


            if (OnProductionPaused != null)
            {
                OnProductionPaused(buildingID, prod);
            }
        }

        /// <summary>
        /// Sets pause state on every production without raising OnProductionPaused.
        /// </summary>
        public void pauseAllProductions(bool paused)
        {

            for (int i = 0; i < productions.Count; i++)
            {
                productions[i].setPaused(paused);
            }

        }

        public bool isProductionOn(int buildingID)
        {
            Production prod = getProduction(buildingID);
            return prod != null && !prod.isCompleted();
        }

        public bool isAnyProductionOn()
        {
            // True while any entry remains, including completed ones that Update has not removed
            // yet.
            return productions.Count > 0;
        }

        public bool isProductionPaused(int buildingID)
        {
            Production prod = getProduction(buildingID);
            if (prod != null)
            {
                return prod.isPaused();
            }
            // A building with no production counts as paused.
            return true;
        }


        /********************************************************************
        * UPDATE  - PRODUCE UNIT
        ********************************************************************/

        void Update()
        {
            
            float deltaTime = Time.deltaTime;
            // Walks the list by index. A completed entry is removed in place without advancing i,
            // so the next entry shifts into slot i and is checked in the same pass.
            int numProductions = productions.Count;
            int i = 0;

            bool tryToContinueAndProduce = false;

            while (i < numProductions)
            {
                if (productions[i].isCompleted())
                {
                    --numProductions;

                    // numProductions drops on each removal, so zero here means this removal
                    // empties the list; Update then stays off until an add method enables it.
                    if (numProductions == 0)
                    {
                        enabled = false;
                    }

                    removeProductionAt(i);
                }
                else
                {
                    tryToContinueAndProduce = false;

                    if (!productions[i].isPaused())
                    {
                        // Only unpaused productions advance by this frame's deltaTime.
                        productions[i].update(deltaTime);

                        if (productions[i].needToProduce())
                        {
                            if (productions[i].isUnitProdution())
                            {
                                // A unit is made only if the in-progress prototype's housing space
                                // fits in free population; otherwise the production pauses and its
                                // produce flag stays set.
                                if (canProduceUnit(productions[i] as UnitProduction))
                                {
                                    produceAUnit(i);

                                    // The check is repeated for the next unit. If it no longer
                                    // fits, the production is paused below instead of clearing its
                                    // flag. A completed production passes the check, so the last
                                    // unit ends normally.
                                    tryToContinueAndProduce = !canProduceUnit(productions[i] as UnitProduction);
                                }
                                else
                                {
                                    pauseProduction(productions[i].getBuildingID(), true);
                                }
                            }
                            else
                            {
                                produceResource(i);

                                
                                // For resources, a full mana store after producing pauses the
                                // production.
                                tryToContinueAndProduce = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.MANA);
                            }

                            if (tryToContinueAndProduce)
                            {
                                pauseProduction(productions[i].getBuildingID(), true);
                            }
                            else
                            {
                                // The flag is cleared only after a produce that leaves room for
                                // the next item; paused productions keep it set.
                                productions[i].setNeedToProduce(false);
                            }
                        }
                    }
                    ++i;
                }
            }
        }

        /// <summary>
        /// Null or completed productions return true so they never trigger a pause. Otherwise the
        /// in-progress prototype's housing space is checked against free population through
        /// Requirements.
        /// </summary>
        public bool canProduceUnit(UnitProduction unitProd)
        {
            if (unitProd != null && !unitProd.isCompleted())
            {
                EResource resourceTID = EResource.POBLATION;

                int housingSpace = BaseModel<UnitModel>.getByTID(unitProd.getUnitProtoypeInProgress().tid, unitProd.getUnitProtoypeInProgress().level).HousingSpace;

                return Singleton<Requirements>.Instance.haveEnoughEmptyResource(resourceTID, housingSpace);
            }
            return true;
        }

        void produceAUnit(int indxProd)
        {
            UnitProduction uProd = (UnitProduction)productions[indxProd];

            produceAUnit(uProd);
        }

        /// <summary>
        /// The TID is read before removeUnitAndUpdateTimeForNextUnit advances the queue, so
        /// population and the event refer to the unit just finished.
        /// </summary>
        void produceAUnit(UnitProduction uProd)
        {
            TID tidUnitInProgress = uProd.getPrototypeInProgressTID();

            uProd.removeUnitAndUpdateTimeForNextUnit();

            // The level comes from current research, not from the level stored on the prototype.
            int currentLevel = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(tidUnitInProgress);

            int housingSpace = BaseModel<UnitModel>.getByTID(tidUnitInProgress, currentLevel).HousingSpace;

            EResource poblacionTID = EResource.POBLATION;

            // Adds the unit's housing space to current population, using up the room that
            // canProduceUnit checked.
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(poblacionTID, housingSpace);



            if (OnProduceAUnit != null)
                OnProduceAUnit(uProd.getBuildingID(), tidUnitInProgress, currentLevel, AdminID.getNextValidUnitBattleID());

            if (uProd.hasUnitPrototypeInProgressChanged() && OnUnitPrototypeInProgressChanged != null)
            {
                OnUnitPrototypeInProgressChanged(uProd.getBuildingID(), uProd);
            }
        }

        /// <summary>
        /// Produces one resource unit and raises OnProduceAUnit with level 0 and an ID from
        /// getNextValidID, where units use getNextValidUnitBattleID.
        /// </summary>
        void produceResource(ResourceProduction resourceProd)
        {
            TID resourceTID = resourceProd.resourceTID;

            resourceProd.produceResourceUnit(1);
            
            if (OnProduceAUnit != null)
                OnProduceAUnit(resourceProd.getBuildingID(), resourceTID, 0, AdminID.getNextValidID());

        }

        void produceResource(int indxProd)
        {
            ResourceProduction resourceProd = (ResourceProduction)productions[indxProd];

            produceResource(resourceProd);
        }


        /********************************************************************
        * RESET ALL
        ********************************************************************/

        public void reset()
        {
            // Clears productions and listeners but leaves enabled as it is, so Update may keep
            // running over an empty list.
            productions.Clear();
            OnProductionStart = null;
            OnProductionChanged = null;
            OnProductionFinish = null;
            OnUnitPrototypeInProgressChanged = null;
            OnProduceAUnit = null;
            OnProductionPaused = null;
        }

        /********************************************************************
        * DESTROY
        ********************************************************************/
        public void checkForRepeatedLis()
        {

        }

        /// <summary>
        /// Drops every listener so none is called on a destroyed manager.
        /// </summary>
        void OnDestroy()
        {
            OnProductionStart = null;
            OnProductionChanged = null;
            OnProductionFinish = null;
            OnProductionPaused = null;
            OnUnitPrototypeInProgressChanged = null;
            OnProduceAUnit = null;

        }



    }
}
