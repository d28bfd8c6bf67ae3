/*
 * Shows one clan's summary as a row in a clan search list. init looks up and caches the row's
 * child images and texts once, and updateData writes into those cached references, so init must
 * run first. updateData fills in the flag, honor badge, tagged name, country, required crowns,
 * member count and crowns, and keeps the owning tab and clan. click passes this row back to that
 * tab, which can read the clan through getClanInfo.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIClanInfoElement : MonoBehaviour {

  /// <summary>
  /// Makes repeated init calls return early, so the child lookups run only once per instance.
  /// </summary>
  bool _initialized;

  TextMeshProUGUI _position;
  Image _honorBg;
  Image _iconBg;
  Image _iconSymbol;
  TextMeshProUGUI _clanNameAndTag;
  TextMeshProUGUI _countryAndCrown;
  TextMeshProUGUI _memberAmount;
  TextMeshProUGUI _crownsAmount;

  GUISearchClanTab _parent;
  ClanInfo _clanInfo;

  public GUIClanInfoElement() {
  }

  public void init()
  {
    if (_initialized)
      return;

    // Paths are relative to this object; if a child is missing, Find returns null and the
    // GetComponent call throws.
    _honorBg = transform.Find("ClanFlag/HonorBg").GetComponent<Image>();
    _iconBg = transform.Find("ClanFlag/IconBg").GetComponent<Image>();
    _iconSymbol = transform.Find("ClanFlag/IconSymbol").GetComponent<Image>();

    _clanNameAndTag = transform.Find("ClanData/ClanNameAndTag").GetComponent<TextMeshProUGUI>();
    _countryAndCrown = transform.Find("ClanData/CountryAndCronws").GetComponent<TextMeshProUGUI>();
    _memberAmount = transform.Find("Members/MemberAmount").GetComponent<TextMeshProUGUI>();
    _crownsAmount = transform.Find("Crowns/CrownsAmount").GetComponent<TextMeshProUGUI>();

    _initialized = true;
  }

  public void updateData(GUISearchClanTab guiJoinClanDialog, ClanInfo clanInfo)
  {
    // click uses the stored tab, so calling click before updateData has no tab to call.
    _parent = guiJoinClanDialog;
    _clanInfo = clanInfo;

    ClanHonorModel honorModel = ClanHonorModel.getHonorModel(_clanInfo.honor);

    // The badge is hidden when no honor model matches the clan's honor value.
    if (honorModel != null)
    {
      _honorBg.gameObject.SetActive(true);
      _honorBg.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(honorModel.LevelBadgeExportName);
      _honorBg.SetNativeSize();
      // Each flag image is drawn at twice its sprite's native size.
      _honorBg.rectTransform.sizeDelta *= 2;
      // OffsetY is scaled by world y-scale over the parent's y-scale; for example, OffsetY 10,
      // lossy 0.5 and parent 1 give local y 5.
      _honorBg.transform.localPosition = Vector3.up * honorModel.OffsetY * _honorBg.transform.lossyScale.y / _honorBg.transform.parent.localScale.y;
    }
    else
      _honorBg.gameObject.SetActive(false);

    _iconBg.color = ClanFlagModel.getColor(_clanInfo.iconBannerColor);
    _iconBg.SetNativeSize();
    _iconBg.rectTransform.sizeDelta *= 2;

    _iconSymbol.sprite = ClanFlagModel.getIconUI(_clanInfo.iconSymbol);
    _iconSymbol.color = ClanFlagModel.getColor(_clanInfo.iconSymbolColor);
    _iconSymbol.SetNativeSize();
    _iconSymbol.rectTransform.sizeDelta *= 2;

    // Clan name and tag.
    KeyValuePair<string, string> p = new KeyValuePair<string, string>("<current>", _clanInfo.tag);
    string name;
    name = "<color=#B77AC9FF>";
    name += TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, p);
    name += "</color>";
    name += " " + _clanInfo.name;
    _clanNameAndTag.text = name;
    // Clan country and min crowns required.
    name = _parent.getCountries().getCountries()[_clanInfo.country];
    name += " - " + _clanInfo.reqCrowns;
    name += " " + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_CROWNS_NEEDED);
    _countryAndCrown.text = name;
    // Clan members count.
    int maxPlayers = BaseModel<GlobalsModel>.FindByName("CLAN_MAX_MEMBERS", 1).NumberValue;
    // With 12 members and a limit of 50, this shows "12/50".
    _memberAmount.text = _clanInfo.numMembers + "/" + maxPlayers;
    _crownsAmount.text = _clanInfo.crowns.ToString();
  }

  public void click()
  {
    _parent.clickInClanInfoElements(this);
  }

  public ClanInfo getClanInfo()
  {
    return _clanInfo;
  }
}
