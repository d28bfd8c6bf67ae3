/*
 * Shows the player's achievements in a recycled scroll list and handles claiming their rewards.
 * init finds the points label and the scroll, and hands this dialog to each pooled row element.
 * updateData then reads the main player's achievement system, refreshes the point total and
 * rebuilds the ordered list, and the scroll asks updateScroll to fill a row for a given index from
 * that list. A claim stores the chosen achievement in _data, may pass through a storage-space
 * confirmation, and ends in callClaimAchievement, which claims it and rebuilds everything.
 */
using EvtaDor.Framework;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using System.Xml.Serialization;

public class GUIAchievementDialog : GUIDialogContent
{
    TextMeshProUGUI _achievementAmount;
    /// <summary>
    /// Rows backing the scroll: finished achievements first, then unfinished ones, each group in
    /// descending priority. updateContentList rebuilds it and updateScroll indexes into it.
    /// </summary>
    List<AchievementInfo> _listAchievements;
    UIInfiniteScroll _scroll;
    AchievementSys _achievementSys;

    /// <summary>
    /// Achievement picked in clickInClaim. It is kept here so callClaimAchievement can still reach
    /// it when it runs later as the confirmation dialog's accept callback.
    /// </summary>
    AchievementInfo _data;
    protected override void init()
    {
        base.init();
        _achievementAmount = gameObject.transform.Find("Top/Bar/Text").GetComponent<TextMeshProUGUI>();
        _scroll = gameObject.transform.Find("Bot/Scroll").GetComponent<UIInfiniteScroll>();
        initElements();
    }

    private void initElements()
    {
        // Each child of the scroll content is a reusable row, and passing this dialog lets the row
        // call back into it.
        foreach (Transform child in _scroll.content)
        {
            child.GetComponent<GUIAchievementElement>().init(this);
        }
    }

    protected override void updateData()
    {
        _achievementSys = DataPersistent.Instance.getMainPlayer().getAchievementSys();
        updateAchievementPoints();
        updateContentList();
    }

    private void updateAchievementPoints()
    {
        int amount = _achievementSys.getAchievementsPoints();
        _achievementAmount.text = amount.ToString();
    }

    public void updateContentList()
    {
        var goals = _achievementSys.getAllAchivementsInProgress();
        List<AchievementInfo> finalized = new List<AchievementInfo>();
        List<AchievementInfo> hold = new List<AchievementInfo>();
        foreach (var row in goals)
        {
            // Each entry's list is walked backwards and split by isFinish, so finished
            // achievements end up ahead of unfinished ones in the final list.
            for (int i = row.Value.Count - 1; i >= 0; i--)
            {
                if (row.Value[i].isFinish())
                {
                    finalized.Add(row.Value[i]);
                } else
                {
                    hold.Add(row.Value[i]);
                }
            }
        }
        // Each group is sorted on its own, so priority only orders items within a group. List.Sort
        // is not stable, so equal priorities can come out in any order.
        finalized.Sort(sortAchievementByPriority);
        hold.Sort(sortAchievementByPriority);

        _listAchievements = new List<AchievementInfo>();
        _listAchievements.AddRange(finalized);
        _listAchievements.AddRange(hold);
        int count = _listAchievements.Count;
        _scroll.SetNumElements(count);
        _scroll.moveTop(Vector2.zero);
    }

    /// <summary>
    /// Returns -1 when ach1 has the higher Priority, which gives descending order: priorities 2 and
    /// 5 sort as 5, 2.
    /// </summary>
    private int sortAchievementByPriority(AchievementInfo ach1, AchievementInfo ach2)
    {
        if (ach1.model.Priority > ach2.model.Priority)
            return -1;
        if (ach1.model.Priority < ach2.model.Priority)
            return 1;
        return 0;
    }

    public void updateScroll(GameObject toUpdate, int pos)
    {
        // Pooled rows past the end of the list are hidden rather than removed. The activeSelf
        // checks skip SetActive calls that would change nothing.
        if (pos >= _listAchievements.Count)
        {
            if (toUpdate.activeSelf)
                toUpdate.SetActive(false);
        }
        else
        {
            if (!toUpdate.activeSelf)
                toUpdate.SetActive(true);
            toUpdate.GetComponent<GUIAchievementElement>().updateData(_listAchievements[pos]);
        }
    }

    public void clickInClaim(AchievementInfo data)
    {
        _data = data;
        // Only achievements of Type "Daily" are checked for empty gold and stone storage; every
        // other type is claimed at once.
        if (data.model.Type != "Daily")
        {
            callClaimAchievement();
        }
        else
        {
            var goldReward = data.getGoldReward();
            var stonesReward = data.getStoneReward();
            if (Requirements.Instance.haveEnoughEmptyResource(EResource.GOLD, goldReward)  &&
                Requirements.Instance.haveEnoughEmptyResource(EResource.STONES, stonesReward))
            {
                callClaimAchievement();
            } else
            {
                openNotEnoughEmptyStorageConfirmationDialog();
            }
        }
    }

    private void openNotEnoughEmptyStorageConfirmationDialog()
    {
        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.headerText = TID.TID_CONFIRMATION_SELECT_REWARD_CANNOT_STORAGE_HEADER;
        info.mainText = TID.TID_CONFIRMATION_SELECT_REWARD_CANNOT_STORAGE;

        // Accepting the dialog still claims the achievement even though the storage check failed.
        info.acceptMethod = callClaimAchievement;
        info.oneButton = false;
        BothGUIManager.Instance.showConfirmationDialog(info);
    }

    private void callClaimAchievement()
    {
        // Claims the stored _data, then updateData re-reads the points and rebuilds the list so
        // the row reflects the claim.
        Locator.getEffectSys().playEffect("Open treasure Box", null, false);
        DataPersistent.Instance.getMainPlayer().getAchievementSys().claimAchievement(_data, true);
        updateData();
    }
}
