/*
 * The game's object pools, shared by name or by field: prefab pools of scene objects (units,
 * heroes, floating numbers, GUI messages, building cells, construction poles, and the named pools
 * of the factories: dead characters, environment, projectiles by model name, ...) and pools of
 * plain objects that the unit AI reuses (wait, attack and move goals, path stacks).
 */
using System.Collections.Generic;
using UnityEngine;

public static class PoolSystem
{
	public static PrefabPool unitPrefabPool;
	public static PrefabPool unitHeroPrefabPool;
	public static PrefabPool floatingElementPrefabPool;
	public static PrefabPool imageFloatingElementPrefabPool;
	public static PrefabPool criticalDamageFloatingNumberPrefabPool;
	public static PrefabPool guiMessagesPrefabPool;
	public static PrefabPool buildingCellPrefabPool;
	public static PrefabPool buildingConstructionPolesPrefabPool;

	public static readonly Pool<GoalWait> GoalWaitPool = new Pool<GoalWait>(new NewObjectFactory<GoalWait>(), 100);
	public static readonly Pool<GoalAttackTarget> GAttackTargetPool = new Pool<GoalAttackTarget>(new NewObjectFactory<GoalAttackTarget>(), 100);
	public static readonly Pool<GoalMoveCloseToTarget> GMoveCloseToTargetPool = new Pool<GoalMoveCloseToTarget>(new NewObjectFactory<GoalMoveCloseToTarget>(), 100);
	public static readonly Pool<Stack<PathEdge>> stacksPool = new Pool<Stack<PathEdge>>(new NewObjectFactory<Stack<PathEdge>>(), 100);

	private const int FLOATING_ELEMENTS_MAX = 30;
	private const int GUI_MESSAGES_MAX = 10;

	private static readonly Dictionary<string, PrefabPool> namedPools = new Dictionary<string, PrefabPool>();

	// Makes the pooled objects with their parameterless constructor.
	private class NewObjectFactory<T> : Pool<T>.PoolObjectFactory<T> where T : class, new()
	{
		public T createObject() {
			return new T();
		}
	}

	//---------------------------------------------------------------------------------------------
	// Named pools

	// A pool made now (replacing one of the same name) with numStartObjects ready, keeping at
	// most maxSize free objects (0: as many as it starts with).
	public static PrefabPool initPrefabPool(string name, GameObject prefab, Transform container, int numStartObjects, int maxSize) {
		PrefabPool pool = createPool(prefab, container, numStartObjects, maxSize);
		namedPools[name] = pool;
		return pool;
	}

	public static PrefabPool getPool(string name) {
		PrefabPool pool;
		namedPools.TryGetValue(name, out pool);
		return pool;
	}

	public static GameObject newObject(string name) {
		return namedPools[name].newObject();
	}

	// Back to its pool; an object of a pool that does not exist is destroyed.
	public static void free(string name, GameObject ob) {
		PrefabPool pool;
		if (namedPools.TryGetValue(name, out pool)) {
			pool.free(ob);
		} else {
			Object.Destroy(ob);
		}
	}

	//---------------------------------------------------------------------------------------------
	// Pools of their own

	public static void initUnitPrefabPool(GameObject prefab, Transform container, int numStartObjects, int maxSize) {
		unitPrefabPool = createPool(prefab, container, numStartObjects, maxSize);
	}

	public static void initUnitHeroPrefabPool(GameObject prefab, Transform container, int numStartObjects, int maxSize) {
		unitHeroPrefabPool = createPool(prefab, container, numStartObjects, maxSize);
	}

	public static void initFloatingElementPrefabPool(GameObject prefab, Transform container) {
		floatingElementPrefabPool = createPool(prefab, container, 0, FLOATING_ELEMENTS_MAX);
	}

	public static void initImageFloatingElementPrefabPool(GameObject prefab, Transform container) {
		imageFloatingElementPrefabPool = createPool(prefab, container, 0, FLOATING_ELEMENTS_MAX);
	}

	public static void initCriticalDamageFloatingNumberPrefabPool(GameObject prefab, Transform container) {
		criticalDamageFloatingNumberPrefabPool = createPool(prefab, container, 0, FLOATING_ELEMENTS_MAX);
	}

	public static void initGUIMessagesPrefabPool(GameObject prefab, Transform container) {
		guiMessagesPrefabPool = createPool(prefab, container, 0, GUI_MESSAGES_MAX);
	}

	public static void initBuildingCellPrefabPool(GameObject prefab, Transform container, int numStartObjects, int maxSize) {
		buildingCellPrefabPool = createPool(prefab, container, numStartObjects, maxSize);
	}

	public static void initBuildingConstructionPolesPrefabPool(GameObject prefab, Transform container, int numStartObjects, int maxSize) {
		buildingConstructionPolesPrefabPool = createPool(prefab, container, numStartObjects, maxSize);
	}

	private static PrefabPool createPool(GameObject prefab, Transform container, int numStartObjects, int maxSize) {
		return new PrefabPool(prefab, Mathf.Max(maxSize, numStartObjects), numStartObjects, container);
	}
}
