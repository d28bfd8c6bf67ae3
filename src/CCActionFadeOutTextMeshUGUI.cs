/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class CCActionFadeOutTextMeshUGUI : MonoBehaviour {

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
