/*
 * The bandit campaign screen (object "CampaignScene" inside the PVE dialog, GUIPreAttackDialog): the
 * campaign map (BanditCampaignGUI, child "BanditCampaign") and the way to a multiplayer battle. The
 * tutorial knows the PVE screen is open while an object of this name is active, and the attack
 * energy dialogs close it through back.
 */
using UnityEngine;

public class CampaignScene : MonoBehaviour
{
	private GUIPreAttackDialog _dialog;
	private BanditCampaignGUI _banditCampaignGUI;

	//---------------------------------------------------------------------
	public void init(GUIPreAttackDialog dialog)
	{
		_dialog = dialog;
		_banditCampaignGUI = transform.Find("BanditCampaign").GetComponent<BanditCampaignGUI>();
		_banditCampaignGUI.init();
	}

	public void refresh()
	{
		_banditCampaignGUI.refresh();
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// Closes the campaign screen.
	/// </summary>
	public void back()
	{
		if (_dialog != null)
		{
			_dialog.hide();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A battle against another player (the attack conditions decide whether it can start).
	/// </summary>
	public void clickInMultiplayer()
	{
		if (SingletonMono<GUIManager>.Instance.checkAttackConditions(false, false))
		{
			SingletonMono<GUIManager>.Instance.goToAttack();
		}
	}
}
