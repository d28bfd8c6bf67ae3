/// <summary>
/// Looks up the gold reward row named after the node level's number, at level 1, and returns zero
/// when no row exists.
/// </summary>
[System.Serializable]
public class GoldPerStarPveModel : BaseModel<GoldPerStarPveModel> {
	public string Name;
	public int Reward;

	public static int getGold(int nodeLevel, int star) {
		GoldPerStarPveModel goldModel = BaseModel<GoldPerStarPveModel>.FindByName(nodeLevel.ToString(), 1);
		if (goldModel != null) {
			return goldModel.Reward;
		}

		return 0; // Gold not set (no reward).
	}
}
