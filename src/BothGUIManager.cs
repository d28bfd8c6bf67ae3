/*
 * Central singleton for shared GUI pieces: on Awake it builds the alert-message prefab pool and
 * calls init on the configured elements, while the alert manager, confirmation dialog and extra
 * GUI elements are handed in later through the setters and addGUIElement. When the
 * scene-transition clouds finish opening it drains queued "GUIMsgIn" telegrams into alert
 * messages, and when they close it clears every alert. A confirmation request that arrives while
 * the dialog is visible waits until the dialog hides. Named lookups return either a fixed
 * inspector object or a registered element matched by GameObject name.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using EvtaDor.Messages;

/** Elements to control the GUI. Process and control Alert messages. **/
public class BothGUIManager : SingletonMono<BothGUIManager>
{
    [Header("Elements to Init")]
    public List<GUIElement> _elemtnsToInit;
    /// <summary>
    /// The first six values map to inspector fields in getOtherGUIByName; the others are looked up
    /// by their enum name among the registered elements.
    /// </summary>
    public enum GUIElements { GUIArrowScreenSpellHouse, GUIArrowWorld, HandSpell, GUIArrowScreenFirstQuest, GUIArrowWorldResearch, GUIArrowScreenResearch, RechargeEnergyDialog, StorageFullDialog}

    [Header("Others")]
    public Transform _poolGUIContainer;

    public GameObject _prefabAlertMessages;

    /// <summary>
    /// Set only through setAlertMessages; while it is null, both showMessage overloads do nothing.
    /// </summary>
    private GUIAlertMessageManager _alertMessages;
    /// <summary>
    /// Filled by addGUIElement and searched linearly by GameObject name, so with duplicate names
    /// the earliest registered element wins.
    /// </summary>
    private List<GUIElement> _otherGui;
    private GUIConfirmationDialog _confirDialog;
    /// <summary>
    /// Holds only the latest request made while the dialog was visible; a newer request overwrites
    /// an older one.
    /// </summary>
    private GUIConfirmationDialogInfo _newData;

    [Header("Adicional elements")]
    public GameObject _arrowScreenSpellHouse;
    public GameObject _arrowScreenFirstQuest;
    public GameObject _arrowWorld;
    public GameObject _handSpell;
    public GameObject _arrowWorldResearch;
    public GameObject _arrowScreenResearch;

    [Header("Loading Img")]
    public LoadingImg _loadingImg;

    public override void Awake()
    {
        base.Awake();
        // Created before initGUIElemets so that addGUIElement works from this point on.
        _otherGui = new List<GUIElement>();
        initGUIPools();
        initGUIElemets();
    }

    void Start()
    {
        // Removed again in OnDestroy, unless the application is reloading or quitting.
        SceneManager.Instance.getTransition().getCloudsController().OnCloudsComplete += HandleOnCloudsComplete;
    }

    void HandleOnCloudsComplete(bool open)
    {
        if (open){
            MessageQueue mq = MessageQueue.Instance;
            // Every message on this channel is dequeued; only Msg_GUIBattlemapMsg telegrams are
            // shown, and others are dropped, not requeued.
            while (mq.containsMessages ("GUIMsgIn")) {
                Telegram msg = mq.dequeueMessage ("GUIMsgIn");
                if (msg.msg == MessageType.Msg_GUIBattlemapMsg) {
                    // A telegram of this type must carry a GUIMsg in extraInfo, or the cast
                    // throws.
                    GUIMsg gui = (GUIMsg) msg.extraInfo;
                    showMessage (gui.text, gui.color);
                } 
            }
        } else {
            clearAllMsgs();
        }
    }

    private void initGUIElemets(){
        // Elements are initialised from the last list entry to the first.
        for (int i = _elemtnsToInit.Count - 1; i >= 0; i--) {
            _elemtnsToInit [i].init ();
        }
    }

    private void initGUIPools(){
        PoolSystem.initGUIMessagesPrefabPool(_prefabAlertMessages, _poolGUIContainer);
    }

    public void showMessage(string text, Color color){
        if (_alertMessages != null)
        {
            _alertMessages.addMessage(text, color);
        }
    }

    /// <summary>
    /// replaceLbs holds label/value pairs and must have an even count, e.g. ("{n}", "5", "{res}",
    /// "Gold") becomes the pairs {n}→5 and {res}→Gold.
    /// </summary>
    public void showMessage(TID tidText, Color color, params string[] replaceLbs){
        if (_alertMessages != null)
        {
            // With no labels an empty array is passed, so the text lookup always gets a non-null
            // array.
            KeyValuePair<string, string>[] replace = new KeyValuePair<string, string>[0];
            if (replaceLbs.Length > 0)
            {
                replace = new KeyValuePair<string, string>[replaceLbs.Length/2];
                for (int i = 0; i < replaceLbs.Length; i += 2)
                {
                    replace[i/2] = new KeyValuePair<string, string>(replaceLbs[i], replaceLbs[i + 1]);
                }
            }
            string text = TextModel.findByNameAndReplaceLbs(tidText, replace);
            _alertMessages.addMessage(text, color);
        }
    }

    public void showConfirmationDialog(GUIConfirmationDialogInfo data){
        if (_confirDialog != null){
            if(_confirDialog.isVisible()){
                // The request is parked and replayed by showConfirmationDialogDelayed once the
                // visible dialog raises OnHide.
                _newData = data;
                _confirDialog.OnHide -= showConfirmationDialogDelayed;
                _confirDialog.OnHide += showConfirmationDialogDelayed;
                return;
            }

            _confirDialog.open(data);
        }else{
            Debug.Log("confirmation dialog disable");
        }
    }

    public void hideConfirmationDialog()
    {
        // Requires setConfirmationDialog to have been called first.
        _confirDialog.hide();
    }

    public LoadingImg getLoading()
    {
        return _loadingImg;
    }
    
    public void showConfirmationDialogDelayed(){
        // Unsubscribes before reopening so the handler runs once per hide; the dialog is hidden
        // now, so the call takes the open path.
        _confirDialog.OnHide -= showConfirmationDialogDelayed;
        showConfirmationDialog(_newData);
    }

    public void showOtherGUIByName(string name, bool show){
        for (int i = 0; i < _otherGui.Count; i++) {
            // Only the first element with a matching name is shown or hidden; an unknown name
            // changes nothing.
            if(_otherGui[i].name == name){
                if(show){
                    _otherGui[i].show(true);
                }else{
                    _otherGui[i].hide();
                }
                return;
            }
        }
    }
    //Unique Manual exceptions
    public GameObject getOtherGUIByName(GUIElements element)
    {
        switch (element)
        {
            case GUIElements.GUIArrowScreenSpellHouse: return _arrowScreenSpellHouse;
            case GUIElements.GUIArrowScreenFirstQuest: return _arrowScreenFirstQuest;
            case GUIElements.GUIArrowWorld: return _arrowWorld;
            case GUIElements.HandSpell: return _handSpell;
            case GUIElements.GUIArrowWorldResearch: return _arrowWorldResearch;
            case GUIElements.GUIArrowScreenResearch: return _arrowScreenResearch;
        }
        // Values without a dedicated field fall back to a name lookup and yield null if nothing
        // with that name is registered.
        var result = getOtherGUIByName(element.ToString());
        if (result == null) return null;
        return result.gameObject;
    }
    public GUIElement getOtherGUIByName(string name)
    {
        for (int i = 0; i < _otherGui.Count; i++)
        {
            if (_otherGui[i].name == name)
            {
                return _otherGui[i];
            }
        }
        // Null means no registered element has this GameObject name.
        return null;
    }

    public void setAlertMessages(GUIAlertMessageManager alertMessages){
        _alertMessages = alertMessages;
    }

    private void clearAllMsgs()
    {
        _alertMessages.clearAllMessages();
    }

    public GUIConfirmationDialog getConfirmationDialog(){
        return _confirDialog;
    }

    public void setConfirmationDialog(GUIConfirmationDialog confirDialog){
        _confirDialog = confirDialog;
    }

    public void addGUIElement(GUIElement element){
        _otherGui.Add(element);
    }

    void OnDestroy()
    {
        // During reload or quit the scene objects may already be gone, so unsubscribing is
        // skipped.
        if(GameApplication.reLoading ||GameApplication.quitting) return;

        if(SceneManager.Instance!=null && SceneManager.Instance.getTransition()!= null && SceneManager.Instance.getTransition().getCloudsController()!=null)
        {
            SceneManager.Instance.getTransition().getCloudsController().OnCloudsComplete -= HandleOnCloudsComplete;
        }
    }
}
