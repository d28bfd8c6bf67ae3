/*
 * Dialog where the player enters a name during the tutorial. Each input change is trimmed, and if
 * it contains filtered words the label shows the censored text. Pressing done checks the trimmed
 * label for a length of 3 to 12 and for bad words, shows a red message on failure, and hides the
 * dialog only on success. The filter is created in updateData, which must run before input
 * arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TutorialSetNameDialog : GUIDialog
{
    public Text _text;
    TextFilter _filter;

    public override void show(bool addToPopUpOpen = true)
    {
        base.show(addToPopUpOpen);
    }

    public override void updateData()
    {
        base.updateData();
        _filter = new TextFilter();
    }

    public void onNmaeChange(string text)
    {
        text = text.Trim();


        if (_filter.textHasBadWords(text))
        {
            string temp = _filter.replaceBadWordsIfNecesary(text);
            _text.text = temp;
        }
    }

    /// <summary>
    /// An empty name gets the same less-than-3 message as a short one. For example, "Al" fails,
    /// "Alan" passes and a 13-character name fails.
    /// </summary>
    public bool checkCorrectNameAndContinue()
    {
        string text = _text.text.Trim();
        bool correct = true;
        if (string.IsNullOrEmpty(text))
        {
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_SET_NAME_LESS_THAN_3_CHAR);
            SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.red);
            correct = false;
        }
        else if (text.Length < 3)
        {
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_SET_NAME_LESS_THAN_3_CHAR);
            SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.red);
            correct = false;
        }
        else if (text.Length > 12)
        {
            string message = TextModel.findByNameAndReplaceLbs(TID.TID_SET_NAME_MORE_THAN_12_CHAR);
            SingletonMono<BothGUIManager>.Instance.showMessage(message, Color.red);
            correct = false;
        }
        else if(_filter.textHasBadWords(text))
        {
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_BAD_WORDS_MESSAGE, Color.red);
            correct = false;
        }
        return correct;
    }

    public void clickInDone()
    {
        if (checkCorrectNameAndContinue())
        {
            hide();
        }
    }

    public string getText()
    {
        return _text.text.Trim();
    }

    public override void hide()
    {
        base.hide();
    }

    protected override void OnDestroy()
    {
        // Skips unregistering from GUIManager while the application reloads or quits.
        if (GameApplication.reLoading || GameApplication.quitting)
            return;
        SingletonMono<GUIManager>.Instance.checkSomePopUpOpen(this);
        SingletonMono<GUIManager>.Instance.removeGUIElement(this);
    }
}
