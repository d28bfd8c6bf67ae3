/*
 * Battle map entity subtype that adds no state or behaviour.
 */
using UnityEngine;


public class SupportArmyFlag : BattleMapGameEntity
{
	public SupportArmyFlag() {}
}
