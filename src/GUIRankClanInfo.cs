/*
 * One row of the top clans leaderboard. init finds the row's text fields and badge by child name
 * once, guarded by a flag. updateData fills them from a leaderboard entry and its position. click
 * reports the entry and a point under the row to the parent tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Prot2D.LeaderBoard;
using TMPro;

public class GUIRankClanInfo : MonoBehaviour
{
    private bool _initialized = false;

    private TextMeshProUGUI _position;
    private GUIClanBadge _clanBadge;
    private TextMeshProUGUI _honor1Amount;
    private TextMeshProUGUI _honor2Amount;
    private TextMeshProUGUI _memberAmount;
    private TextMeshProUGUI _rankAmount;
    private LBEntry _playerData;

    private GUIRankTabTopClans _parent;


    public void init()
    {
        if (_initialized)
        {
            return;
        }

        _position = transform.Find("Position").GetComponent<TextMeshProUGUI>();
        _clanBadge = transform.Find("Clan").GetComponent<GUIClanBadge>();
        _honor1Amount = transform.Find("HonorAmount1").GetComponent<TextMeshProUGUI>();
        _honor2Amount = transform.Find("HonorAmount2").GetComponent<TextMeshProUGUI>();
        _memberAmount = transform.Find("MembersAmount").GetComponent<TextMeshProUGUI>();
        _rankAmount = transform.Find("RankAmount").GetComponent<TextMeshProUGUI>();
        _initialized = true;
    }

    /// <summary>
    /// init must have run first, since the fields it finds are used here without checks.
    /// </summary>
    public void updateData(GUIRankTabTopClans parent, LBEntry clanData, int position)
    {
        _parent = parent;
        _playerData = clanData;
        // Position 3 is shown as "3.".
        _position.text = position + ".";
        string tagClan = "<color=#B77AC9FF>";
        KeyValuePair<string, string> tagParameter = (new KeyValuePair<string, string>("<current>", clanData.clanTag));
        tagClan += TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, tagParameter);
        tagClan += "</color> ";
        tagClan += clanData.clanName;

        // The badge takes a ClanInfo, so the entry's clan fields are copied into a new one.
        ClanInfo clanInfo = new ClanInfo();
        clanInfo.id = clanData.clanId;
        clanInfo.name = clanData.clanName;
        clanInfo.tag = clanData.clanTag;
        clanInfo.honor = clanData.clanHonor;
        clanInfo.iconBannerColor = clanData.clanBannerColor;
        clanInfo.iconSymbol = clanData.clanIconSymbol;
        clanInfo.iconSymbolColor = clanData.clanIconSymbolColor;

        _clanBadge.setUp(clanInfo);

        // Both payouts come from the payout table for this row's position.
        _honor1Amount.text = HonorPayoutModel.getHonorPayout(position).ClanHonorPayout.ToString();
        _honor2Amount.text = HonorPayoutModel.getHonorPayout(position).ClanIndividualHonorPayout.ToString();
        // Shows current members over the CLAN_MAX_MEMBERS global value.
        _memberAmount.text = clanData.clanMembers + "/" + BaseModel<GlobalsModel>.FindByName("CLAN_MAX_MEMBERS").NumberValue;
        _rankAmount.text = clanData.crows.ToString();
    }

    public void click()
    {
        // Row size in world units, scaled by the x scale for both axes; the point passed on is
        // half that height below the row's pivot.
        Vector3 size = GetComponent<RectTransform>().sizeDelta * transform.lossyScale.x;
        _parent.clickInRankObject(_playerData, transform.position - Vector3.up * size.y * 0.5f);
    }
}
