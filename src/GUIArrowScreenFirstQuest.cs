/*
 * Adds nothing to GUIArrow; init simply runs the base initialisation.
 */
using UnityEngine;

public class GUIArrowScreenFirstQuest:GUIArrow {
	
	public override void init (){
		base.init();
	}
}
