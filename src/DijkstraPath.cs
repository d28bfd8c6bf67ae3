/*
 * While an attack runs and the player holds L or pauses dragging a unit item, this previews which
 * buildings that unit would head for. It draws line segments and a pulsing cross on each target. A
 * hidden pooled test unit of the dragged item's type is moved to the pointer's grid cell and its
 * path planner is asked for a path. setPath records each result, bars that target from the planner
 * and starts the next search where the path ended, up to TargetsCount targets. drawPathLine draws
 * only results not yet drawn, and clear tears everything down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DijkstraPath : MonoBehaviour
{
    [Tooltip("Number of tagets to find path to..")]
    public static int TargetsCount = 3;
	[Tooltip("True - if search from large eq. cell to more large.")]
	public static bool BuildingCenterToBuildingCenter = true;
	[Tooltip("Line prefab, - contains one line segment.")]
	public GameObject line;
	[Tooltip("If attack building is destoyed use this field to update lines.")]
	public static bool UpdateLineOnBuildingDestroyed;
	public static int CurrentTag = 0;
	
	/// <summary>
	/// Number of targets recorded by setPath in the current round, and the pathProps slot the
	/// running search fills.
	/// </summary>
	int tarIdx = 0;
	/// <summary>
	/// Number of recorded targets drawPathLine has already turned into lines; it trails tarIdx, and
	/// clear sets both back to 0.
	/// </summary>
	int repIdx = 0;
	/// <summary>
	/// Start of the round's first search, used as the origin of the first centre-to-centre segment.
	/// </summary>
	Vector2 fingerPos;
	PathProps[] pathProps = null;
	Vector3 prevPos = new Vector3();
	/// <summary>
	/// Grid cell of the last search round; Update only starts a new round when the pointer leaves
	/// this cell.
	/// </summary>
	Point prevCell = new Point();
	Unit testUnit = null;
	/// <summary>
	/// Copy of the map's building counter for the current round; setPath drops results while it is
	/// null, which it is after clear until Update makes a new copy.
	/// </summary>
	BuildingClassesCounter myBuildingCounter = null;
	List<Transform> lineList = new List<Transform>();
	GameObject[] crossList = null;
	BattleMap bm = null;
	bool holdKeyL = false;
	bool pressKeyK = false;
	bool dragOn = false;
	/// <summary>
	/// Set by DragPauseOn so the next Update builds a new test unit even without the K key.
	/// </summary>
	bool bRecreateUnit = false;

    struct PathProps {
        public Building bTo;
        public List<PathEdge> path;
    }

	void Start() 
	{
        pathProps = new PathProps[TargetsCount];
        crossList = new GameObject[TargetsCount];
		bm = SingletonMono<BattleMap>.Instance;
		lineList = new List<Transform>();
		prevPos = new Vector3();
		prevCell = new Point();
			
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += SceneManager_Instance_OnBattleMapSceneWasLoaded;
		SingletonMono<SceneManager>.Instance.OnBattleMapStartClosing += SceneManager_Instance_OnBattleMapStartClosing;
	}

	/// <summary>
	/// Leaving an attack scene returns the test unit to the pool and drops the drag subscription
	/// made on load.
	/// </summary>
	void SceneManager_Instance_OnBattleMapStartClosing (GameScene curScene)
	{
		if(curScene.isAttack()){
			recycleUnit();
			SingletonMono<Daldevo.CompactVersion.GlobalAttackState>.Instance.OnAGlobalAttackEvent -= HandleOnAGlobalAttackEvent;
		}
	}

	/// <summary>
	/// Attack scenes subscribe to drag events and the end of battle, take a fresh counter copy and
	/// enable Update; any other scene disables it. Either way old lines and crosses are removed.
	/// </summary>
	void SceneManager_Instance_OnBattleMapSceneWasLoaded (GameScene newScene)
	{
		if (newScene.isAttack ()) {
			SingletonMono<Daldevo.CompactVersion.GlobalAttackState>.Instance.OnAGlobalAttackEvent += HandleOnAGlobalAttackEvent;
			SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().OnEndBattle += handleOnEnBattle;
			myBuildingCounter = bm.buildingClassesCounter.clone();
			enabled = true;
		} else {
			enabled = false;
		}
		
		clear ();
	}

	void handleOnEnBattle ()
	{
		clear ();
		enabled = false;
		holdKeyL = false;
		pressKeyK = false;  
		dragOn = false;
	}

	void HandleOnAGlobalAttackEvent (Daldevo.CompactVersion.GlobalAttackState item, Daldevo.CompactVersion.WLEventType eventType)
	{
		// Only unit items get a path preview; other dragged items are ignored.
		if (!item.AttackItem.IsUnitItem ())
			return;
		
		switch (eventType) {
		// A repeated DragPauseOn while already paused is ignored, so the unit is not rebuilt
		// twice.
		case Daldevo.CompactVersion.WLEventType.DragPauseOn:
			if(dragOn) return;
			dragOn = true;
			bRecreateUnit = true;
			break;
		case Daldevo.CompactVersion.WLEventType.DragPauseOff:
			dragOn = false;
			clear ();
			recycleUnit();
			break;
		case Daldevo.CompactVersion.WLEventType.EndDrag:
		case Daldevo.CompactVersion.WLEventType.CancelDrag:
			break;
		default:break;
		}
	}

	/// <summary>
	/// With UpdateLineOnBuildingDestroyed set, any counter change wipes the preview; it is rebuilt
	/// once the pointer enters another cell.
	/// </summary>
	void HandleItemChanged (string clazz, short count)
	{
		if (UpdateLineOnBuildingDestroyed)
			clear ();
	}

	void Update() 
	{
		// holdKeyL stays true for the whole drag pause, so a paused drag behaves like holding L.
		holdKeyL = Input.GetKey (KeyCode.L) || dragOn;
		pressKeyK = Input.GetKeyDown (KeyCode.K);

		if (pressKeyK || bRecreateUnit) {
			bRecreateUnit = false;
			recycleUnit ();
			recreateUnit ();
			clear ();
		} else if (testUnit != null) {
			if (holdKeyL) {
				Vector3 p1 = Input.mousePosition;
				p1 = Camera.main.ScreenToWorldPoint (p1);

				Point cell = GridExtensions.worldSpaceToGridSpace (p1, Constants.BATTLE_MAP_GRID_SPACE);
				// A new search round runs only when the pointer enters a different grid cell;
				// within the same cell the results are only drawn.
				if (cell.x - prevCell.x != 0 || cell.y - prevCell.y != 0) {
					prevCell = cell;

					// canSpawn is called only for its exception; when it throws, the preview is
					// cleared and the frame ends.
					try {
						SingletonMono<BattleMap>.Instance.getAttackManager().getAttackItems().getItemDragging().canSpawn(p1);
					} catch {
						clear ();//button was released
						return;
					}

					clear ();
					myBuildingCounter = bm.buildingClassesCounter.clone();
					CurrentTag++;

					testUnit.battleMap.buildingClassesCounter.OnItemChanged += HandleItemChanged;
					startNewSearch (p1);
					prevPos = p1;
				}

				// Runs every frame while held, but only adds segments for targets found since the
				// last call.
				drawPathLine ();
			} else {
				clear ();
			}
		}
	}

	/// <summary>
	/// Builds a cross sprite at center with sorting order 1000 and pulses it forever between scale
	/// 0.7 and 1 in six 0.12 s steps, so one cycle lasts 0.72 s.
	/// </summary>
	GameObject createCross(Vector2 center){
		Cocos2D.CCScaleTo scaleAction0 = new Cocos2D.CCScaleTo (0.12f, 0.7f);
		Cocos2D.CCScaleTo scaleAction1 = new Cocos2D.CCScaleTo (0.12f, 1);
		Cocos2D.CCScaleTo scaleAction2 = new Cocos2D.CCScaleTo (0.12f, 0.7f);
		Cocos2D.CCScaleTo scaleAction3 = new Cocos2D.CCScaleTo (0.12f, 1);
		Cocos2D.CCScaleTo scaleAction4 = new Cocos2D.CCScaleTo (0.12f, 0.7f);
		Cocos2D.CCScaleTo scaleAction5 = new Cocos2D.CCScaleTo (0.12f, 1);
		Cocos2D.CCSequence sequenceAction = new Cocos2D.CCSequence(scaleAction0, scaleAction1, scaleAction2, scaleAction3, scaleAction4, scaleAction5);
		Cocos2D.CCRepeatForever foreverAction = new Cocos2D.CCRepeatForever(sequenceAction);
		
		GameObject ret = new GameObject();
		ret.transform.position = center;
		SpriteRenderer render = ret.AddComponent<SpriteRenderer>();
		render.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getBuildingSprite("target_cross");
		render.sortingOrder = 1000;
		
		Singleton<Cocos2D.CCActionManager>.Instance.AddAction (foreverAction, ret.transform, false);
		return ret;
	}

	/// <summary>
	/// Actions are removed first, so the action manager keeps none on a destroyed transform.
	/// </summary>
	void deleteCross(GameObject c){
		Singleton<Cocos2D.CCActionManager>.Instance.RemoveAllActionsFromTarget (c.transform);
		GameObject.DestroyImmediate (c);
	}

	/// <summary>
	/// Picked by repIdx; with one entry every segment is white.
	/// </summary>
	readonly Color[] LineColors = {Color.white};

	void recycleUnit() {
		if (testUnit != null) {
			testUnit.spawn (new Point ());
			testUnit.recycle ();
			testUnit.setCell (-10000, -10000);
			testUnit.setID (0);
			testUnit.getPathPlanner ().predictPath = (false);
			testUnit.getBrain ().removeAllSubgoals ();
			testUnit.state = (BattleMapGameEntity.Status.disabled);
			testUnit.getPathPlanner ().buildingsUnreachable = null;
			testUnit.getAnimSys ().setColor(new Color(1, 1, 1, 1));

			PoolSystem.unitPrefabPool.free (testUnit.gameObject);
			testUnit = null;
		}
	}


	/// <summary>
	/// Creates the test unit from the dragged item's TID for the main player, with an inactive
	/// brain, path prediction on and alpha 0 so it stays invisible. Without a dragged item testUnit
	/// stays null.
	/// </summary>
	void recreateUnit() {
		if(bm.getAttackManager() != null) {
			AttackItem selected = bm.getAttackManager().getAttackItems().getItemDragging();
			if (selected == null) {
				return;
			}

			ICommonModel m = selected.getModel();
			TID tid = m.getTID();
			testUnit = bm.create(BaseModel<UnitModel>.getByTID(tid, 1), 
					              Singleton<DataPersistent>.Instance.getMainPlayer(), 
					              AdminID.getNextValidID(), 
					              true, true, false);

			testUnit.getBrain().removeAllSubgoals();
			testUnit.getBrain().addGoalBuildingLineDet();
			testUnit.getBrain().setActive(false);
			testUnit.getPathPlanner().predictPath = (true);
			testUnit.setFormationProps(0, true, 1);
			testUnit.getAnimSys().setColor(new Color(1, 1, 1, 0));
		}
	}
	
	void drawDefenseBuildingRange(bool draw) {
		List<DefenseBuilding> defBuils = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getDefBuildings();
		for(int i = 0; i < defBuils.Count; ++i) {
			if(defBuils[i].MaxRange != null) {
				defBuils[i].MaxRange.Show();
			}
			
			if(defBuils[i].MinRange != null) {
				defBuils[i].MinRange.Show();
			}
		}
    }

    void drawPathLine()
    {
        // Draws recorded targets in order from repIdx; with tarIdx 3 and repIdx 1 it draws targets
        // 1 and 2 and leaves repIdx at 3.
        while (repIdx < tarIdx)
        {
            PathProps props = pathProps[repIdx];

            // Centre mode draws one segment per target, from the search start or the previous
            // target's centre; otherwise each path edge becomes its own segment.
            if (BuildingCenterToBuildingCenter)
            {
                Vector2 from;
                if (repIdx == 0)
                {
                    from = fingerPos;
                }
                else
                {
                    PathProps pprev = pathProps[repIdx - 1];
                    from = pprev.bTo.getCenter();
                }
                Vector2 to = props.bTo.getCenter();

                Transform lineTransform = craeteLine(from, to);
                lineList.Add(lineTransform);
            }
            else
            {
                List<PathEdge> path = props.path;
                for (int i = 0; i < path.Count; ++i)
                {
                    PathEdge e = path[i];
                    Transform lineTransform = craeteLine(e.source, e.destination);
                    lineList.Add(lineTransform);
                }
            }
            repIdx++;
        }
    }

    /// <summary>
    /// Places the line prefab at the midpoint of f and t, stretched along x to their distance, 0.05
    /// thick and rotated to their angle; (0,0) to (4,0) gives midpoint (2,0) and an x scale of
    /// about 4.
    /// </summary>
    Transform craeteLine(Vector3 f, Vector3 t) {
		float angle = Vector2Utils.angleDegree (t, f);
		Vector3 half = f + (t - f) / 2.0f;
		Transform newLine = UnityEngine.Object.Instantiate (line) .transform;
		CSTransform.setPosition (newLine, half);

		Vector2 dif = t - f;
		CSTransform.setScale(newLine, Utils.fastMagnitude (dif.x, dif.y), 0.05f);
		CSTransform.setRotationZ (newLine, angle);

		newLine.GetComponent<SpriteRenderer> ().color = LineColors [repIdx % LineColors.Length];
		
		return newLine;
	}

	public void targetNotDetected() {

	}

	/// <summary>
	/// Results are dropped after clear, when neither L nor a drag pause is held, or once
	/// TargetsCount targets exist. An accepted target gets a cross, a pathProps slot and a -1 on
	/// the round's counter copy. With TargetsCount 3 the third result makes tarIdx 3 and starts no
	/// further search.
	/// </summary>
	public void setPath(List<PathEdge> newPath, Building target) {
		if (myBuildingCounter == null)
			return;

		if (holdKeyL && tarIdx < TargetsCount) {
			crossList [tarIdx] = createCross (target.getCenter ());
		
			pathProps [tarIdx].bTo = target;
			pathProps [tarIdx].path = newPath;
			
			myBuildingCounter.Add (target, -1);
			tarIdx++;
			if (tarIdx < TargetsCount) {
				// Barring the target makes the next search find a different building instead of
				// the same one.
				if (testUnit.getPathPlanner ().buildingsUnreachable == null)
						testUnit.getPathPlanner ().buildingsUnreachable = new List<Building>();
					
				if (testUnit.getPathPlanner ().buildingsUnreachable.Contains (target) == false)
					testUnit.getPathPlanner ().buildingsUnreachable.Add (target);
				
				Vector2 cellCenter;
				// The next search starts at the last edge's destination; an empty path leaves the
				// unit where it is.
				if (pathProps [tarIdx - 1].path.Count == 0) {
					cellCenter = testUnit.getPos();
				} else {
					int lastPath = pathProps [tarIdx - 1].path.Count;
					cellCenter = pathProps [tarIdx - 1].path [lastPath - 1].destination;
				}
				startNewSearch (cellCenter);
			}
		}
	}

	/// <summary>
	/// Removes lines and crosses, sends each recorded target the current drag pause state, resets
	/// indices and the unreachable list, and detaches HandleItemChanged only when a counter copy
	/// exists.
	/// </summary>
	void clear(){
		//destroy all
		for (int i = 0; i < lineList.Count; ++i)
			GameObject.DestroyImmediate (lineList [i].gameObject);
		
		for (int i = 0; i < crossList.Length; ++i)
			if (crossList [i] != null) {
				deleteCross (crossList[i]); 
				crossList [i] = null;
			}

		for (int i = 0; i < tarIdx; ++i)
			if (pathProps [i].bTo != null)
				pathProps [i].bTo.HandleOnGlobalAttackStateChanged (SingletonMono<Daldevo.CompactVersion.GlobalAttackState>.Instance, dragOn ? Daldevo.CompactVersion.WLEventType.DragPauseOn : Daldevo.CompactVersion.WLEventType.DragPauseOff);

		lineList.Clear ();
		repIdx = 0;
		tarIdx = 0;
		if (testUnit != null)
			testUnit.getPathPlanner ().buildingsUnreachable = null;
		prevPos.x = -1;
		if (myBuildingCounter != null) {
			bm.buildingClassesCounter.OnItemChanged -= HandleItemChanged;
			myBuildingCounter = null;
		}

		CurrentTag++;
	}

	/// <summary>
	/// The unit is moved and its cell updated before the request so the planner searches from
	/// fromPos.
	/// </summary>
	void startNewSearch (Vector3 fromPos){
		if (tarIdx == 0)
			fingerPos = fromPos;

		pathProps [tarIdx] = new PathProps ();
		testUnit.setPos (fromPos);
		testUnit.updateCellFromPos (Constants.BATTLE_MAP_GRID_SPACE);
		
		testUnit.getPathPlanner().requestPathToItem(BattleUtils.decideTIDLookFor(testUnit));
	}

}
