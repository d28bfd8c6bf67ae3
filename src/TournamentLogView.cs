/*
 * Lists a tournament's history as rows under a scroll view's content. Init stores the tab and the
 * tournament and must run before Open. Open rebuilds the rows: it reuses existing child rows,
 * creates more from the prefab when needed and hides leftovers. Each row gets this view as its
 * parent and its index, which ViewDetails maps back to the history entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TournamentLogView : MonoBehaviour
{
    public GameObject TournamentRegisterLogViewPrefab;
    public ScrollRect ScrollRect;
    public GUIRankTabTournament _parent;

    private RectTransform _rect;
    private Tournament _tournament;

    public void Init(GUIRankTabTournament tabTournament, Tournament tournament)
    {
        _rect = GetComponent<RectTransform>();
        _parent = tabTournament;
        _tournament = tournament;
    }

    public void Close()
    {
        enabled = false;
    }

    public void Open()
    {
        UpdateRegisters();
    }

    private void UpdateRegisters()
    {
        RectTransform content = ScrollRect.content;

        List<TournamentData> tournamentDatas = _tournament.History;
        int childCount = content.childCount;

        int i = 0;
        for (; i < tournamentDatas.Count; i++)
        {
            TournamentRegisterLogView tournamentRegisterLogView = null;

            // get tournament
            TournamentData data = tournamentDatas[i];

            // Existing children are reused first, e.g. with 5 entries and 3 children, rows 0-2 are
            // reused and rows 3-4 are created.
            if (i < childCount)
            {
                tournamentRegisterLogView = content.GetChild(i).GetComponent<TournamentRegisterLogView>();
                tournamentRegisterLogView.gameObject.SetActive(true);
            }
            else
            {
                GameObject gameObject = Instantiate(TournamentRegisterLogViewPrefab, content);
                // New rows get unit local scale whatever the parent's scale.
                gameObject.transform.localScale = new Vector3(1, 1, 1);
                tournamentRegisterLogView = gameObject.GetComponent<TournamentRegisterLogView>();
            }

            // refresh
            tournamentRegisterLogView.Parent = this;
            var leaguesModels = BaseModel<LeaguesModel>.getByTID(data.LeagueTid, data.LeagueLevel);
            tournamentRegisterLogView.Refresh(i, data.Position, data.CompleteCt, data.Score, -1, data.PromotionDemotionEnabled, leaguesModels);
        }

        // Children beyond the history count, e.g. child 2 when only 2 entries remain, are hidden
        // rather than destroyed.
        for (; i < childCount; i++)
        {
            content.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void ViewDetails(int pos)
    {
        var tournament = _tournament.History[pos];
        _parent.ViewTournamentDetails(tournament);
    }
}
