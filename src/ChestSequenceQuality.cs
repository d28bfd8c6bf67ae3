/*
 * The quality of a chest taken from the chest sequence: NO_BONUS reads the sequence's DailyChest
 * column (no quest bonus). The daily star chest is that chest, and its value is also the highest
 * quality the chests controller holds (one chest).
 */
public enum ChestSequenceQuality
{
	NO_BONUS = 0,
	dailyChest = NO_BONUS
}
