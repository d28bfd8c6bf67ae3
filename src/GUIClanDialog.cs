/*
 * Clan dialog with two tabs: one shows a clan's details and the other searches for clans.
 * updateData picks the tab to open from checkClan, which prefers a pending requested clan ID over
 * the player's own clan. _tabMyClanOpen tracks the selected tab and gates the tab buttons.
 * _clanIDToRequest carries a clan to show until the search tab opens or the dialog hides.
 */
using UnityEngine.UI;
using UnityEngine;

public class GUIClanDialog : GUIDialogContent
{
	private GUIClanInfoTab _tabMyClan;
	private GUISearchClanTab _tabClanSearch;
	private Image _tabMyClanImage;
	private Image _tabClanSearchImage;
	private bool _tabMyClanOpen = false;
	private bool _hasClan = false;
	private bool _requesting = false;
	private string _currentClanId = string.Empty;

	private string _clanIDToRequest = string.Empty;

	private LoadingImg _loadingImg;
	
	/// <summary>
	/// Starts on the my-clan tab, with the search tab inactive and its button greyed; both tabs get
	/// this dialog as their owner.
	/// </summary>
	protected override void init()
	{	
		_tabMyClanImage = transform.Find("Tabs/TabMyClan/TabMyClan").GetComponent<Image>();
		_tabClanSearchImage = transform.Find("Tabs/TabSearchClan/TabSearchClan").GetComponent<Image>();
		_tabClanSearchImage.color = Color.gray;
		
		_tabMyClan = transform.Find("Content/TabMyClan").GetComponent<GUIClanInfoTab>();
		_tabMyClan.init(this);
		
		_tabClanSearch = transform.Find("Content/TabSearchClan").GetComponent<GUISearchClanTab>();
		_tabClanSearch.init(this);
		
		_tabClanSearch.gameObject.SetActive(false);

		_loadingImg = transform.Find("Loading/LoadingImg").GetComponent<LoadingImg>();
		_tabMyClanOpen = true;

		base.init();

		showLoading(false);
	}
	
	public void forceUpdate()
	{
		updateData();
	}
	
	protected override void updateData()
	{
		_dialog.getBackButton().gameObject.SetActive(false);

		checkClan();
		
		if(_hasClan)
		{
			// clickMyClanTab, called next, sets the requested ID again, either to _clanIDToRequest
			// or to empty.
			_tabMyClan.setClanIdRequesting(_currentClanId);
			clickMyClanTab(true);
		}
		else
			clickSearchClan(true);
	}
	
	/// <summary>
	/// When both IDs are empty, _hasClan is false. A pending request counts as having a clan, even
	/// for a player who has none.
	/// </summary>
	private void checkClan()
	{
		_currentClanId = string.Empty;
		if(Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan())
		{
			_currentClanId = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo().id;
		}
		
		_currentClanId = !string.IsNullOrEmpty(_clanIDToRequest) ? _clanIDToRequest : _currentClanId;
		
		_hasClan = !string.IsNullOrEmpty(_currentClanId);
	}
	
	/// <summary>
	/// Without force, this refuses with a message when there is no clan and does nothing if the tab
	/// is already open.
	/// </summary>
	public void clickMyClanTab(bool force = false)
	{
		if(!force)
		{
			if(!_hasClan)
			{
				SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_JOIN_FIRST_A_CLAN, Color.red);
				return;
			}
			
			if(_tabMyClanOpen)
				return;
		}
		
		_dialog.getBackButton().gameObject.SetActive(false);
		
		_tabClanSearch.hide();
		_tabClanSearch.gameObject.SetActive(false);
		_tabMyClan.gameObject.SetActive(true);

		string currentId = !string.IsNullOrEmpty(_clanIDToRequest) ? _clanIDToRequest : string.Empty;
		_tabMyClan.setClanIdRequesting (currentId);
		_tabMyClan.updateData();
		
		_tabMyClanOpen = true;
		
		_tabMyClanImage.color = Color.white;
		_tabClanSearchImage.color = Color.gray;
	}
	
	/// <summary>
	/// Without force, it only switches while the my-clan tab is selected.
	/// </summary>
	public void clickSearchClan(bool force = false)
	{
		if(!force && !_tabMyClanOpen)
			return;

		_dialog.getBackButton().gameObject.SetActive(false);

		_tabMyClan.hide();
		_tabMyClan.gameObject.SetActive(false);
		_tabClanSearch.gameObject.SetActive(true);
		_tabClanSearch.updateData();
		
		_tabMyClanOpen = false;
		
		_tabClanSearchImage.color = Color.white;
		_tabMyClanImage.color = Color.gray;

		// To ensure the clan id is not stored
		_clanIDToRequest = string.Empty;
		// Rerunning checkClan after clearing the request makes _hasClan reflect only the player's
		// own clan.
		checkClan();
	}

	/// <summary>
	/// Shows a searched clan in the details tab and turns the back button on. _tabMyClanOpen stays
	/// false, so clickSearchClan without force returns early and clickInBack is the way back.
	/// </summary>
	public void clickInClan(string clanId)
	{
		_tabClanSearch.gameObject.SetActive(false);
		_tabMyClan.setClanIdRequesting(clanId);
		_tabMyClan.updateData();
		_tabMyClan.gameObject.SetActive(true);

		_dialog.getBackButton().gameObject.SetActive(true);
	}

	public override void clickInBack()
	{
		_tabClanSearch.gameObject.SetActive(true);
		_tabMyClan.hide();
		
		_dialog.getBackButton().gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Clears the pending request and the loading image, so the next opening starts from the
	/// player's own clan. When the search tab was selected, it also resets the tab colours and
	/// deactivates a details tab left open by clickInClan.
	/// </summary>
	public override void hide()
	{
		if(_tabMyClanOpen)
		{
			_tabClanSearch.hide();
		}
		else
		{
			_tabClanSearch.hide();
			_tabClanSearchImage.color = Color.white;
			_tabMyClanImage.color = Color.gray;
			
			if(_tabMyClan.gameObject.activeSelf)
				_tabMyClan.gameObject.SetActive(false);
		}
		
		base.hide();
		_tabMyClan.onDisable();	// Do not close the Pop-ups.

		_clanIDToRequest = string.Empty;

		showLoading(false);
	}	

	public void hideAll()
	{
		_dialog.hideAll();
	}	

	// Create a New Clan
	public void clickInCreateClan()
	{
		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.CreateClanDialog);
	}

	/// <summary>
	/// Puts the create-clan dialog into its settings mode before opening it, so the same dialog is
	/// reused for an existing clan.
	/// </summary>
	public void clickInClanSettings()
	{
		_tabClanSearch.setOpeninngCreateClan (true);
		SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.CreateClanDialog).GetComponent<GUICreateClanDialog>().setChangeSetting(true);
		SingletonMono<GUIManager>.Instance.openDialog (GUIManager.EDialogs.CreateClanDialog);
    }
	
	public void setRequesting(bool requesting)
	{
		_requesting = requesting;
	}
	
	public bool isRequesting()
	{
		return _requesting;
	}

	public void setClanIdToRequest(string clanIDToRequest)
	{
		this._clanIDToRequest = clanIDToRequest;
	}

	/// <summary>
	/// Showing first activates the loading image's parent if it is inactive; hiding leaves the
	/// parent as it is.
	/// </summary>
	public void showLoading(bool show)
	{
		if(show)
		{
			if(!_loadingImg.transform.parent.gameObject.activeSelf)
				_loadingImg.transform.parent.gameObject.SetActive(true);

			_loadingImg.show(true);
		}
		else
			_loadingImg.hide();
	}
}
