/*
 * Fills the end-of-showdown dialog from the newest entry in the player's showdown history. It
 * shows stars, the position counted from one, and the gem and crown rewards for that position in
 * the bracket played. It also shows whether the player was promoted, demoted or stayed. Title and
 * icon come from the player's current bracket, which may differ from the bracket played. The
 * buttons open bracket info, hide all dialogs, or pass to the GUI manager's view-details handler.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShowdownFinishDialog : GUIDialogContent
{
    public TextMeshProUGUI StarsText;
    public TextMeshProUGUI PositionText;
    public TextMeshProUGUI GemsRewardText;
    public TextMeshProUGUI CrownsRewardText;
    public TextMeshProUGUI PromotedText;
    public TextMeshProUGUI BracketTitleText;
    public TextMeshProUGUI EqualLeagueText;
    public Image ArrowImage;
    public Image BracketIconImage;

    protected override void updateData()
    {
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        string currentBracket = player.getPlayerInfo().getBracket();
        ShowdownModel currentShowdown = BaseModel<ShowdownModel>.FindByName(currentBracket, 1);

        Showdown showdown = player.Showdown;
        // History[0] is taken as the finished showdown, so history must not be empty.
        ShowdownLog showdownLog = showdown.History[0];

        string bracket = showdownLog.Data.Bracket;
        ShowdownModel showdownBracket = BaseModel<ShowdownModel>.FindByName(bracket, 1);

        int position = showdownLog.Data.Position;
        int stars = showdownLog.Data.Stars;
        int promoted = getPromotedStatus(player);

        // Rewards use the played bracket's model, not the current one.
        int gemsReward = showdownBracket.GemsRewardAt(showdownLog.Data.Position);
        int crownsReward = showdownBracket.CrownsRewardAt(showdownLog.Data.Position);

        StarsText.text = stars.ToString();
        // A zero reward is shown as a dash.
        GemsRewardText.text = gemsReward == 0 ? "-" : gemsReward.ToString();
        CrownsRewardText.text = crownsReward == 0 ? "-" : crownsReward.ToString();
        // Position is zero-based, e.g. 0 displays as #1.
        PositionText.text = "#" + (position + 1);
        BracketTitleText.text = TextModel.findByNameAndReplaceLbs(currentShowdown.BracketName);
        BracketIconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(currentShowdown.ExportName);

        // 0 means stayed in the league, 1 promoted; any other value is treated as demoted.
        if (promoted == 0)
        {
            ArrowImage.enabled = false;
            EqualLeagueText.enabled = true;

            PromotedText.color = Color.white;
            PromotedText.text = TextModel.findByNameAndReplaceLbs(TID.SHOWDOWN_FINISH_NOTIFICATION_REMAINED);
        }
        else
        {
            ArrowImage.enabled = true;
            EqualLeagueText.enabled = false;

            if (promoted == 1)
            {
                ArrowImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_green_arrow");
                PromotedText.text = TextModel.findByNameAndReplaceLbs(TID.SHOWDOWN_FINISH_NOTIFICATION_PROMOTED);
                PromotedText.color = Color.green;
            }
            else
            {
                ArrowImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_red_arrow");
                PromotedText.text = TextModel.findByNameAndReplaceLbs(TID.SHOWDOWN_FINISH_NOTIFICATION_DEMOTED);
                PromotedText.color = Color.red;
            }
        }

        IEffectSys effSys = Locator.getEffectSys();
        effSys.playEffect("Finish Tournament Screen");
    }

    private int getPromotedStatus(Player player)
    {
        Showdown showdown = player.Showdown;
        ShowdownLog showdownLog = showdown.History[0];

        int position = showdownLog.Data.Position;

        // Uses the history entry's player count and the played bracket's model; updateData reads
        // the result as 0, 1 or other.
        return ShowdownModel.GemsPromotionStateAt(position, showdownLog.MaxPlayers, true, BaseModel<ShowdownModel>.FindByName(showdownLog.Data.Bracket));
    }

    public void ClickInLeagueInfoButton()
    {
        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ShowdownBrackets);
    }

    public void ClickInOkButton()
    {
        SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
    }

    public void ClickInViewDetailsButton()
    {
        SingletonMono<GUIManager>.Instance.ClickInViewDetailsShowdownButtonDelayed();
    }
}
