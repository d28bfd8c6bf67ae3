/*
 * Draws one honor milestone row: the goal points, a progress bar and a reward that is locked
 * unless the milestone is already reached. init finds the child components and initializes the
 * reward with this element. updateData picks one of three states and passes the locked flag to the
 * reward.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIRankMyHonorElement : MonoBehaviour
{
    private GUIRankMyHonorReward _reward;

    private TextMeshProUGUI _honorText;

    private Image _bar;

    private Image _rewardBg;

    private GUIRankTabMyHonor _parent;

    public void init(GUIRankTabMyHonor parent)
    {
        _parent = parent;
        _reward = this.transform.Find("Reward").GetComponent<GUIRankMyHonorReward>();
        _bar = this.transform.Find("Bar").GetComponent<Image>();
        _honorText = this.transform.Find("HonorGoalText").GetComponent<TextMeshProUGUI>();
        _rewardBg = this.transform.Find("Bg").GetComponent<Image>();

        _reward.init(this);

    }

    public void updateData(int currentHonor, HonorModel model, bool isCurrentHonorModel)
    {
        _honorText.text = model.Points.ToString();
        bool isLocked = false;
        if(isCurrentHonorModel)
        {
            // The previous milestone is found by the model's Name minus one, so Name must parse as
            // an integer; with no previous milestone the range starts at 0. Example: previous 100,
            // goal 300, current 150 gives 50/200 = 0.25.
            HonorModel prevModel = BaseModel<HonorModel>.FindByName((int.Parse(model.Name) - 1).ToString(), 1);
            float prevPoints = prevModel == null ? 0 : prevModel.Points;
            _bar.fillAmount = (currentHonor - prevPoints) / (model.Points - prevPoints);
            _rewardBg.color = Color.gray;
            isLocked = true;
        } else if(model.Points > currentHonor)
        {
            _bar.fillAmount = 0;
            _rewardBg.color = Color.gray;
            isLocked = true;
        } else
        {
            _bar.fillAmount = 1;
            _rewardBg.color = Color.white;
        }

        _reward.updateData(model, isLocked);
    }

    public GUIRankTabMyHonor getGUIRankTabMyHonor()
    {
        return _parent;
    }
}
