/*
 * Shows a fading popup menu under a clan member row, with scout, donate, promote, demote and
 * kick-out buttons, and forwards button presses to the owning GUIClanInfoTab. updateData places
 * the menu and picks the visible buttons from the viewer's and the member's roles. show and hide
 * fade a CanvasGroup through CCActionManager. GlobalTimePlanner timers retry a blocked show and
 * deactivate the object after the fade-out. A click guard lets one button press through per show.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cocos2D;

public class GUIPlayerInfoMenu : MonoBehaviour
{
    private GUIClanInfoTab _dialog;

    private GameObject _donateButton;
    private GameObject _promoteButton;
    private GameObject _demoteButton;
    private GameObject _kickOutButton;
    private GameObject _scoutButton;
    private GUIClanUserInfo _userInfo;
    private CanvasGroup _canvasGroup;
    /// <summary>
    /// Length in seconds of both fades and of the wait before deactivate.
    /// </summary>
    private float _animDuration = 0.2f;
    private bool _hidding;
    /// <summary>
    /// Timer id of a pending show retry, which hide cancels.
    /// </summary>
    private int _invokeId;
    /// <summary>
    /// Set after the first forwarded click and cleared by show, so one press goes through per
    /// opening.
    /// </summary>
    private bool _clickInSome;

    public void init(GUIClanInfoTab dialog)
    {
        _dialog = dialog;

        _canvasGroup = GetComponent<CanvasGroup>();

        _donateButton = transform.Find("Buttons/DonateButton").gameObject;
        _promoteButton = transform.Find("Buttons/PromoteButton").gameObject;
        _demoteButton = transform.Find("Buttons/DemoteButton").gameObject;
        _kickOutButton = transform.Find("Buttons/KickOutButton").gameObject;
        _scoutButton = transform.Find("Buttons/ScoutButton").gameObject;

        // The menu starts hidden: this fades it out and deactivates it.
        hide();
    }

    public void updateData(ClanRoleModel playerRole, GUIClanUserInfo userInfo)
    {
        _userInfo = userInfo;

        // The row's size times the menu's world scale gives its height in world units. A height of
        // 100 at scale 0.01 is 1 unit, so the menu sits 0.5 units below the row's position.
        Vector3 userInfoSize = userInfo.GetComponent<RectTransform>().sizeDelta * transform.lossyScale.x;

        Vector3 offset = -Vector3.up * userInfoSize.y * 0.5f;
        transform.position = userInfo.transform.position + offset;

        bool visibleDonateButton = false;
        // True when the row is the main player; then scout is hidden and donate stays off.
        bool isMyClan = userInfo.getUserInfo().id == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();

        // Donating also needs the shown clan to be the player's clan.
        if (isMyClan == false && Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().belongsToMyClan(_dialog.getClanInfo().id) == true)
        {
            visibleDonateButton = true;
        }

        _scoutButton.SetActive(!isMyClan);
        _donateButton.SetActive(visibleDonateButton);

        ClanRoleModel userRole = ClanRoleModel.getRoleByID(userInfo.getUserInfo().role);

        // Each role button is toggled only when its state changes; with no viewer role all three
        // are hidden.
        if (playerRole != null)
        {
            // to promote
            bool newVisibility = ClanRoleModel.canPromote(playerRole, userRole);
            if (_promoteButton.gameObject.activeSelf != newVisibility)
                _promoteButton.gameObject.SetActive(newVisibility);

            // to demote
            newVisibility = ClanRoleModel.canDemote(playerRole, userRole);
            if (_demoteButton.gameObject.activeSelf != newVisibility)
                _demoteButton.gameObject.SetActive(newVisibility);

            // to kick out
            newVisibility = ClanRoleModel.canKickOut(playerRole, userRole);
            if (_kickOutButton.gameObject.activeSelf != newVisibility)
                _kickOutButton.gameObject.SetActive(newVisibility);
        }
        else
        {
            if (_promoteButton.gameObject.activeSelf)
                _promoteButton.gameObject.SetActive(false);

            if (_demoteButton.gameObject.activeSelf)
                _demoteButton.gameObject.SetActive(false);

            if (_kickOutButton.gameObject.activeSelf)
                _kickOutButton.gameObject.SetActive(false);
        }
    }

    public void show()
    {
        // While any fade still runs on the canvas group, show retries every 0.1 seconds instead of
        // starting a fade-in on top of it.
        if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_canvasGroup) > 0)
        {
            _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
                AdminID.getNextValidID(), 0.1f, new InvokeTimeFinish(show), 0.1f).id;
            return;
        }

        _hidding = false;

        // Only a menu that was inactive is reset to alpha 0 before the fade-in.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            _canvasGroup.alpha = 0;
        }

        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_animDuration, 0, 1), _canvasGroup, false);

        _clickInSome = false;
    }

    public void hide()
    {
        _hidding = true;

        // The pending show retry and the current fade are cancelled before fading out, so a late
        // retry cannot reopen the menu.
        SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(_canvasGroup);
        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_animDuration, 1, 0), _canvasGroup, false);

        // The object is deactivated once the fade-out's duration has passed.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(), _animDuration, new InvokeTimeFinish(deactivate), _animDuration);
    }

    private void deactivate()
    {
        gameObject.SetActive(false);
        _hidding = false;
    }

    public bool isHidding()
    {
        // True from hide until deactivate runs or show clears it.
        return _hidding;
    }

    public bool isVisible()
    {
        return gameObject.activeSelf;
    }

    public void clickInScout()
    {
        // Each button handler ignores presses after the first forwarded one until the next show.
        if (_clickInSome) return;

        _dialog.clickInScout(_userInfo);
        _clickInSome = true;
    }

    public void clickInDonate()
    {
        if (_clickInSome) return;

        _dialog.clickInDonate(_userInfo);
        _clickInSome = true;
    }

    public void clickInPromote()
    {
        if (_clickInSome) return;

        _dialog.clickInPromote(_userInfo);
        _clickInSome = true;
    }

    public void clickInDemote()
    {
        if (_clickInSome) return;

        _dialog.clickInDemote(_userInfo);
        _clickInSome = true;
    }

    public void clickInKickOut()
    {
        if (_clickInSome) return;

        _dialog.clickInKickOut(_userInfo);
        _clickInSome = true;
    }

}
