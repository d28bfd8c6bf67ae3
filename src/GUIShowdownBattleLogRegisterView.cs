/*
 * Fills one battle log row from a ShowdownBattleLog and keeps it current by listening to that
 * log's PropertyChanged event. Init moves the subscription from any earlier log to the new one and
 * refreshes. Refresh writes names, levels, destruction percent and elapsed time, toggles the
 * expired label against the replay button, sets the star images and tints rows that involve the
 * main player. Close drops the replay listeners and the subscription.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GUIShowdownBattleLogRegisterView : MonoBehaviour
{
    public TextMeshProUGUI AttackerNameText;
    public TextMeshProUGUI AttakerLevelText;
    public TextMeshProUGUI DefenderNameText;
    public TextMeshProUGUI DefenderLevelText;
    public TextMeshProUGUI DestroyedText;
    public TextMeshProUGUI CompletionTimeText;
    public TextMeshProUGUI ExpiredText;
    public Button ReplayButton;
    public Image BackgroundImage;
    public Transform AttackerStars;
    public Transform DefenderStars;

    ShowdownBattleLog _showdownBattleLog;

    public void Init(ShowdownBattleLog showdownBattleLog)
    {
        // Rows are reused for other logs, so the old subscription is removed first; otherwise
        // changes to a log no longer shown would still overwrite this row.
        if (_showdownBattleLog != null)
            _showdownBattleLog.PropertyChanged -= ShowdownBattleLog_PropertyChanged;
        _showdownBattleLog = showdownBattleLog;
        _showdownBattleLog.PropertyChanged += ShowdownBattleLog_PropertyChanged;


        Refresh();
    }

    private void ShowdownBattleLog_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        Refresh();
    }

    private void Refresh()
    {
        var showdownLog = _showdownBattleLog.Data;
        AttackerNameText.text = showdownLog.AttackerName;
        AttakerLevelText.text = showdownLog.AttakerLevel.ToString();
        DefenderNameText.text = showdownLog.DefenderName;
        DefenderLevelText.text = showdownLog.DefenderLevel.ToString();
        DestroyedText.text = showdownLog.Destroyed.ToString() + "%";

        // For a time already past, remainingTimeSec is negative, so negating it gives seconds
        // elapsed: a battle 90 seconds ago yields -90, and 90 is formatted with " Ago" appended.
        CompletionTimeText.text = TimeUtils.getTimeString(
            -SingletonMono<GlobalTimePlanner>.Instance.
            remainingTimeSec(showdownLog.CompletionTime),
            false, 2) + " Ago";

        var expired = SingletonMono<GlobalTimePlanner>.Instance.isComplete(showdownLog.ExpireTime);
        ExpiredText.enabled = expired;
        ReplayButton.gameObject.SetActive(!expired);

        // Listeners are cleared before any are added, so repeated refreshes never stack more than
        // one replay handler.
        ReplayButton.onClick.RemoveAllListeners();
        if (!expired)
        {
            ReplayButton.onClick.AddListener(_showdownBattleLog.ClickInReplay);
        }

        var stars = showdownLog.Stars;

        var childCount = AttackerStars.childCount;

        // Attacker stars light the first `stars` images: with 2 stars and 3 children, images 0 and
        // 1 are on and image 2 is off.
        for (int i = 0; i < childCount; i++)
        {
            Transform star = AttackerStars.GetChild(i);
            var active = i < stars;
            star.GetChild(0).GetComponent<Image>().enabled = active;
        }

        childCount = DefenderStars.childCount;

        // Defender stars use the inverse test: with 2 stars and 3 children, only image 2 is
        // enabled.
        for (int i = 0; i < childCount; i++)
        {
            Transform star = DefenderStars.GetChild(i);
            var active = i < stars;
            star.GetChild(0).GetComponent<Image>().enabled = !active;
        }


        string mainPlayerId = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();

        // A row is greyed (0.65 on each colour channel) when the main player is the attacker or
        // the defender; any other row is white.
        bool isMainPlayer = showdownLog.AttackerId == mainPlayerId
            || showdownLog.DefenderId == mainPlayerId;

        if (isMainPlayer)
        {
            BackgroundImage.color = new UnityEngine.Color(0.65f, 0.65f, 0.65f, 1);
        }
        else
        {
            BackgroundImage.color = Color.white;
        }
    }

    public void Close()
    {
        ReplayButton.onClick.RemoveAllListeners();
        _showdownBattleLog.PropertyChanged -= ShowdownBattleLog_PropertyChanged;
    }
}
