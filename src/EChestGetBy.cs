/*
 * How the player came by a chest (ChestProperties.getBy): a chest of the normal chest sequence, a
 * quest reward, or one bought in the shop with gems or with magic dust. MagicDust is the shop's name
 * for a chest paid with magic dust and is the same value as BoughtMagicDust.
 */
public enum EChestGetBy
{
	Normal,
	Quest,
	BoughtGems,
	BoughtMagicDust,
	MagicDust = BoughtMagicDust
}
