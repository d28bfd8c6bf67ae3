/*
 * Declares a class that only inherits SingletonMono and adds no members.
 */
using UnityEngine;

public class BattleStatsDebug : SingletonMono<BattleStatsDebug> {

}
