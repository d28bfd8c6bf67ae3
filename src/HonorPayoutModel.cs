/// <summary>
/// Finds the payout row whose inclusive RankFrom to RankTo range holds the rank. The rows are
/// scanned in table order, so the first match wins, and an unmatched rank gets the last row.
/// </summary>
[System.Serializable]
public class HonorPayoutModel : BaseModel<HonorPayoutModel> {
	
	public string Name;
	public int RankFrom;
	public int RankTo;
	public int HonorPayout;
	public int ClanHonorPayout;
	public int ClanIndividualHonorPayout;

	public static HonorPayoutModel getHonorPayout(int rank) {
		HonorPayoutModel[] honorPayouts = HonorPayoutModel.getAllExcelRows();
		for (int i=0; i< honorPayouts.Length; i++) {
			if (rank >= honorPayouts[i].RankFrom && rank <= honorPayouts[i].RankTo) {
				return honorPayouts[i];
			}
		}
		return honorPayouts[honorPayouts.Length-1];
	}
}
