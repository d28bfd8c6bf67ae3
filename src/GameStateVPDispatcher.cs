/*
 * Holds the game-state parser version strings; GameStateVP400 writes VersionParser400 into its
 * meta node.
 */
using UnityEngine;



/*
 Protocol for Game State
*/

public class GameStateVPDispatcher {
	
	public const string VersionParser000 = "0.00";
	public const string VersionParser200 = "2.00";
	public const string VersionParser300 = "3.00";
	public const string VersionParser400 = "4.00";

}
