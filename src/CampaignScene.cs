/*
 * The bandit campaign screen (object "CampaignScene"), opened from the village's attack button: the
 * campaign map (BanditCampaignGUI) and the way to a multiplayer battle. The tutorial and the attack
 * energy dialogs find it by its name; back closes it. While it is open GUIManager knows the PVE
 * screen is open.
 */
using UnityEngine;

public class CampaignScene : MonoBehaviour
{
	private const string PREFAB_PATH = "gui/Campaign/CampaignScene";
	public const string OBJECT_NAME = "CampaignScene";

	private BanditCampaignGUI _banditCampaignGUI;

	//---------------------------------------------------------------------
	/// <summary>
	/// Shows the campaign screen (made the first time).
	/// </summary>
	public static CampaignScene open()
	{
		GameObject obj = GameObject.Find(OBJECT_NAME);
		if (obj == null)
		{
			obj = Instantiate(Resources.Load<GameObject>(PREFAB_PATH));
			obj.name = OBJECT_NAME;
		}

		CampaignScene scene = obj.GetComponent<CampaignScene>();
		if (scene == null)
		{
			scene = obj.AddComponent<CampaignScene>();
		}
		scene.show();
		return scene;
	}

	//---------------------------------------------------------------------
	private void show()
	{
		gameObject.SetActive(true);
		if (_banditCampaignGUI == null)
		{
			_banditCampaignGUI = transform.Find("BanditCampaign").GetComponent<BanditCampaignGUI>();
			_banditCampaignGUI.init();
		}
		_banditCampaignGUI.refresh();
		SingletonMono<GUIManager>.Instance.setPVEDialogOpenend(true);
	}

	//---------------------------------------------------------------------
	public void back()
	{
		if (SingletonMono<GUIManager>.InstanceNoNCreating != null)
		{
			SingletonMono<GUIManager>.Instance.setPVEDialogOpenend(false);
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// A battle against another player (the attack conditions decide whether it can start).
	/// </summary>
	public void clickInMultiplayer()
	{
		if (SingletonMono<GUIManager>.Instance.checkAttackConditions(false, false))
		{
			back();
			SingletonMono<GUIManager>.Instance.goToAttack();
		}
	}
}
