/*
 * Fills object pools gradually. Pools are queued with a start count and a priority; after a delay,
 * a coroutine adds one object per frame to the highest-priority pool. It drops that pool once the
 * pool is full or its start count is used up, and clears the singleton instance when the queue
 * empties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using C5;

public class LoadPoolsAsync : Singleton<LoadPoolsAsync> {
	private IPriorityQueue<PoolPriority> priorityQ;

	public LoadPoolsAsync() : base() {
		this.priorityQ = new IntervalHeap<PoolPriority>(15, new ComparePoolPriority());
	}

	public void addPool(PrefabPool prefPool, int numStartObjs, int priority) {
		this.priorityQ.Add(new PoolPriority(prefPool, numStartObjs, priority));
	}

	private IEnumerator loadPools(float waitSec) {
		yield return new WaitForSeconds(waitSec);

		while (priorityQ.Count > 0) {
			PoolPriority poolPriority = priorityQ.FindMax();
			// The count is tested before it is decremented, so a start count of 2 adds two objects
			// and then the pool is dequeued.
			if (!poolPriority.prefPool.isFull() && poolPriority.numStartObj-- > 0) {
				poolPriority.prefPool.add(1);
			}
			if (poolPriority.prefPool.isFull() || poolPriority.numStartObj <= 0) {
				priorityQ.DeleteMax();
				if (priorityQ.Count == 0) {
					Singleton<LoadPoolsAsync>._instance = null;
				}
			}
			yield return null;
		}
	}
	public class PoolPriority {
		public PrefabPool prefPool;
		public int priority;
		public int numStartObj;
		
		public PoolPriority(PrefabPool pool, int numStartObj, int priority) {
			this.prefPool = pool;
			this.numStartObj = numStartObj;
			this.priority = priority;
		}
	}

	internal class ComparePoolPriority : IComparer<PoolPriority> {
		public int Compare(PoolPriority x, PoolPriority y) {
			// A larger priority compares as greater, so FindMax returns the pool with the highest
			// priority value.
			return x.priority >= y.priority ? 1 : -1;
		}
	}
}
