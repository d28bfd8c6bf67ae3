/*
 * Base class for one page of content hosted inside a shared GUIGenericDialog. initContent stores
 * the host and deactivates the page. update stores the entity and model, applies this page's flags
 * to the host's background, buttons, header and frame size, and then calls the overridable
 * updateData. show and hide act on the host only when its visibility allows it, while onEnable and
 * onDisable switch this page's GameObject on and off. _showBackButtonTemp is a per-opening copy of
 * _showBackButton that the host can override and that onDisable resets.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using Cocos2D;
using TMPro;

public class GUIDialogContent : MonoBehaviour
{    
    public bool _showBackButton;

    [Header("Dialog Type")]
    public GUIManager.EDialogs _type;

    /// <summary>
    /// Working value read by updateHeaderObjects; the host sets it to true when this page is
    /// stacked over another page.
    /// </summary>
    [HideInInspector]
    public bool _showBackButtonTemp;

    public bool _canPressBackground = true;
    public bool _showBackground = true;
    public bool _showExitButton = true;
    public bool _showHeader = true;
    public bool _showDialogBg = true;

    [Header("Dialog Size")]
    public Vector2 _size = new Vector2(1640,1110);
    public bool _animationWhenOpenAndClose = true;

    protected BattleMapGameEntity _entity;
    protected ICommonModel _model;
    protected GUIGenericDialog _dialog;

    /// <summary>
    /// Must run before update, show or hide, since those use _dialog without a null check.
    /// </summary>
    public virtual void initContent(GUIGenericDialog buildingDialog)
    {
        _dialog = buildingDialog;
        _showBackButtonTemp = _showBackButton;

        init();
    }

    protected virtual void init()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Both arguments default to null. The header objects are set before updateData, so subclasses
    /// see a finished header.
    /// </summary>
    public void update(BattleMapGameEntity entity = null, ICommonModel model = null)
    {
        _entity = entity;
        _model = model;
        
        updateHeaderObjects();
        updateData();
    }

    /// <summary>
    /// Each flag changes the host's object only when its current state differs from the wanted one.
    /// </summary>
    public void updateHeaderObjects()
    {
        if (_canPressBackground)
        {
            if (!_dialog.getBackground().interactable)
            {
                _dialog.getBackground().interactable = true;
            }
        }
        else
        {
            if (_dialog.getBackground().interactable)
            {
                _dialog.getBackground().interactable = false;
            }
        }

        if (_showBackground)
        {
            if (!_dialog.getBackground().gameObject.activeSelf)
            {
                _dialog.getBackground().gameObject.SetActive(true);
            }
        }
        else
        {
            if (_dialog.getBackground().gameObject.activeSelf)
            {
                _dialog.getBackground().gameObject.SetActive(false);
            }
        }

        if (_showExitButton)
        {
            if (!_dialog.getExitButton().gameObject.activeSelf)
            {
                _dialog.getExitButton().gameObject.SetActive(true);
            }
        }
        else
        {
            if (_dialog.getExitButton().gameObject.activeSelf)
            {
                _dialog.getExitButton().gameObject.SetActive(false);
            }
        }

        if (_showBackButtonTemp)
        {
            if (!_dialog.getBackButton().gameObject.activeSelf)
            {
                _dialog.getBackButton().gameObject.SetActive(true);
            }
        }
        else
        {
            if (_dialog.getBackButton().gameObject.activeSelf)
            {
                _dialog.getBackButton().gameObject.SetActive(false);
            }
        }

        if (_showHeader)
        {
            if (!_dialog.getHeaderText().transform.gameObject.activeSelf)
            {
                _dialog.getHeaderText().transform.gameObject.SetActive(true);
            }

            if (!_dialog.getHeaderBg().transform.gameObject.activeSelf)
            {
                _dialog.getHeaderBg().transform.gameObject.SetActive(true);
            }

            // The header text comes from GUIManager, based on this page's _type and instance.
            _dialog.getHeaderText().text = SingletonMono<GUIManager>.Instance.eDialogToStringHeader(_type, this);
        }
        else
        {
            if (_dialog.getHeaderText().transform.gameObject.activeSelf)
            {
                _dialog.getHeaderText().transform.gameObject.SetActive(false);
            }

            if (_dialog.getHeaderBg().transform.gameObject.activeSelf)
            {
                _dialog.getHeaderBg().transform.gameObject.SetActive(false);
            }
        }

        if (_showDialogBg)
        {
            if (!_dialog.getImageBg().gameObject.activeSelf)
            {
                _dialog.getImageBg().gameObject.SetActive(true);
            }

            // Example: the default 1640×1110 against a 1640×900 frame differs in height, so both
            // axes are set.
            if (_size.x != _dialog.getImageBg().rect.width || _size.y != _dialog.getImageBg().rect.height)
            {
                _dialog.getImageBg().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _size.x);
                _dialog.getImageBg().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _size.y);
            }
        }
        else
        {
            if (_dialog.getImageBg().gameObject.activeSelf)
            {
                _dialog.getImageBg().gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hook for subclasses to fill their content; it is empty here.
    /// </summary>
    protected virtual void updateData() { }

    public virtual void show()
    {
        // Does nothing while the host is visible; otherwise it makes this page the host's active
        // content and opens the host.
        if (!_dialog.isVisible())
        {
            _dialog.setDialog(this);
            _dialog.show();
        }
    }

    /// <summary>
    /// Called explicitly by the host, not by Unity, since the name is lowercase.
    /// </summary>
    public virtual void onEnable()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Ignored when the host is hidden or already hiding, so repeated clicks do not restart the
    /// close.
    /// </summary>
    public virtual void hide() 
    {
        if (_dialog.isVisible() && !_dialog.isHiding())
        {
            _dialog.hide();
        }
    }

    public virtual void onDisable() 
    {
        // Restores the configured back-button flag, so the next opening starts from the inspector
        // value.
        _showBackButtonTemp = _showBackButton;

        gameObject.SetActive(false);
    }
    
    public void setShowBackButtonTemp(bool backButton)
    {
        _showBackButtonTemp = backButton;
    }

    /// <summary>
    /// By default exit, back and background clicks all close the host; subclasses can override each
    /// one.
    /// </summary>
    public virtual void clickInExit() 
    {
        hide();
    }

    public virtual void clickInBack() 
    {
        hide();
    }

    public virtual void clickInBackgrond() 
    {
        hide();
    }

    public GUIManager.EDialogs getDialogType()
    {
        return _type;
    }

    public GUIGenericDialog getDialog()
    {
        return _dialog;
    }

    public BattleMapGameEntity getEntity()
    {
        return _entity;
    }

    public bool hasAnimationWhenOpenAndClose()
    {
        return _animationWhenOpenAndClose;
    }
}
