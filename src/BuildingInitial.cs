/*
 * Removes itself from its GameObject as soon as init runs; gridPos is unused.
 */
using UnityEngine;

public class BuildingInitial : MonoBehaviour {

	public void init(Point gridPos) {
		GameObject.Destroy(this);
	}

}
