/*
 * A GUIArrow whose init override adds no behaviour beyond base.
 */
using UnityEngine;

public class GUIArrowWorld:GUIArrow {

	public override void init (){
		base.init();
	}
}
