/*
 * The pop-up after a multiplayer battle that tells the crowns won or lost (BattleInfo's crowns
 * difference, with the tournament win streak bonus) and the player's crowns now. It is one of the
 * pop-ups BothGUIManager finds by name; AttackGUIManager listens to its OnHide to show what comes
 * next (the promotion or the end dialog). The OK button hides it.
 */
using UnityEngine;
using TMPro;

public class GUIAfterBattleCrownsDialog : GUIElement
{
	private TextMeshProUGUI _crownsDiffText;
	private TextMeshProUGUI _streakBonusText;
	private TextMeshProUGUI _totalCrownsText;

	public override void init()
	{
		base.init();
		SingletonMono<BothGUIManager>.Instance.addGUIElement(this);

		_crownsDiffText = transform.Find("Dialog/Content/CrownsDiffText").GetComponent<TextMeshProUGUI>();
		_streakBonusText = transform.Find("Dialog/Content/StreakBonusText").GetComponent<TextMeshProUGUI>();
		_totalCrownsText = transform.Find("Dialog/Content/TotalCrownsText").GetComponent<TextMeshProUGUI>();
	}

	public override void show(bool addToPopUpOpen = true)
	{
		base.show(addToPopUpOpen);
		updateData();
	}

	private void updateData()
	{
		BattleInfo battleInfo = SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().getBattleInfo();
		int crownsDiff = battleInfo.getAtkCrownsDiff();
		_crownsDiffText.text = (crownsDiff > 0 ? "+" : string.Empty) + crownsDiff;
		_crownsDiffText.color = crownsDiff >= 0 ? ColorExtensions.green : Color.red;

		int streakBonus = battleInfo.StreakCrownsBonus;
		_streakBonusText.gameObject.SetActive(streakBonus > 0);
		_streakBonusText.text = "+" + streakBonus;

		_totalCrownsText.text = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns().ToString();
	}

	public void clickInOk()
	{
		hide();
	}
}
