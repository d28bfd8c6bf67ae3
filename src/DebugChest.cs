/*
 * Builds a sorted debug list of the cards a chest could give. updatePriorities asks the main
 * player's chest card system for every possible item in the current league, grouped by quality
 * key, and turns each entry into a DebugChestInfo with its name, probability, quality and
 * remaining count. It then sorts them by quality and probability. The research and chest-open
 * handlers each just rerun it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DebugChestInfo
{
    public string Name;
    public float priority;
    public int remaining;
    public string quality;

    public DebugChestInfo(string Name, float elementPriority, string quality, int remaining)
    {
        this.Name = Name;
        this.priority = elementPriority;
        this.quality = quality;
        this.remaining = remaining;
    }

}

public class DebugChest : MonoBehaviour
{
    public int numberTimes;
    public ChestProperties _chest;
    [Header("Cards Priorities")]
    public List<DebugChestInfo> _cardsPriorities;

    // Use this for initialization
    public void Start()
    {
        // Removing before adding keeps a single subscription even if Start runs more than once on
        // this instance.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= OnBattleMapSceneWasLoaded;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += OnBattleMapSceneWasLoaded;
       
    }

    void OnBattleMapSceneWasLoaded(GameScene newScene)
    {
        if (GUIDebugMenu.debugTesting)
            return;

    }

    void onResearchFinish()
    {
        updatePriorities();
    }

    void onResearchStart(TID tid, TimePlanner time)
    {
        
        updatePriorities();
    }

    void onOpenChest(ChestProperties chestProperties)
    {
    
        updatePriorities();
    }


    /// <summary>
    /// Common sorts first, then Rare, Epic and Legendary, and higher priority first within one
    /// quality. For example, Rare against Epic returns -1, and 0.3 against 0.1 in the same quality
    /// also returns -1. Any other quality string sorts after these four, and two different unknown
    /// qualities compare as equal.
    /// </summary>
    int sortByQualityAndPriority(DebugChestInfo ch1, DebugChestInfo ch2)
    {
        if (ch1.quality == ch2.quality)
        {
            if (ch1.priority > ch2.priority) return -1;
            if (ch1.priority < ch2.priority) return +1;

            return 0;
        }
        else
        {
            if (ch1.quality== "Common" && ch2.quality!= "Common") return -1;
            if (ch1.quality != "Common" && ch2.quality== "Common") return +1;

            if (ch1.quality== "Rare" && ch2.quality!= "Rare") return -1;
            if (ch1.quality !="Rare" && ch2.quality == "Rare") return +1;

            if (ch1.quality == "Epic" && ch2.quality != "Epic") return -1;
            if (ch1.quality!="Epic" && ch2.quality == "Epic") return +1;

            if (ch1.quality == "Legendary" && ch2.quality != "Legendary") return -1;
            if (ch1.quality != "Legendary" && ch2.quality == "Legendary") return +1;
        }
        return 0;
    }

    void updatePriorities()
    {
        LeaguesModel currentLeague = Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().getCurrent();
        Dictionary<string, List<ChestPropertiesCardsAndRemaining>> itemsForPriorities = Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().calculateCardsAllPosiblesItems(currentLeague);


        //collect the information in a list including the original name and the current priority 
        this._cardsPriorities = new List<DebugChestInfo>();

        foreach (KeyValuePair<string, List<ChestPropertiesCardsAndRemaining>> elements in itemsForPriorities)
        {
            List<ChestPropertiesCardsAndRemaining> list = elements.Value;
            // A quality key with a null list adds no entries.
            if (list == null)
            {
                continue;
            }

            for (int i = 0; i < list.Count; i++)
            {
                ChestPropertiesCardsAndRemaining chestExtra = list[i];

                this._cardsPriorities.Add(new DebugChestInfo(chestExtra.commonModel.getName(), chestExtra.probability,elements.Key, chestExtra.remainingCards));
            }

          
        }

        // The list is rebuilt on each call, so entries from earlier calls never pile up before
        // this sort.
        _cardsPriorities.Sort(sortByQualityAndPriority);

    }
}
