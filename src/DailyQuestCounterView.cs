/*
 * Shows the main player's daily quest counter: the gem reward, claimed-of-max progress as text and
 * as a bar, and a claim button only when the counter is full. Open draws once and subscribes to
 * the counter's change events, so every later change redraws. Close removes that subscription, so
 * each Open should be paired with a Close.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DailyQuestCounterView : MonoBehaviour
{
    public TextMeshProUGUI GemsRewardText;
    public TextMeshProUGUI QuestBarFillerText;
    public Image QuestBarFillerImage;
    public Button ClaimButton;

    private DailyQuestDialog _parent;

    public void Init(DailyQuestDialog parent)
    {
        _parent = parent;
    }

    public void Open()
    {
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        QuestCounter questCounter = player.DailyQuests.QuestCounter;
        Refresh();

        questCounter.PropertyChanged += DailyQuestCounter_PropertyChanged;
    }


    private void DailyQuestCounter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        Refresh();
    }

    private void Refresh()
    {
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        QuestCounter questCounter = player.DailyQuests.QuestCounter;

        GemsRewardText.text = questCounter.GemsReward.ToString();
        QuestBarFillerText.text = questCounter.CurrentQuestsClaimed + "/" + questCounter.MaxQuests;
        // Float division gives the bar fraction, e.g. 3 claimed of 5 gives 0.6.
        QuestBarFillerImage.fillAmount = questCounter.CurrentQuestsClaimed / (float)questCounter.MaxQuests;

        ClaimButton.gameObject.SetActive(questCounter.IsFull);
        if (questCounter.IsFull)
        {
            // Listeners are cleared before adding, so repeated refreshes while full leave a single
            // claim handler.
            ClaimButton.onClick.RemoveAllListeners();
            ClaimButton.onClick.AddListener(questCounter.ClaimReward);
        }
    }

    public void Close()
    {
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        QuestCounter questCounter = player.DailyQuests.QuestCounter;

        questCounter.PropertyChanged -= DailyQuestCounter_PropertyChanged;
    }
}
