/*
 * The experience badge of the HUD (object "ExpCounter"): the level of the player whose map is shown
 * in its "Text" child, and the experience gained inside that level as the fill of its "Bar" child
 * and as "gained/needed" in its "ExpText" child. In the village it is the main player and it follows
 * the main player's experience as it changes; on another player's map it shows that player.
 * updateData is called on every battle map scene load and by the dialogs that change the level.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerExpCounter : MonoBehaviour
{
	private TextMeshProUGUI _levelText;
	private TextMeshProUGUI _expText;
	private Image _bar;

	private ResourceManager _listening;

	//---------------------------------------------------------------------
	void Awake()
	{
		Transform t = transform.Find("Text");
		if (t != null)
		{
			_levelText = t.GetComponent<TextMeshProUGUI>();
		}
		t = transform.Find("ExpText");
		if (t != null)
		{
			_expText = t.GetComponent<TextMeshProUGUI>();
		}
		t = transform.Find("Bar");
		if (t != null)
		{
			_bar = t.GetComponent<Image>();
		}

		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += updateData;
	}

	//---------------------------------------------------------------------
	public void updateData(GameScene gameScene)
	{
		Player player = null;
		if (gameScene == null || gameScene.isVillage())
		{
			player = Singleton<DataPersistent>.Instance.getMainPlayer();
		}
		else
		{
			player = Singleton<DataPersistent>.Instance.getOtherPlayer();
		}

		if (player == null)
		{
			return;
		}

		stopListening();
		if (player.isMainPlayer())
		{
			_listening = player.getResourceManager();
			_listening.addListener(EResource.EXPERIENCE, changeInExperience);
		}

		// the other player of a battle has no resources of his own here: his level only
		ResourceManager resources = player.getResourceManager();
		showExperience(player.getPlayerInfo().getPlayerLevel(), resources != null ? resources.getCurrentValue(EResource.EXPERIENCE) : 0);
	}

	//---------------------------------------------------------------------
	private void changeInExperience(int currentValue, int maxValue)
	{
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		if (player != null)
		{
			showExperience(player.getPlayerInfo().getPlayerLevel(), currentValue);
		}
	}

	//---------------------------------------------------------------------
	private void showExperience(int level, int totalXP)
	{
		// the levels before this one took getAcumXP(level - 1) of the experience
		int xpInLevel = Mathf.Max(0, totalXP - PowerLevelExperienceModel.getAcumXP(level - 1));
		PowerLevelExperienceModel levelModel = PowerLevelExperienceModel.getPowerLevelExp(level);
		int xpNeeded = levelModel != null ? levelModel.MaxExp : 0;

		if (_levelText != null)
		{
			_levelText.text = level.ToString();
		}
		if (_expText != null)
		{
			_expText.text = xpNeeded > 0 ? xpInLevel + "/" + xpNeeded : xpInLevel.ToString();
		}
		if (_bar != null)
		{
			_bar.fillAmount = xpNeeded > 0 ? Mathf.Clamp01(xpInLevel / (float)xpNeeded) : 1f;
		}
	}

	//---------------------------------------------------------------------
	private void stopListening()
	{
		if (_listening != null)
		{
			_listening.removeListener(EResource.EXPERIENCE, changeInExperience);
			_listening = null;
		}
	}

	//---------------------------------------------------------------------
	void OnDestroy()
	{
		if (GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}

		stopListening();
		if (SingletonMono<SceneManager>.Instance != null)
		{
			SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= updateData;
		}
	}
}
