/*
 * Shows the main player's league name and league symbol, and refreshes both on each battle-map
 * scene load. While the village is loaded, it also refreshes whenever the player's Tournament
 * raises PropertyChanged. Start caches the child components by path and subscribes to the scene
 * manager, so Start must run before any scene-load callback arrives. The _tour field holds the one
 * Tournament currently subscribed to, which lets the handler be detached later. OnDestroy detaches
 * both subscriptions, except while the application is reloading or quitting.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUICrownCounter : MonoBehaviour
{

    /// <summary>
    /// Sprite target for the league symbol, filled from the league model's ExportName.
    /// </summary>
    private Image _image;

    private TextMeshProUGUI _text;

    /// <summary>
    /// Looked up by child path in Start; a missing child makes Find return null, and the following
    /// member access throws.
    /// </summary>
    private GameObject _notificationBadge;
    private TextMeshProUGUI _notificationBadgeText;



    /// <summary>
    /// The exact Tournament instance that has Tournament_PropertyChanged attached, or null outside
    /// the village; keeping it lets the handler be removed from that instance even if the player
    /// later holds a different one.
    /// </summary>
    private Tournament _tour;

    private void Start()
    {
        this._text = this.transform.Find("Text").gameObject.GetComponent<TextMeshProUGUI>();
        this._image = this.transform.Find("Symbol").gameObject.GetComponent<Image>();
        this._notificationBadge = this.transform.Find("RankingButton/NotificationBadge").gameObject;
        this._notificationBadgeText = this.transform.Find("RankingButton/NotificationBadge/NotificationBadgeText").GetComponent<TextMeshProUGUI>();
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += sceneloaded;
    }

    private void OnDestroy()
    {
        // When the application is reloading or quitting, cleanup is skipped entirely, so the
        // singletons are not touched.
        if (GameApplication.reLoading || GameApplication.quitting) return;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= sceneloaded;
        if (_tour != null)
        {
            _tour.PropertyChanged -= Tournament_PropertyChanged;
        }
    }

    /// <summary>
    /// Refreshes both visuals first in every scene; only then does it move the Tournament
    /// subscription. Removing the old handler before adding the new one stops repeated village
    /// loads from attaching it twice.
    /// </summary>
    virtual protected void sceneloaded(GameScene gameScene)
    {

        this.changeValue();
        this.changeLeagueImage();
        this.updateNotificationBadge();
        if (gameScene.isVillage())
        {
            if (_tour != null)
            {
                _tour.PropertyChanged -= Tournament_PropertyChanged;
            }
            _tour = Singleton<DataPersistent>.Instance.getMainPlayer().Tournament;
            _tour.PropertyChanged += Tournament_PropertyChanged;
        }
        else
        {
            // Outside the village the subscription is dropped and _tour cleared, so Tournament
            // changes stop refreshing the counter there.
            if (_tour != null)
            {
                _tour.PropertyChanged -= Tournament_PropertyChanged;
                _tour = null;
            }
        }
    }

    /// <summary>
    /// Any property change triggers a full refresh; e.PropertyName is not inspected.
    /// </summary>
    private void Tournament_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        this.changeValue();
        this.changeLeagueImage();
    }

    /// <summary>
    /// Finds the league model from the player's league TID and league level; when no model matches,
    /// the label keeps its previous text.
    /// </summary>
    private void changeValue()
    {
        TID league = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeague();
        int leagueLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeagueLevel();

        LeaguesModel model = BaseModel<LeaguesModel>.getByTID(league, leagueLevel);

        if (model != null)
        {
            this._text.text = TextModel.findByNameAndReplaceLbs(model.LeagueName);
        }

    }

    /// <summary>
    /// Repeats the same model lookup as changeValue, but for the sprite; with no matching model the
    /// current sprite stays.
    /// </summary>
    private void changeLeagueImage()
    {
        TID league = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeague();
        int leagueLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeagueLevel();

        LeaguesModel model = BaseModel<LeaguesModel>.getByTID(league, leagueLevel);
        if (model != null)
        {
            _image.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(model.ExportName);
        }
    }

    public void updateNotificationBadge()
    {
        int badgeCount = 0;
    }

    public void clickInInfo()
    {
        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.LeagueDialog, null);
    }

    public void clickInRankingButton()
    {
        // Clicks are ignored during the tutorial, so the rank dialog cannot open then.
        if (SingletonMono<GameInfo>.Instance.playingTutorial)
        {
            return;
        }
        var t = Singleton<DataPersistent>.Instance.getMainPlayer().Tournament;
        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.RankDialog, null);
    }


}
