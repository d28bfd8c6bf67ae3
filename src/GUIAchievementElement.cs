/*
 * One row of the achievements list (GUIAchievementDialog's infinite scroll). It shows the
 * achievement's text (its name is the text key, "<count>" replaced by the goal), the progress as
 * "value/goal" and as a bar, and the reward: gems, or for a daily achievement the league's gold and
 * stones. A finished achievement shows its claim button, which hands the achievement to the dialog;
 * a daily achievement in its cool-down shows the time left instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIAchievementElement : MonoBehaviour
{
	private GUIAchievementDialog _dialog;
	private AchievementInfo _data;

	private TextMeshProUGUI _nameText;
	private TextMeshProUGUI _progressText;
	private Image _progressBar;
	private GameObject _gemsReward;
	private TextMeshProUGUI _gemsRewardText;
	private GameObject _dailyReward;
	private TextMeshProUGUI _goldRewardText;
	private TextMeshProUGUI _stoneRewardText;
	private UIButton _claimButton;
	private TextMeshProUGUI _coolDownText;

	public void init(GUIAchievementDialog dialog)
	{
		_dialog = dialog;
		_nameText = transform.Find("Name").GetComponent<TextMeshProUGUI>();
		_progressText = transform.Find("Progress/Text").GetComponent<TextMeshProUGUI>();
		_progressBar = transform.Find("Progress/Bar").GetComponent<Image>();
		_gemsReward = transform.Find("Reward/Gems").gameObject;
		_gemsRewardText = transform.Find("Reward/Gems/Text").GetComponent<TextMeshProUGUI>();
		_dailyReward = transform.Find("Reward/Daily").gameObject;
		_goldRewardText = transform.Find("Reward/Daily/Gold/Text").GetComponent<TextMeshProUGUI>();
		_stoneRewardText = transform.Find("Reward/Daily/Stone/Text").GetComponent<TextMeshProUGUI>();
		_claimButton = transform.Find("ClaimButton").GetComponent<UIButton>();
		_coolDownText = transform.Find("CoolDown").GetComponent<TextMeshProUGUI>();

		_claimButton.onClick.RemoveAllListeners();
		_claimButton.onClick.AddListener(clickInClaim);
	}

	//---------------------------------------------------------------------
	public void updateData(AchievementInfo data)
	{
		_data = data;

		int target = data.getTargetCount();
		int value = Mathf.Min(data.getValue(), target);
		_nameText.text = TextModel.findByNameAndReplaceLbs(data.model.Name, "<count>", target.ToString());
		_progressText.text = value + "/" + target;
		_progressBar.fillAmount = target > 0 ? value / (float)target : 1f;

		bool daily = data.model.Type == "Daily";
		_gemsReward.SetActive(!daily);
		_dailyReward.SetActive(daily);
		if (daily)
		{
			_goldRewardText.text = data.getGoldReward().ToString();
			_stoneRewardText.text = data.getStoneReward().ToString();
		}
		else
		{
			_gemsRewardText.text = data.getGemReward().ToString();
		}

		updateClaimState();
	}

	//---------------------------------------------------------------------
	private void updateClaimState()
	{
		bool coolDown = _data.model.Type == "Daily" && _data.isInCoolDown();
		_coolDownText.gameObject.SetActive(coolDown);
		_claimButton.gameObject.SetActive(!coolDown && _data.isFinish());
		if (coolDown)
		{
			_coolDownText.text = TimeUtils.getTimeString(_data.getRemainingTime());
		}
	}

	//---------------------------------------------------------------------
	void Update()
	{
		// the cool-down of a daily achievement counts down while the row is shown
		if (_data != null && _coolDownText != null && _coolDownText.gameObject.activeSelf)
		{
			updateClaimState();
		}
	}

	//---------------------------------------------------------------------
	public void clickInClaim()
	{
		if (_data == null || !_data.isFinish() || (_data.model.Type == "Daily" && _data.isInCoolDown()))
		{
			return;
		}
		_dialog.clickInClaim(_data);
	}
}
