/*
 * Shows the result of the player's most recently finished tournament: score, placing, gem reward,
 * and whether the player moved up, moved down or stayed in the league. It treats History[0] as
 * that tournament and reads the reward from the league that was played. The title and icon,
 * however, come from the league the player is in now. getPromotedStatus compares the two leagues
 * to choose the green arrow, the red arrow or the equal text.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TournamentFinishDialog : GUIDialogContent
{
    public TextMeshProUGUI CrownsText;

    public TextMeshProUGUI PositionText;

    public TextMeshProUGUI RewardText;

    public TextMeshProUGUI PromotedText;

    public TextMeshProUGUI LeagueTitleText;

    public TextMeshProUGUI EqualLeagueText;

    public Image ArrowImage;

    public Image LeagueIconImage;

    protected override void updateData()
    {
        Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
        TID tid = player.getPlayerInfo().getLeague();
        int level = player.getPlayerInfo().getLeagueLevel();
        // The current league, used only for the title and icon.
        LeaguesModel playerLeague = BaseModel<LeaguesModel>.getByTID(tid, level);

        Tournament tournament = player.Tournament;
        // History must hold at least one entry; index 0 is taken as the tournament just finished.
        TournamentData lastResult = tournament.History[0];

        TID finishedTid = lastResult.LeagueTid;
        int finishedLevel = lastResult.LeagueLevel;
        // The league the tournament was played in; its reward table decides the gems.
        LeaguesModel leagueLastPlayed = BaseModel<LeaguesModel>.getByTID(finishedTid, finishedLevel);

        int position = lastResult.Position;
        int score = lastResult.Score;
        int promotedStatus = getPromotedStatus(player);

        // Only the first three places earn gems. Any other position leaves 0, which is shown as a
        // dash.
        int rewardGems = 0;
        switch (position)
        {
            case (int) TournamentFinishedPosition.FIRST:
                rewardGems = leagueLastPlayed.TournamentGemsRewardFirst;
                break;
            case (int)TournamentFinishedPosition.SECOND:
                rewardGems = leagueLastPlayed.TournamentGemsRewardSecond;
                break;
            case (int)TournamentFinishedPosition.THIRD:
                rewardGems = leagueLastPlayed.TournamentGemsRewardThird;
                break;
        }        

        CrownsText.text = score.ToString();
        RewardText.text = rewardGems == 0 ? "-" : rewardGems.ToString();
        // Position is zero-based, so 0 is shown as "#1".
        PositionText.text = "#" + (position + 1);

        LeagueTitleText.text = TextModel.findByNameAndReplaceLbs(playerLeague.LeagueName);
        LeagueIconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(playerLeague.ExportName);

        if (promotedStatus == 0)
        {
            ArrowImage.enabled = false;
            EqualLeagueText.enabled = true;
            PromotedText.color = Color.white;
            PromotedText.text = TextModel.findByNameAndReplaceLbs(TID.TOURNAMENT_FINISH_NOTIFICATION_REMAINED);
        }
        else
        {
            ArrowImage.enabled = true;
            EqualLeagueText.enabled = false;

            if (promotedStatus == 1)
            {
                ArrowImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_green_arrow");
                PromotedText.text = TextModel.findByNameAndReplaceLbs(TID.TOURNAMENT_FINISH_NOTIFICATION_PROMOTED);
                PromotedText.color = Color.green;
            }
            else
            {
                ArrowImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_red_arrow");
                PromotedText.text = TextModel.findByNameAndReplaceLbs(TID.TOURNAMENT_FINISH_NOTIFICATION_DEMOTED);
                PromotedText.color = Color.red;
            }
        }

        IEffectSys sys = Locator.getEffectSys();
        sys.playEffect("Finish Tournament Screen");
    }

    /// <summary>
    /// Returns 1 for promoted, -1 for demoted and 0 for staying. Within the same league TID the
    /// levels decide, so level 3 now against level 2 played gives 1. Across different TIDs the
    /// numeric TID values are compared, so a higher TID counts as a higher league, and a change of
    /// TID never returns 0.
    /// </summary>
    private int getPromotedStatus(Player player)
    {
        TID tid = player.getPlayerInfo().getLeague();
        int level = player.getPlayerInfo().getLeagueLevel();

        Tournament tournament = player.Tournament;
        TournamentData lastResult = tournament.History[0];
        TID finishedTid = lastResult.LeagueTid;
        int finishedLevel = lastResult.LeagueLevel;

        int promotedStatus = 0;
        if (tid == finishedTid)
        {
            if (level > finishedLevel)
            {
                promotedStatus = 1;
            }
            else if (level < finishedLevel)
            {
                promotedStatus = -1;
            }
        }
        else if ((int)tid > (int)finishedTid)
        {
            promotedStatus = 1;
        }
        else
        {
            promotedStatus = -1;
        }

        return promotedStatus;
    }

    public void ClickInLeagueInfoButton()
    {
        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.LeagueDialog);
    }

    public void ClickInOkButton()
    {
        SingletonMono<GUIManager>.Instance.hideAllDialogs();
    }

    public void ClickInViewDetailsButton()
    {
        SingletonMono<GUIManager>.Instance.ClickInViewDetailsButtonDelayed();
    }
}
