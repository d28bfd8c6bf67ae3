/*
 * Tab adapter that passes rank-dialog calls through to a GUIShowdownManagementView and keeps the
 * parent dialog's back button in step with it. ClickInLogHistory shows the back button, and
 * ClickInBack hides it and shows it again unless the view has returned to a top-level showdown
 * section. Disabling the component closes the view.
 */
using UnityEngine;

public class GUIRankTabShowdown : MonoBehaviour
{
    public GUIShowdownManagementView ShowdownManagement;

    private GUIRankDialog _parent;

    public void init(GUIRankDialog parent)
    {
        _parent = parent;
        // The parent is stored before the view is initialised so that later click handlers can
        // reach ShowBack and HideBack.
        ShowdownManagement.init();
    }

    public void updateData()
    {
        ShowdownManagement.updateData();
    }

    /// <summary>
    /// Called from unity references
    /// </summary>
    public void Close()
    {
        ShowdownManagement.Close();
    }

    /// <summary>
    /// Called from unity references
    /// </summary>
    public void ClickInLogHistory()
    {
        ShowdownManagement.ClickInLogHistory();
        _parent.ShowBack();
    }
    /// <summary>
    /// Called from unity references
    /// </summary>
    public void ClickInBack()
    {
        // Back is hidden first and shown again only for sections below the top level; these four
        // sections are the tab's entry screens, where no back navigation is offered.
        _parent.HideBack();
        ShowdownManagement.ClickInBack();

        if(ShowdownManagement.GetSection != GUIShowdownManagementView.Section.ShowdownTownhallRequired &&
            ShowdownManagement.GetSection != GUIShowdownManagementView.Section.ShowdownEnter &&
            ShowdownManagement.GetSection != GUIShowdownManagementView.Section.ShowdownPrestart &&
            ShowdownManagement.GetSection != GUIShowdownManagementView.Section.ShowdownStarted)
            _parent.ShowBack();
    }

    /// <summary>
    /// Called from TournamentLogView.LogView
    /// </summary>
    /// <param name="data"></param>
    public void ViewShowdownDetails(ShowdownLog data)
    {
        ShowdownManagement.ViewDetails(data);
    }

    private void OnDisable()
    {
        // Closing on disable means the view is torn down whenever the tab object is deactivated,
        // not only through the UI Close binding.
        Close();
    }
}
