/*
 * One row of the battle log list. init caches the owning dialog and child components, and
 * updateData fills them from a replay log and leaves the row unhighlighted. clickInElement passes
 * the row to the dialog, which switches the highlight through setSelected.
 */
using Prot2D.Replay;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleLogElement : MonoBehaviour
{
    private GUIBattleLogDialog _parent;
    private IShortReplayLog _log;
    private Image _selection;
    private Image _backGround;
    private TextMeshProUGUI _playerName;
    private TextMeshProUGUI _battleResult;
    private TextMeshProUGUI _time;
    private Image[] _starts;
    private TextMeshProUGUI _goldAmount;

    /// <summary>
    /// Must run before updateData, which writes into these cached components. The root Image serves
    /// as the selection highlight.
    /// </summary>
    public void init(GUIBattleLogDialog parent)
    {
        _parent = parent;
        _selection = GetComponent<Image>();
        _backGround = transform.Find("Containt/Background").GetComponent<Image>();
        _playerName = transform.Find("Containt/PlayerNameText").GetComponent<TextMeshProUGUI>();
        _battleResult = transform.Find("Containt/BattleResult").GetComponent<TextMeshProUGUI>();
        _time = transform.Find("Containt/Time").GetComponent<TextMeshProUGUI>();
        _starts = new Image[3];
        _starts[0] = transform.Find("Containt/Stars/Stars01").GetComponent<Image>();
        _starts[1] = transform.Find("Containt/Stars/Stars02").GetComponent<Image>();
        _starts[2] = transform.Find("Containt/Stars/Stars03").GetComponent<Image>();

        _goldAmount = transform.Find("Containt/GoldAmount").GetComponent<TextMeshProUGUI>();
    }

    public void updateData(IShortReplayLog log)
    {
        _log = log;
        string backgroundName = null;
        // The background sprite and the result text both follow the victory flag.
        if (_log.isVictory())
        {
            backgroundName = "gui_green_replay_back";
            _battleResult.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_VICTORY);
        }
        else
        {
            backgroundName = "gui_red_replay_back";
            _battleResult.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_DEFEAT);
        }
        _backGround.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(backgroundName);

        // Names the opponent, using the same rule as the dialog's detail panel.
        if (!log.isAttackReplay())
        {
            _playerName.text = log.getAttackerName();
        }
        else
        {
            _playerName.text = log.getDefenderName();
        }
        updateTimeAgo();
        _goldAmount.text = _log.getGold().ToString();
        // Shows one star per threshold: 1 star shows only the first.
        _starts[0].gameObject.SetActive(log.getStars() > 0);
        _starts[1].gameObject.SetActive(log.getStars() > 1);
        _starts[2].gameObject.SetActive(log.getStars() > 2);
        // New and refreshed rows start unhighlighted; the dialog marks the selected one
        // afterwards.
        setSelected(false);
    }

    /// <summary>
    /// Formats the elapsed battle time and puts it in place of the "&lt;current&gt;" placeholder of
    /// the localized text. The dialog calls this again for reused rows so the age stays current.
    /// </summary>
    public void updateTimeAgo()
    {
        string textTime = TimeUtils.getTimeString(_log.getBattleTimeAgo(), false, 2);
        KeyValuePair<string, string> kv = new KeyValuePair<string, string>("<current>", textTime);
        _time.text = TextModel.findByNameAndReplaceLbs(TID.TID_BATTLE_LOG_TIME_AGO, new KeyValuePair<string, string>[] { kv });
    }

    public IShortReplayLog getLog()
    {
        return _log;
    }

    public void clickInElement()
    {
        if (_parent != null)
        {
            _parent.clickInReplayElement(this);
        }
    }

    /// <summary>
    /// Deselecting makes the highlight Color.clear, leaving the Image in place but invisible.
    /// </summary>
    public void setSelected(bool selected)
    {
        if (selected)
        {
            _selection.color = Color.white;
        }
        else
        {
            _selection.color = Color.clear;
        }
    }
}
