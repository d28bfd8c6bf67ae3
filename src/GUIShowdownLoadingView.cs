/*
 * Loading panel that shows the player's bracket and a spinning wheel. Init stores the showdown,
 * and it must run before Open. Open looks up the bracket model from the player's bracket id, fills
 * the name and image, starts a repeating rotation and activates the panel. Close deactivates the
 * panel, hides the wheel and removes every action from the wheel's transform, which stops the
 * spin.
 */
using Cocos2D;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIShowdownLoadingView : MonoBehaviour
{
    public Image LoadingWheelImage;
    public TextMeshProUGUI BracketText;
    public Image BracketImage;

    Showdown _showdown;

    public void Init(Showdown showdown)
    {
        _showdown = showdown;
    }

    public void Open()
    {
        string showdownId = _showdown.Player.getPlayerInfo().getBracket();
        var showdownModel = BaseModel<ShowdownModel>.FindByName(showdownId);
        BracketImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(showdownModel.ExportName);
        BracketText.text = TextModel.findByNameAndReplaceLbs(showdownModel.BracketName);

        LoadingWheelImage.enabled = true;

        var action = new CCRotateBy(1.0f, 360f);
        var rt = new CCRepeatForever(action);
        // The rotation turns the wheel 360 degrees each second until Close removes it.
        Singleton<CCActionManager>.Instance.AddAction(rt, LoadingWheelImage.transform, false);

        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
        LoadingWheelImage.enabled = false;
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(LoadingWheelImage.transform);
    }
}
