/*
 * Holds shared game settings as a SingletonMono: the selected language and whether the tutorial is
 * playing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameInfo : SingletonMono<GameInfo>
{
    public enum Language
    {
        EN,
        FR,
        DE,
        ES,
        IT,
        NL,
        NO,
        PT,
        TR
    }
    [HideInInspector]
    public bool playingTutorial = false;
    [HideInInspector]
    public Language gameLanguage;
}
