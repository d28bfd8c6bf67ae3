/*
 * Same as GUIArrow: its init override only calls the base init.
 */
using UnityEngine;

public class GUIArrowScreenResearch:GUIArrow {

	public override void init (){
		base.init();
	}
}
