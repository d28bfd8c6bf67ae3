/// <summary>
/// Chest sizes, as written in the ChestType column of chest_probability and the DailyChest column
/// of chest_sequence. Ascending: a better quest quality gives a bigger chest.
/// </summary>
public enum EChestSizeType
{
    Small,
    Med,
    Large,
    Fantasy
}
