/*
 * One honor tier row in the clan honor tab: shows the tier's points goal, a progress bar and a
 * tinted background, and passes the tier to its reward child. init finds the child parts by name
 * and must run before updateData.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIRankClanHonorElement : MonoBehaviour
{
    private GUIRankClanHonorReward _reward;
    private TextMeshProUGUI _honorText;
    private Image _bar;
    private Image _rewardBg;

    private GUIRankTabMyHonor _parent;


    public void init(GUIRankTabMyHonor parent)
    {
        _parent = parent;

        _reward = transform.Find("Reward").GetComponent<GUIRankClanHonorReward>();
        _bar = transform.Find("Bar").GetComponent<Image>();

        _honorText = transform.Find("HonorGoalText").GetComponent<TextMeshProUGUI>();
        _rewardBg = transform.Find("Bg").GetComponent<Image>();

        _reward.init(this);
    }

    public void updateData(ClanInfo clanInfo, int currentHonor, ClanHonorModel model, bool isCurrentHonorModel)
    {
        _honorText.text = model.Points.ToString();

        bool blockItem = false;

        if (isCurrentHonorModel)
        {
            // Tier names are numbers, so the previous tier is found by name minus one; a missing
            // previous tier counts as 0 honor.
            ClanHonorModel lastHonorModel = BaseModel<ClanHonorModel>.FindByName((int.Parse(model.Name) - 1).ToString());

            float lastHonor = lastHonorModel == null ? 0 : lastHonorModel.Points;

            // Fill is progress within this tier, e.g. previous 100, goal 300 and current 150 give
            // 50/200 = 0.25.
            _bar.fillAmount = (currentHonor - lastHonor) / (model.Points - lastHonor);
            _rewardBg.color = Color.gray;
            blockItem = true;
        }
        else if (model.Points > currentHonor)
        {
            _bar.fillAmount = 0;
            _rewardBg.color = Color.gray;
            blockItem = true;
        }
        else
        {
            _bar.fillAmount = 1;
            _rewardBg.color = Color.white;
        }

        _reward.updateData(clanInfo, model, blockItem);
    }

    public GUIRankTabMyHonor getGUIRankTabMyHonor()
    {
        return _parent;
    }
}
