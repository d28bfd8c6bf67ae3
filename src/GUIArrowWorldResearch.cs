/*
 * Identical to GUIArrow in behaviour; the override only forwards init.
 */
using UnityEngine;
public class GUIArrowWorldResearch:GUIArrow {

	public override void init (){
		base.init();
	}
}
