/*
 * One kind of unit of a chat donation message (ChatMessageInfo.donationData): the unit, its level and how many
 * were donated (payload.donation [{t, l, n}]).
 */
public class ChatMessageInfoDonationDataInfo
{
	public TID unit;
	public int level;
	public int amount;
}
