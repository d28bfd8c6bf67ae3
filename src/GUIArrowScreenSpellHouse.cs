/*
 * Behaves exactly like GUIArrow, since init just defers to base.
 */
using UnityEngine;
public class GUIArrowScreenSpellHouse:GUIArrow {
	public override void init (){
		base.init();
	}
}
