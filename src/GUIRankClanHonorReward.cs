/*
 * Reward part of an honor tier row: shows the clan badge, set up with the tier's points as the
 * clan's honor.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIRankClanHonorReward : MonoBehaviour
{
    private GUIClanBadge _clanBadge;

    public void init(GUIRankClanHonorElement parent)
    {
        _clanBadge = transform.Find("ClanIcon").GetComponent<GUIClanBadge>();
    }

    public void updateData(ClanInfo clanInfo, ClanHonorModel model, bool block)
    {
        clanInfo.honor = model.Points;
        _clanBadge.setUp(clanInfo);
    }
}
