/*
 * Serializable tutorial step row holding a name, up to three text entries, background and side
 * flags, a character image and an effect, along with a set of fixed step-name strings.
 */
using System;

[Serializable()]
public class TutorialEventModel : BaseModel<TutorialEventModel>
{
    /// <summary>
    /// Fixed event name strings for tutorial steps, compared as exact text.
    /// </summary>
    public const string TUTORIAL_STARTING = "Tutorial Starting";
    public const string TUTORIAL_STARTING_BANDIT = "Tutorial Starting Bandit";
    public const string TUTORIAL_BUILDING_ARMY_CAMP_SHOP = "Tutorial Building Tower Shop";
    public const string TUTORIAL_BUILDING_ARMY_CAMP_PLACING = "Tutorial Building Tower Placing";
    public const string TUTORIAL_ATTACK = "Tutorial Attack";
    public const string TUTORIAL_BUILDING_ARCHER_TOWER_SHOP = "Tutorial Building Archer Tower Shop";
    public const string TUTORIAL_BUILDING_GOLD_MINE_SHOP = "Tutorial Building Gold Mine Shop";
    public const string TUTORIAL_ENTER_NAME = "Tutorial Enter Nick";
    public const string TUTORIAL_UPGRADE_TOWN_HALL = "Tutorial Upgrade Town Hall";
    public const string TUTORIAL_UPGRADE_TOWN_HALL_FINISH = "Tutorial Upgrade Town Hall Finish";
    public const string TUTORIAL_ACHIEVEMENT = "Tutorial Achievement";
    public const string TUTORIAL_FINISHING = "Tutorial Finishng";

    public string Name;
    /// <summary>
    /// Up to three text entries for the step.
    /// </summary>
    public string TutorialText1;
    public string TutorialText2;
    public string TutorialText3;
    /// <summary>
    /// Whether a background is drawn behind the step.
    /// </summary>
    public bool ShowBackground;
    public string CharacterImage;
    /// <summary>
    /// Whether the character image sits on the left side.
    /// </summary>
    public bool ShowOnLeftSide;
    public string Effect;
}
