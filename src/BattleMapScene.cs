/*
 * A battle-map scene: the scene type and the id of the player whose map it shows (a replay's id for
 * a replay, "0" for the bandits' map, "" for the main player before the log-in tells the id).
 */
public class BattleMapScene : GameScene
{
	public string playerID;

	public BattleMapScene(string playerID, EScene sceneType) : base(sceneType) {
		this.playerID = playerID;
	}

	public void setPlayerID(string playerID) {
		this.playerID = playerID;
	}
}
