/*
 * The result screen at the end of an attack or a replay (AttackGUIManager.ShowEndBattleGUI). It
 * registers itself with the attack GUI manager, and updateData fills it from the battle: victory or
 * defeat, the stars won, the percentage destroyed, the loot taken (gold, food, stones and the league
 * bonus) and the crowns won or lost (with the win streak bonus). The buttons go home, look for
 * another battle, or watch the replay again (in a replay).
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EndDialog : GUIElement
{
	private TextMeshProUGUI _resultText;
	private Image[] _stars;
	private TextMeshProUGUI _percentageText;
	private TextMeshProUGUI _goldText;
	private TextMeshProUGUI _foodText;
	private TextMeshProUGUI _stoneText;
	private TextMeshProUGUI _crownsText;
	private TextMeshProUGUI _streakBonusText;
	private GameObject _battleAgainButton;
	private GameObject _replayButton;

	//---------------------------------------------------------------------
	public override void init()
	{
		base.init();

		_resultText = transform.Find("Dialog/ResultText").GetComponent<TextMeshProUGUI>();
		_stars = new Image[3];
		for (int i = 0; i < _stars.Length; i++)
		{
			_stars[i] = transform.Find("Dialog/Stars/Star0" + (i + 1)).GetComponent<Image>();
		}
		_percentageText = transform.Find("Dialog/Percentage").GetComponent<TextMeshProUGUI>();
		_goldText = transform.Find("Dialog/Loot/Gold/Text").GetComponent<TextMeshProUGUI>();
		_foodText = transform.Find("Dialog/Loot/Food/Text").GetComponent<TextMeshProUGUI>();
		_stoneText = transform.Find("Dialog/Loot/Stone/Text").GetComponent<TextMeshProUGUI>();
		_crownsText = transform.Find("Dialog/Crowns/Text").GetComponent<TextMeshProUGUI>();
		_streakBonusText = transform.Find("Dialog/Crowns/StreakBonus").GetComponent<TextMeshProUGUI>();
		_battleAgainButton = transform.Find("Dialog/Buttons/BattleAgainButton").gameObject;
		_replayButton = transform.Find("Dialog/Buttons/ReplayButton").gameObject;

		SingletonMono<AttackGUIManager>.Instance.setEndDialog(this);
	}

	//---------------------------------------------------------------------
	public void updateData()
	{
		if (_resultText == null)
		{
			init();
		}

		BattleInfo battleInfo = SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().getBattleInfo();
		int stars = battleInfo.getCurStars();
		bool victory = battleInfo.isVictory() || stars > 0;

		_resultText.text = TextModel.findByNameAndReplaceLbs(victory ? TID.TID_WORD_VICTORY : TID.TID_WORD_DEFEAT);
		for (int i = 0; i < _stars.Length; i++)
		{
			_stars[i].gameObject.SetActive(i < stars);
		}
		_percentageText.text = Mathf.RoundToInt(battleInfo.getCurPercentageDestroyed() * 100) + "%";

		_goldText.text = getLoot(battleInfo, EResource.GOLD).ToString();
		_foodText.text = getLoot(battleInfo, EResource.FOOD).ToString();
		_stoneText.text = getLoot(battleInfo, EResource.STONES).ToString();

		int crowns = battleInfo.getAtkCrownsDiff();
		_crownsText.text = (crowns > 0 ? "+" : string.Empty) + crowns;
		_crownsText.color = crowns >= 0 ? Color.white : Color.red;
		int streakBonus = battleInfo.StreakCrownsBonus;
		_streakBonusText.gameObject.SetActive(streakBonus > 0);
		_streakBonusText.text = "+" + streakBonus;

		bool replay = SingletonMono<SceneManager>.Instance.isReplay();
		_replayButton.SetActive(replay);
		_battleAgainButton.SetActive(!replay && !GameInfo.Instance.playingTutorial);
	}

	/// <summary>
	/// What the battle gave of a resource: what was taken plus the league's bonus.
	/// </summary>
	private static int getLoot(BattleInfo battleInfo, EResource resource)
	{
		return battleInfo.getReward(resource, BattleInfo.ETypeReward.cur) + battleInfo.getReward(resource, BattleInfo.ETypeReward.extra);
	}

	//---------------------------------------------------------------------
	public void clickInHome()
	{
		hide();
		SingletonMono<AttackGUIManager>.Instance.goHome();
	}

	public void clickInBattleAgain()
	{
		hide();
		SingletonMono<AttackGUIManager>.Instance.battleAgain();
	}

	public void clickInReplay()
	{
		hide();
		SingletonMono<AttackGUIManager>.Instance.playAgain();
	}
}
