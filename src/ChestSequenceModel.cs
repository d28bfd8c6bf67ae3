/*
 * Holds a row's daily chest and quest settings, and classifies its quest by exact, case-sensitive
 * string matches on the element type and category columns.
 */
using UnityEngine;

[System.Serializable]
public class ChestSequenceModel : BaseModel<ChestSequenceModel>
{
    public string Name;
    public string DailyChest;
    public string QuestQuality;
    public string QuestCategory;
    public string QuestElemType;

    /// <summary>
    /// Expected values of QuestCategory; any other value makes every category check false.
    /// </summary>
    public const string QUEST_CATEGORY_AvailableElem = "AvailableElem";
    public const string QUEST_CATEGORY_UnAvailableElem = "UnAvailableElem";
    public const string QUEST_CATEGORY_AvailableUnused = "AvailableUnused";

    /// <summary>
    /// Element types are literal strings; any other value, including null, makes all three checks
    /// false.
    /// </summary>
    public bool isQuestElemHero()
    {
        return QuestElemType == "Hero";
    }

    public bool isQuestElemUnit()
    {
        return QuestElemType == "Unit";
    }

    public bool isQuestElemSpell()
    {
        return QuestElemType == "Spell";
    }

    public bool isQuestCategoryAvailableElem()
    {
        return QuestCategory == QUEST_CATEGORY_AvailableElem;
    }

    public bool isQuestCategoryUnAvailableElem()
    {
        return QuestCategory == QUEST_CATEGORY_UnAvailableElem;
    }

    public bool isQuestCategoryAvailableUnused()
    {
        return QuestCategory == QUEST_CATEGORY_AvailableUnused;
    }

    /// <summary>
    /// True only for the AvailableUnused category; the other two categories give false.
    /// </summary>
    public bool takeAccountElementsOfLastBattles()
    {
        return isQuestCategoryAvailableUnused();
    }
}
