/// <summary>
/// Dialog page that hands itself to its counter and board views on init, opens both when its data
/// is updated, and closes both on hide so they drop their event subscriptions.
/// </summary>
public class DailyQuestDialog : GUIDialogContent
{
    public DailyQuestCounterView DailyQuestCounterView;
    public DailyQuestBoardView DailyQuestBoardView;

    protected override void init()
    {
        base.init();

        DailyQuestCounterView.Init(this);
        DailyQuestBoardView.Init(this);
    }

    protected override void updateData()
    {
        base.updateData();

        DailyQuestCounterView.Open();
        DailyQuestBoardView.Open();
    }

    public override void hide()
    {
        base.hide();

        DailyQuestCounterView.Close();
        DailyQuestBoardView.Close();
    }
}
