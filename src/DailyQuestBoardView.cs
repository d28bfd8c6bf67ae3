/*
 * Binds each daily quest register of the main player to the view at the same index on open, and
 * releases every view on close.
 */
using UnityEngine;

public class DailyQuestBoardView : MonoBehaviour
{
    public QuestRegisterView[] QuestRegisterViews;

    private DailyQuestDialog _parent;

    public void Init(DailyQuestDialog parent)
    {
        _parent = parent;
    }

    public void Open()
    {
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        QuestRegister[] questRegisters = player.DailyQuests.QuestRegisters;
        // Register i goes to view i, so there must be at least as many views as registers.
        for (int i = 0; i < questRegisters.Length; ++i)
        {
            QuestRegister questRegister = questRegisters[i];
            QuestRegisterViews[i].Init(questRegister);
        }
    }

    public void Close()
    {
        for (int i = 0; i < QuestRegisterViews.Length; ++i)
        {
            QuestRegisterViews[i].Close();
        }
    }
}
