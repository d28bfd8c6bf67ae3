/*
 * Queues route planners in arrival order and drives them all through one shared sliced path
 * finder, which is built from the map's hierarchical grids, the spatial hash grid and the
 * cell-to-building table. Each updateSearches call loads the front planner into that finder
 * through prepareNextSearch. If the finder marks the search invalid, the planner is dropped at
 * once. Otherwise the planner is cycled until it stops reporting SEARCH_IN_PROGRESS, spending one
 * cycle per step. The register and unRegister methods edit the queue, and clear resets the queue,
 * the path cache and the finder together.
 */
using System.Collections.Generic;
using Algorithms;

/// <summary>
/// handles multiple path requests.
/// </summary>
public class PathManager
{
    /// <summary>
    /// Pending planners, worked strictly from index 0; register keeps each planner in here at most
    /// once.
    /// </summary>
    private IList<PathPlanner> searchRequestsDijsktra;
    /// <summary>
    /// One finder shared by every planner, so only the front planner's search is ever set up in it.
    /// </summary>
    private PathFinderFastSliced pathFinderFastSlicedSearch;
    private PathCache pathCache;

    public PathManager(int numCyclesPerUpdate, Map map, SpatialHashGrid spatialHashGrid)
    {
        searchRequestsDijsktra = new List<PathPlanner>();
        pathFinderFastSlicedSearch = new PathFinderFastSliced(map.hrchyNavGrid,
            map.hrchyRangeGrid,
            map.hrchyDensityGrid,
            spatialHashGrid,
            map.hrchCellToBuilding);
        pathCache = new PathCache();
    }

    public void setUseBattleMapLimits(bool useLimits)
    {
        pathFinderFastSlicedSearch.setUseBattleMapLimits(useLimits);
    }

    /// <summary>
    /// this method update the cycles if numCycles if greater than 0. 
    /// </summary>
    /// <param name="numCycles"> the amount of cycle to share among all the searches</param>
    public void updateSearches(int numCycles) 
    {
        int res = 0;
        int id = 0;
        // The budget is checked only between planners, so a started planner runs until it leaves
        // SEARCH_IN_PROGRESS. Example: with a budget of 3 and a front search needing 5 steps, all
        // 5 run and numCycles ends at -2.
        while(numCycles >0 && searchRequestsDijsktra.Count>0)
        {
            prepareNextSearch(searchRequestsDijsktra[0]);
            // An invalid search costs no cycles, so several invalid planners can be drained in one
            // call.
            if (pathFinderFastSlicedSearch.InvalidSearch)
            {
                searchRequestsDijsktra[0].InavalidSearchOrTargetFound();
                searchRequestsDijsktra.RemoveAt(0);
            }
            else
            {
                do
                {
                    // Recorded before each step, so after the loop id holds the searchId as it was
                    // before the final cycleOnce.
                    id = searchRequestsDijsktra[0].searchId;
                    res = searchRequestsDijsktra[0].cycleOnce();
                     
                    numCycles--;
                }while(res == (int)Search.SEARCH_IN_PROGRESS);
                

                // If the final cycle changed the planner's searchId, it stays at the front and is
                // prepared again on the next pass.
                if (id == searchRequestsDijsktra[0].searchId) 
                    searchRequestsDijsktra.RemoveAt(0);
            }
        }
    }


    /// <summary>
    /// Registers a path planner with the path manager. 
    /// The next time searches are updated, this planner will be processed.
    /// </summary>
    /// <param name="pathPlanner"></param>
    public void register(PathPlanner pathPlanner)
    {
        // Contains uses the list's equality check, so registering an already queued planner does
        // nothing.
        if (!searchRequestsDijsktra.Contains(pathPlanner))
            searchRequestsDijsktra.Add(pathPlanner);
            
    }

    /// <summary>
    /// Scans from the back and removes at most one match; a planner that is not queued leaves the
    /// list unchanged.
    /// </summary>
    public void unRegister(PathPlanner pathPlanner)
    {
        int i = searchRequestsDijsktra.Count;
        while(i-- > 0) 
            if (searchRequestsDijsktra[i] == pathPlanner)
            {
                searchRequestsDijsktra.RemoveAt(i);
                break;
            }
    }

    /// <summary>
    /// Prepares the next search in the path queue.
    /// </summary>
    /// <param name="pathPlaner"></param>
    private void prepareNextSearch(PathPlanner pathPlaner)
    {
        // The planner's current cell becomes the start of the search, and the planner itself is
        // passed along with it.
        pathFinderFastSlicedSearch.set(pathPlaner.getUnitCell(), pathPlaner);
    } 

    public PathFinderFastSliced getPathFinderSearch()
    {
        return pathFinderFastSlicedSearch;
    }

    public void clear(){
        searchRequestsDijsktra.Clear();
        pathCache.clear();
        pathFinderFastSlicedSearch.clear();
    }

    public PathCache getPathCache() 
    {
        return pathCache;
    }

    public void reset()
    {

    }
}
