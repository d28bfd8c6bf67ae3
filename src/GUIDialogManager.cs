/*
 * Registers every GUIDialogContent found under the "Dialogs/Contents" child, keyed by its dialog
 * type, and maps building button types to dialog types from an inspector list. Registration runs
 * as a coroutine on the BattleMap singleton, initializing a few pages per frame until the battle
 * map scene reports it has loaded; finishInit then removes the per-frame limit. openDialog looks
 * up a page, makes it the active content of the shared GUIGenericDialog and shows it. Closing the
 * battle map hides all dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cocos2D;

public class GUIDialogManager : MonoBehaviour
{
    /// <summary>
    /// One inspector row that pairs a building button type with the dialog type it opens.
    /// </summary>
    [Serializable]
    public class GUIDialogManagerInfo
    {
        public GUIBuildingButtonsManager.TYPE_BUTTON button;
        public GUIManager.EDialogs dialog;
    }

    public GUIGenericDialog _genericDialog;

    [Header("buttons / dialogs")]
    public List<GUIDialogManagerInfo> _buttonToDialog;

    private Dictionary<GUIBuildingButtonsManager.TYPE_BUTTON, GUIManager.EDialogs> _dialogTypeByButton;
    private Dictionary<GUIManager.EDialogs, GUIDialogContent> _dialogObjByDialogType;

    /// <summary>
    /// Counts down the pages left in the current frame's batch; _initPerFrame is the batch size.
    /// </summary>
    private int _currentInitializing;
    private int _initPerFrame = 2;

    public void init()
    {
        initDialogs();

        // finishInit unsubscribes itself after the first scene load, but the closing handler stays
        // subscribed.
        SingletonMono<SceneManager>.Instance.OnBattleMapStartClosing += OnBattleMapStartClosing;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += finishInit;
    }

    private void initDialogs()
    {
        // Nothing is registered when the list is null or empty.
        if (_buttonToDialog != null && _buttonToDialog.Count > 0)
        {
            SingletonMono<BattleMap>.Instance.StartCoroutine(initDialogsCo());
        }
    }

    private IEnumerator initDialogsCo()
    {
        _currentInitializing = _initPerFrame;

        _genericDialog.init();

        _dialogObjByDialogType = new Dictionary<GUIManager.EDialogs, GUIDialogContent>();

        _dialogTypeByButton = new Dictionary<GUIBuildingButtonsManager.TYPE_BUTTON, GUIManager.EDialogs>();

        foreach (Transform child in transform.Find("Dialogs/Contents"))
        {
            GUIDialogContent dialog = child.GetComponent<GUIDialogContent>();
            if (dialog == null) continue;

            // Example: with _initPerFrame 2, the first page takes the counter to 1 with no wait,
            // and the second takes it to 0, waits one frame and resets it to 2. After finishInit
            // the counter starts at int.MaxValue and never reaches zero.
            if (--_currentInitializing <= 0)
            {
                yield return null;
                _currentInitializing = _initPerFrame;
            }
            // Dictionary.Add throws on a duplicate dialog type, which stops the coroutine at that
            // page.
            _dialogObjByDialogType.Add(dialog.getDialogType(), dialog);
            dialog.initContent(_genericDialog);
        }

        // Add likewise throws if two rows use the same button.
        for (int i = _buttonToDialog.Count - 1; i >= 0; i--)
        {
            _dialogTypeByButton.Add(_buttonToDialog[i].button, _buttonToDialog[i].dialog);
        }
    }

    private void finishInit(GameScene newScene)
    {
        // With both values at int.MaxValue, a running registration finishes without further
        // per-frame waits.
        _initPerFrame = int.MaxValue;
        _currentInitializing = int.MaxValue;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= finishInit;
    }

    public bool openDialog(GUIBuildingButton buildingButton)
    {
        // SIZE is only an initial value. The method returns false before registration has built
        // the map or when the button has no mapped dialog.
        GUIManager.EDialogs dialogType = GUIManager.EDialogs.SIZE;
        if (_dialogTypeByButton != null && _dialogTypeByButton.TryGetValue(buildingButton.getTypeButton(), out dialogType))
        {
            return openDialog(dialogType);
        }

        return false;
    }

    public bool hasDialog(GUIManager.EDialogs dialogType)
    {
        return _dialogObjByDialogType.ContainsKey(dialogType);
    }

    /// <summary>
    /// Returns true only when a page of that type is registered, after making it active and showing
    /// the host.
    /// </summary>
    public bool openDialog(GUIManager.EDialogs dialogType)
    {
        if (_dialogObjByDialogType.ContainsKey(dialogType))
        {
            _genericDialog.setDialog(_dialogObjByDialogType[dialogType]);
            _genericDialog.show();

            return true;
        }

        return false;
    }

    public Dictionary<GUIManager.EDialogs, GUIDialogContent> getAllDialogs()
    {
        return _dialogObjByDialogType;
    }

    public GUIDialogContent getDialog(GUIManager.EDialogs dialogType)
    {
        if (_dialogObjByDialogType.ContainsKey(dialogType))
        {
            return _dialogObjByDialogType[dialogType];
        }
        return null;
    }

    public void hideAll()
    {
        _genericDialog.hideAll();
    }

    private void OnBattleMapStartClosing(GameScene curScene)
    {
        hideAll();
    }

    public GUIGenericDialog getGenericDialog()
    {
        return _genericDialog;
    }
}
