/*
 * Renders one chat message row in a Unity UI list and switches it between layouts for the
 * different message types. init caches every child widget by hierarchy path and must run first.
 * updateData stores the message, and setMsg dispatches on its type to a setter that shows the
 * normal-header, simple, donation or replay layout and fills in its text. Each dispatch ends in
 * setTimePosition, which places the time label under the content, sets the row's preferred height
 * and then polls setSize until the measured text height changes. updateTime refreshes the
 * elapsed-time label, and the click methods pass the message's data on to the owning GUIChat.
 */
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;


/// <summary>
/// A row reuses one prefab for every message type, so each setter must turn off widgets that an
/// earlier message may have left on.
/// </summary>
public class GUIChatFullMessage : MonoBehaviour
{
	#region Variables
	/// <summary>
	/// Owning chat panel; it receives the donate and replay clicks.
	/// </summary>
	private GUIChat _chat;
	/// <summary>
	/// Row button whose interactable flag each setter sets for its message type.
	/// </summary>
	private UIButton _button;

	/// <summary>
	/// Content roots. Every setter shows NormalMsg or SimpleMsg, and the donation-request and
	/// replay setters also show Donation or Replay on top of NormalMsg.
	/// </summary>
	private GameObject _donationMsg;
	private GameObject _normalMsg;
	private GameObject _simpleMsg;
	private GameObject _replayMsg;

	private Image _leagueIconImage;
	private Image _levelBadgeImage;
	private TextMeshProUGUI _levelText;
	private GameObject _clanIcon;
	private Image _clanBgImage;
	private Image _clanSymbolImage;
	/// <summary>
	/// Alternative header containers. After a header is built, only one of them is active,
	/// depending on whether the sender has a clan.
	/// </summary>
	private GameObject _headerWithClan;
	private GameObject _headerWithoutClan;
	private TextMeshProUGUI _headerText;
	private TextMeshProUGUI _headerTextNoClan;

	/// <summary>
	/// The crown icon and crown text are shown only for shared replays and are hidden by both
	/// header builders.
	/// </summary>
	private Image _crownIcon;
	private TextMeshProUGUI _crownDiference;

	private TextMeshProUGUI _mainText;
	private TextMeshProUGUI _mainTextSimple;
	private TextMeshProUGUI _timeAgoText;

	/// <summary>
	/// Tinted grey when the request came from the local player.
	/// </summary>
	private Button _donationButton;
	private TextMeshProUGUI _percentage;
	/// <summary>
	/// Stars in the replay panel, each shown or hidden from the payload star count.
	/// </summary>
	private GameObject _star01;
	private GameObject _star02;
	private GameObject _star03;
	/// <summary>
	/// "Extra" widgets mirror the header widgets inside the replay panel and are filled from the
	/// message's enemyData rather than playerData.
	/// </summary>
	private Image _extraLeagueIconImage;
	private Image _extraLevelBadgeImage;
	private TextMeshProUGUI _extraLevelText;
	private GameObject _extraClanIcon;
	private Image _extraClanBgImage;
	private Image _extraClanSymbolImage;
	private GameObject _extraHeaderWithClan;
	private GameObject _extraHeaderWithoutClan;
	private TextMeshProUGUI _extraHeaderText;
	private TextMeshProUGUI _extraHeaderTextNoClan;

	private Image _extraCrownIcon;
	private TextMeshProUGUI _extraCrownDiference;

	/// <summary>
	/// Coordinates collected by replaceWithPositionButton and handed out by getAllPoints; the list
	/// starts empty in init.
	/// </summary>
	private List<Point> _positions;
	/// <summary>
	/// Its preferredHeight is what the parent layout uses to size this row; setTimePosition and
	/// setSize write it.
	/// </summary>
	private LayoutElement _layout;

	/// <summary>
	/// Message currently shown; every setter, click handler and updateTime reads it.
	/// </summary>
	private ChatMessageInfo _message;
	public bool _setTime;
	/// <summary>
	/// Scan cursor and output buffer for replaceWithPositionButton: _lastIndex marks where the
	/// previous match ended in plainText.
	/// </summary>
	private int _lastIndex;
	private string _tempText;
	#endregion

	#region UnityMethods
	/// <summary>
	/// Must be called before updateData. The string paths must match the prefab hierarchy exactly:
	/// transform.Find returns null for a missing child, and the chained .gameObject or GetComponent
	/// call then throws.
	/// </summary>
	public void init(GUIChat chat)
	{
		_chat = chat;

		_button = GetComponent<UIButton>();
		_donationMsg = transform.Find("Donation").gameObject;
		_normalMsg = transform.Find("NormalMsg").gameObject;
		_simpleMsg = transform.Find("SimpleMsg").gameObject;
		_replayMsg = transform.Find("Replay").gameObject;

		_leagueIconImage = transform.Find("NormalMsg/LeftSize/LeagueIcon").GetComponent<Image>();
		_levelBadgeImage = transform.Find("NormalMsg/LeftSize/LevelBadge").GetComponent<Image>();
		_levelText = transform.Find("NormalMsg/LeftSize/LevelBadge/LevelText").GetComponent<TextMeshProUGUI>();
		_headerWithClan = transform.Find("NormalMsg/RightSize/ClanAndName/WithClan").gameObject;
		_headerWithoutClan = transform.Find("NormalMsg/RightSize/ClanAndName/WithoutClan").gameObject;
		_clanIcon = transform.Find("NormalMsg/RightSize/ClanAndName/WithClan/ClanImage").gameObject;
		_clanBgImage = transform.Find("NormalMsg/RightSize/ClanAndName/WithClan/ClanImage/ClanBanner").GetComponent<Image>();
		_clanSymbolImage = transform.Find("NormalMsg/RightSize/ClanAndName/WithClan/ClanImage/ClanSymbol").GetComponent<Image>();
		_headerText = transform.Find("NormalMsg/RightSize/ClanAndName/WithClan/HeaderText").GetComponent<TextMeshProUGUI>();
		_headerTextNoClan = transform.Find("NormalMsg/RightSize/ClanAndName/WithoutClan/HeaderText").GetComponent<TextMeshProUGUI>();

		_crownIcon = transform.Find("NormalMsg/RightSize/ClanAndName/CrownIcon").GetComponent<Image>();
		_crownDiference = transform.Find("NormalMsg/RightSize/ClanAndName/CrownDiference").GetComponent<TextMeshProUGUI>();

		_mainText = transform.Find("NormalMsg/RightSize/Text").GetComponent<TextMeshProUGUI>();
		_mainTextSimple = transform.Find("SimpleMsg/Text").GetComponent<TextMeshProUGUI>();
		_timeAgoText = transform.Find("TimeAgo").GetComponent<TextMeshProUGUI>();


		_donationButton = transform.Find("Donation/Button").GetComponent<Button>();
		_percentage = transform.Find("Replay/Percentage").GetComponent<TextMeshProUGUI>();
		_star01 = transform.Find("Replay/Starts/Star01").gameObject;
		_star02 = transform.Find("Replay/Starts/Star02").gameObject;
		_star03 = transform.Find("Replay/Starts/Star03").gameObject;
		_extraLeagueIconImage = transform.Find("Replay/NormalMsg/LeftSize/LeagueIcon").GetComponent<Image>();
		_extraLevelBadgeImage = transform.Find("Replay/NormalMsg/LeftSize/LevelBadge").GetComponent<Image>();
		_extraLevelText = transform.Find("Replay/NormalMsg/LeftSize/LevelBadge/LevelText").GetComponent<TextMeshProUGUI>();
		_extraClanIcon = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithClan/ClanImage").gameObject;
		_extraClanBgImage = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithClan/ClanImage/ClanBanner").GetComponent<Image>();
		_extraClanSymbolImage = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithClan/ClanImage/ClanSymbol").GetComponent<Image>();
		_extraHeaderWithClan = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithClan").gameObject;
		_extraHeaderWithoutClan = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithoutClan").gameObject;
		_extraHeaderText = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithClan/HeaderText").GetComponent<TextMeshProUGUI>();
		_extraHeaderTextNoClan = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/WithoutClan/HeaderText").GetComponent<TextMeshProUGUI>();

		_extraCrownIcon = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/CrownIcon").GetComponent<Image>();
		_extraCrownDiference = transform.Find("Replay/NormalMsg/RightSize/ClanAndName/CrownDiference").GetComponent<TextMeshProUGUI>();

		// Created here rather than at declaration, so a row that was never initialised has no
		// list.
		_positions = new List<Point>();
		_layout = GetComponent<LayoutElement>();
	}
	#endregion

	#region PublicMethods
	/// <summary>
	/// The message is stored before setMsg and updateTime run because both read _message instead of
	/// taking it as a parameter.
	/// </summary>
	public void updateData(ChatMessageInfo message, TextFilter filter)
	{
		_message = message;
		setMsg(filter);
		updateTime();
	}

	private void setMsg(TextFilter filter)
	{
		// An unknown type falls to the default branch and changes no widgets, so the row keeps the
		// previous message's layout, although setTimePosition still runs.
		switch (_message.type)
		{
			case TID.TID_TYPE_CHAT_MSG_NORMAL:
				setNormalMsg(filter);
				break;
			case TID.TID_TYPE_CHAT_MSG_DONATION_REQUEST:
				setDonationRequestMsg(filter);
				break;
			case TID.TID_TYPE_CHAT_MSG_DONATION_DONE:
				setDonationDoneMsg(filter);
				break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_JOIN:
				setClanJoinMsg(filter);
				break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_LEFT:
				setClanLeftMsg(filter);
				break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_KICK_OUT:
				setClanKickOutMsg(filter);
				break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_PROMOTE:
				setClanPromoteMsg(filter);
				break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_DEMOTE:
				setClanDemoteMsg(filter);
				break;
			case TID.TID_TYPE_CHAT_MSG_SHARE_REPLAY:
				setClanReplayMsg(filter);
				break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_ONLINE:
				setClanOnlineMsg(filter);
				break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_OFFLINE:
				setClanOfflineMsg(filter);
				break;
			default: break;
		}
		// Runs after every type, because the height it measures depends on which content root the
		// setter left active.
		setTimePosition();
	}

	/// <summary>
	/// A free-text message from a player: the full header plus the body in the normal layout's main
	/// text.
	/// </summary>
	private void setNormalMsg(TextFilter filter)
	{
		setStandardHeaderMsg(filter);

		if (_mainText.gameObject.activeSelf == false)
		{
			_mainText.gameObject.SetActive(true);
		}

		// Without a filter, the raw text is shown unchanged.
		if (filter != null)
		{
			_mainText.text = filter.replaceBadWordsIfNecesary(_message.plainText);
		}
		else
		{
			_mainText.text = _message.plainText;
		}

		// The flag is written only while the button component is active and enabled; otherwise it
		// keeps whatever value it had before.
		if (_button.isActiveAndEnabled)
		{
			_button.interactable = true;
		}
	}

	/// <summary>
	/// A request for donations: the full header, the Donation panel, and a localised body looked up
	/// from the payload's text ID.
	/// </summary>
	private void setDonationRequestMsg(TextFilter filter)
	{
		setStandardHeaderMsg(filter);
		if (!_donationMsg.activeSelf)
		{
			_donationMsg.SetActive(true);
		}

		// Compares the sender with the local player's ID. Your own request gets the grey button,
		// and clickInDonate ignores it as well.
		if (_message.playerId == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID())
		{
			_donationButton.image.color = Color.gray;
		}
		else
		{
			_donationButton.image.color = Color.white;
		}

		if (_mainText.gameObject.activeSelf == false)
		{
			_mainText.gameObject.SetActive(true);
		}

		// The body comes from a localisation key, not from plainText, so the bad-word filter is
		// not applied here.
		_mainText.text = TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID);

		if (_button.isActiveAndEnabled)
		{
			_button.interactable = true;
		}
	}

	/// <summary>
	/// Builds a single coloured sentence in the simple layout: donor name, the "donated for"
	/// phrase, the receiver, the list of units and the arrival time.
	/// </summary>
	private void setDonationDoneMsg(TextFilter filter)
	{
		setCleanHeaderMsg();

		string unitsText = string.Empty;
		List<ChatMessageInfoDonationDataInfo> units = _message.donationData.donationUnits;
		// Each unit becomes one localised fragment with count, name and level filled in. The comma
		// separator is added only between entries, so two units give "A, B" and one unit gives
		// just "A".
		for (int i = 0; i < units.Count; i++)
		{
			// The unit's display name is looked up from its type and level through UnitModel and
			// then localised.
			string unitName = TextModel.findByNameAndReplaceLbs(UnitModel.getByTID(units[i].unit, units[i].level).getNameTID());
			KeyValuePair<string, string> param01 = new KeyValuePair<string, string>("<count>", units[i].amount.ToString());
			KeyValuePair<string, string> param02 = new KeyValuePair<string, string>("<current>", unitName);
			KeyValuePair<string, string> param03 = new KeyValuePair<string, string>("<level>", units[i].level.ToString());
			unitsText += TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_MSG_UNIT_DONATED_UNITS, param01, param02, param03);
			if (i + 1 < units.Count)
			{
				unitsText += ", ";
			}
		}

		string text = string.Empty;
		text += "<color=" + GUIChat.CHAT_PLAYER_COLOR + ">" + _message.playerName;
		text += " <color=" + GUIChat.CHAT_CLAN_DONATION_COLOR + ">" + TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_MSG_UNIT_DONATED_DONATED_FOR);
		text += " <color=" + GUIChat.CHAT_PLAYER_COLOR + ">" + _message.payLoad.enemyName;
		text += " <color=" + GUIChat.CHAT_CLAN_DONATION_COLOR + ">" + unitsText;
		text += " " + TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_MSG_UNIT_DONATED_ARRIVE_IN);
		// A positive payload time shows as a formatted remaining duration. Zero or a negative
		// value shows the localised "now" word instead.
		if (_message.payLoad.time > 0.0)
		{
			text += " <color=#FFFFFF>" + TimeUtils.getTimeString(_message.payLoad.time);
		}
		else
		{
			text += " <color=#FFFFFF>" + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_NOW);
		}

		if (_mainTextSimple.gameObject.activeSelf == false)
		{
			_mainTextSimple.gameObject.SetActive(true);
		}

		_mainTextSimple.text = text;

		if (_button.isActiveAndEnabled)
		{
			_button.interactable = false;
		}
	}

	/// <summary>
	/// The joining player's name fills the &lt;name&gt; placeholder of the payload's localised
	/// text.
	/// </summary>
	private void setClanJoinMsg(TextFilter filter)
	{
		setCleanHeaderMsg();
		KeyValuePair<string, string> param01 = new KeyValuePair<string, string>("<name>", _message.playerName);

		_mainTextSimple.text = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, param01);

		if (_button.isActiveAndEnabled)
		{
			_button.interactable = false;
		}
	}

	/// <summary>
	/// Same shape as the join message, using the payload's text ID for leaving.
	/// </summary>
	private void setClanLeftMsg(TextFilter filter)
	{
		setCleanHeaderMsg();
		KeyValuePair<string, string> param01 = new KeyValuePair<string, string>("<name>", _message.playerName);

		_mainTextSimple.text = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, param01);

		if (_button.isActiveAndEnabled)
		{
			_button.interactable = false;
		}
	}

	/// <summary>
	/// &lt;name&gt; takes the payload's enemyName and &lt;name1&gt; takes the message's playerName,
	/// so the localised text decides which of the two is shown where.
	/// </summary>
	private void setClanKickOutMsg(TextFilter filter)
	{
		setCleanHeaderMsg();

		KeyValuePair<string, string> param01 = new KeyValuePair<string, string>("<name>", _message.payLoad.enemyName);
		KeyValuePair<string, string> param02 = new KeyValuePair<string, string>("<name1>", _message.playerName);

		_mainTextSimple.text = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, param01, param02);

		if (_button.isActiveAndEnabled)
		{
			_button.interactable = false;
		}
	}

	/// <summary>
	/// The &lt;current&gt; placeholder takes the localised name of the role found by
	/// payload.roleId.
	/// </summary>
	private void setClanPromoteMsg(TextFilter filter)
	{
		setCleanHeaderMsg();

		KeyValuePair<string, string> param01 = new KeyValuePair<string, string>("<name>", _message.payLoad.enemyName);
		string currentRole = TextModel.findByNameAndReplaceLbs(ClanRoleModel.getRoleByID(_message.payLoad.roleId).ClanRoleName);
		KeyValuePair<string, string> param02 = new KeyValuePair<string, string>("<current>", currentRole);
		KeyValuePair<string, string> param03 = new KeyValuePair<string, string>("<name1>", _message.playerName);

		_mainTextSimple.text = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, param02, param01, param03);

		if (_button.isActiveAndEnabled)
		{
			_button.interactable = false;
		}
	}

	/// <summary>
	/// Identical to the promote message, with the demote text ID supplied by the payload.
	/// </summary>
	private void setClanDemoteMsg(TextFilter filter)
	{
		setCleanHeaderMsg();

		KeyValuePair<string, string> param01 = new KeyValuePair<string, string>("<name>", _message.payLoad.enemyName);
		string currentRole = TextModel.findByNameAndReplaceLbs(ClanRoleModel.getRoleByID(_message.payLoad.roleId).ClanRoleName);
		KeyValuePair<string, string> param02 = new KeyValuePair<string, string>("<current>", currentRole);
		KeyValuePair<string, string> param03 = new KeyValuePair<string, string>("<name1>", _message.playerName);

		_mainTextSimple.text = "<color=" + GUIChat.CHAT_CLAN_STATUS_COLOR + ">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, param02, param01, param03);

		if (_button.isActiveAndEnabled)
		{
			_button.interactable = false;
		}
	}

	/// <summary>
	/// Builds the standard header first and then overrides it: the body text is hidden, the crowns
	/// and the Replay panel are shown, and both participants' badges and names are rewritten from
	/// playerData and enemyData.
	/// </summary>
	private void setClanReplayMsg(TextFilter filter)
	{
		setStandardHeaderMsg(filter);

		string clanLabel = string.Empty;

		_mainText.gameObject.SetActive(false);
		_crownDiference.gameObject.SetActive(true);
		_crownIcon.gameObject.SetActive(true);
		_extraCrownDiference.gameObject.SetActive(true);
		_extraCrownIcon.gameObject.SetActive(true);
		_replayMsg.gameObject.SetActive(true);

		//left size
		if (_message.playerData.typeMap == MapTID.TID_MAP_HOME || TIDExtensions.isPVP_or_FakePVP(_message.playerData.typeMap))
		{
			if (!_leagueIconImage.gameObject.activeSelf)
			{
				_leagueIconImage.gameObject.SetActive(true);
			}
			_leagueIconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(LeaguesModel.getByTID(_message.playerData.leagueTID, _message.playerData.leagueLevel).ExportName);
		}
		else
		{
			if (_leagueIconImage.gameObject.activeSelf)
			{
				_leagueIconImage.gameObject.SetActive(false);
			}
		}

		if (!_levelBadgeImage.gameObject.activeSelf)
		{
			_levelBadgeImage.gameObject.SetActive(true);
		}
		_levelBadgeImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_level_badge_00");

		if (!_levelText.gameObject.activeSelf)
		{
			_levelText.gameObject.SetActive(true);
		}
		_levelText.text = _message.playerData.level.ToString();

		//player data
		_headerText.text = string.Empty;
		_headerTextNoClan.text = string.Empty;

		bool hasClan = false;
		if (!string.IsNullOrEmpty(_message.playerData.clanId))
		{
			hasClan = true;
			if (!_clanIcon.gameObject.activeSelf)
			{
				_clanIcon.gameObject.SetActive(true);
			}
			// SetNativeSize resets each image to its sprite's pixel size before the size is
			// doubled, so repeated updates do not compound. A 32×32 sprite ends up 64×64.
			_clanBgImage.color = ClanFlagModel.getColor(_message.playerData.clanBannerColor);
			_clanBgImage.SetNativeSize();
			_clanBgImage.rectTransform.sizeDelta *= 2;
			_clanSymbolImage.sprite = ClanFlagModel.getIconUI(_message.playerData.clanIcon);
			_clanSymbolImage.color = ClanFlagModel.getColor(_message.playerData.clanColor);
			_clanSymbolImage.SetNativeSize();
			_clanSymbolImage.rectTransform.sizeDelta *= 2;

			// Clan tag in a fixed colour, followed by a space that separates it from the name
			// appended below.
			clanLabel = "<color=#B77AC9FF>";
			KeyValuePair<string, string> param01 = new KeyValuePair<string, string>("<current>", _message.playerData.clanTag);
			clanLabel += TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, param01);
			clanLabel += "</color>";
			_headerText.text += clanLabel;
			_headerText.text += " ";

			if (!_headerWithClan.activeSelf)
			{
				_headerWithClan.SetActive(true);
			}
			if (_headerWithoutClan.activeSelf)
			{
				_headerWithoutClan.SetActive(false);
			}

		}
		else
		{
			if (!_headerWithoutClan.activeSelf)
			{
				_headerWithoutClan.SetActive(true);
			}
			if (_headerWithClan.activeSelf)
			{
				_headerWithClan.SetActive(false);
			}
			hasClan = false;
			if (_clanIcon.gameObject.activeSelf)
			{
				_clanIcon.gameObject.SetActive(false);
			}
		}

		//set player name
		clanLabel = string.Empty;
		clanLabel += "<color=" + GUIChat.CHAT_PLAYER_COLOR + ">";
		clanLabel += _message.playerData.name;
		clanLabel += "</color>";

		// The name goes into whichever header text belongs to the container made active above.
		if (hasClan)
		{
			_headerText.text += clanLabel;
		}
		else
		{
			_headerTextNoClan.text += clanLabel;
		}

		//extra left size
		if (_message.enemyData.typeMap == MapTID.TID_MAP_HOME || TIDExtensions.isPVP_or_FakePVP(_message.enemyData.typeMap))
		{

			if (!_extraLeagueIconImage.gameObject.activeSelf)
			{
				_extraLeagueIconImage.gameObject.SetActive(true);
			}
			_extraLeagueIconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(LeaguesModel.getByTID(_message.enemyData.leagueTID, _message.enemyData.leagueLevel).ExportName);
		}
		else
		{
			if (_extraLeagueIconImage.gameObject.activeSelf)
			{
				_extraLeagueIconImage.gameObject.SetActive(false);
			}
		}

		if (!_extraLevelBadgeImage.gameObject.activeSelf)
		{
			_extraLevelBadgeImage.gameObject.SetActive(true);
		}
		_extraLevelBadgeImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_level_badge_00");

		if (!_extraLevelText.gameObject.activeSelf)
		{
			_extraLevelText.gameObject.SetActive(true);
		}
		_extraLevelText.text = _message.enemyData.level.ToString();

		//extra player data
		_extraHeaderText.text = string.Empty;
		_extraHeaderTextNoClan.text = string.Empty;

		// Mirrors the player block for the second participant. hasClan is reassigned here, and the
		// enemy's name placement then depends on it.
		if (!string.IsNullOrEmpty(_message.enemyData.clanId))
		{
			hasClan = true;
			if (!_extraClanIcon.gameObject.activeSelf)
			{
				_extraClanIcon.gameObject.SetActive(true);
			}
			_extraClanBgImage.color = ClanFlagModel.getColor(_message.enemyData.clanBannerColor);
			_extraClanBgImage.SetNativeSize();
			_extraClanBgImage.rectTransform.sizeDelta *= 2;
			_extraClanSymbolImage.sprite = ClanFlagModel.getIconUI(_message.enemyData.clanIcon);
			_extraClanSymbolImage.color = ClanFlagModel.getColor(_message.enemyData.clanColor);
			_extraClanSymbolImage.SetNativeSize();
			_extraClanSymbolImage.rectTransform.sizeDelta *= 2;

			clanLabel = "<color=#B77AC9FF>";
			KeyValuePair<string, string> param01 = new KeyValuePair<string, string>("<current>", _message.enemyData.clanTag);
			clanLabel += TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, param01);
			clanLabel += "</color> ";
			_extraHeaderText.text += clanLabel;

			if (!_extraHeaderWithClan.activeSelf)
			{
				_extraHeaderWithClan.SetActive(true);
			}
			if (_extraHeaderWithoutClan.activeSelf)
			{
				_extraHeaderWithoutClan.SetActive(false);
			}

		}
		else
		{
			if (!_extraHeaderWithoutClan.activeSelf)
			{
				_extraHeaderWithoutClan.SetActive(true);
			}
			if (_extraHeaderWithClan.activeSelf)
			{
				_extraHeaderWithClan.SetActive(false);
			}
			hasClan = false;
			if (_extraClanIcon.gameObject.activeSelf)
			{
				_extraClanIcon.gameObject.SetActive(false);
			}
		}

		//set extra player name
		clanLabel = string.Empty;
		clanLabel += "<color=" + GUIChat.CHAT_PLAYER_COLOR + ">";
		clanLabel += _message.enemyData.name;
		clanLabel += "</color>";

		if (hasClan)
		{
			_extraHeaderText.text += clanLabel;
		}
		else
		{
			_extraHeaderTextNoClan.text += clanLabel;
		}

		//replay data
		_percentage.text = _message.payLoad.battlePercentage.ToString() + "%";
		_star01.SetActive(_message.payLoad.stars > 0);
		_star02.SetActive(_message.payLoad.stars > 1);
		_star03.SetActive(_message.payLoad.stars > 2);
		// Zero and positive differences get an explicit plus sign and negatives keep the minus
		// from ToString: 5 gives "+5", 0 gives "+0", -3 gives "-3".
		_crownDiference.text = (_message.payLoad.playerCrownDiference >= 0 ? "+" : string.Empty) + _message.payLoad.playerCrownDiference.ToString();
		_extraCrownDiference.text = (_message.payLoad.enemyCrownDiference >= 0 ? "+" : string.Empty) + _message.payLoad.enemyCrownDiference.ToString();

		if (_button.isActiveAndEnabled)
		{
			_button.interactable = true;
		}
	}

	/// <summary>
	/// Presence notices show plainText as is, without the bad-word filter, in the simple layout.
	/// </summary>
	private void setClanOnlineMsg(TextFilter filter)
	{
		setCleanHeaderMsg();

		if (_mainTextSimple.gameObject.activeSelf == false)
		{
			_mainTextSimple.gameObject.SetActive(true);
		}

		_mainTextSimple.text = _message.plainText;

		if (_button.isActiveAndEnabled)
		{
			_button.interactable = false;
		}
	}

	private void setClanOfflineMsg(TextFilter filter)
	{
		setCleanHeaderMsg();

		if (_mainTextSimple.gameObject.activeSelf == false)
		{
			_mainTextSimple.gameObject.SetActive(true);
		}

		_mainTextSimple.text = _message.plainText;

		if (_button.isActiveAndEnabled)
		{
			_button.interactable = false;
		}
	}

	/// <summary>
	/// Switches the row to the simple layout. It hides the player badge, clan icon and crowns,
	/// shows SimpleMsg, and hides NormalMsg, Replay and Donation.
	/// </summary>
	private void setCleanHeaderMsg()
	{
		if (_leagueIconImage.gameObject.activeSelf)
		{
			_leagueIconImage.gameObject.SetActive(false);
		}

		if (_levelBadgeImage.gameObject.activeSelf)
		{
			_levelBadgeImage.gameObject.SetActive(false);
		}

		if (_levelText.gameObject.activeSelf)
		{
			_levelText.gameObject.SetActive(false);
		}

		if (_clanIcon.gameObject.activeSelf)
		{
			_clanIcon.gameObject.SetActive(false);
		}

		if (_crownDiference.gameObject.activeSelf)
		{
			_crownDiference.gameObject.SetActive(false);
		}

		if (_crownIcon.gameObject.activeSelf)
		{
			_crownIcon.gameObject.SetActive(false);
		}

		// Re-enables the main text that the replay setter hides. Its NormalMsg parent is hidden
		// here, so nothing becomes visible yet.
		if (_mainText.gameObject.activeSelf == false)
		{
			_mainText.gameObject.SetActive(true);
		}

		if (_normalMsg.gameObject.activeSelf)
		{
			_normalMsg.gameObject.SetActive(false);
		}

		if (!_simpleMsg.gameObject.activeSelf)
		{
			_simpleMsg.gameObject.SetActive(true);
		}

		if (_replayMsg.gameObject.activeSelf)
		{
			_replayMsg.gameObject.SetActive(false);
		}

		if (_donationMsg.activeSelf)
		{
			_donationMsg.SetActive(false);
		}

	}

	/// <summary>
	/// Switches to the normal layout and fills the sender header from playerData: league icon,
	/// level badge, optional clan flag and tag, and the coloured name.
	/// </summary>
	private void setStandardHeaderMsg(TextFilter filter)
	{
		if (_donationMsg.activeSelf)
		{
			_donationMsg.SetActive(false);
		}

		if (_replayMsg.gameObject.activeSelf)
		{
			_replayMsg.gameObject.SetActive(false);
		}

		if (!_normalMsg.activeSelf)
		{
			_normalMsg.gameObject.SetActive(true);
		}

		if (_simpleMsg.activeSelf)
		{
			_simpleMsg.gameObject.SetActive(false);
		}

		string text = string.Empty;

		if (!_leagueIconImage.gameObject.activeSelf)
		{
			_leagueIconImage.gameObject.SetActive(true);
		}
		// The league icon is shown here regardless of map type. Only the replay setter applies the
		// map check.
		_leagueIconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(LeaguesModel.getByTID(_message.playerData.leagueTID, _message.playerData.leagueLevel).ExportName);

		if (!_levelBadgeImage.gameObject.activeSelf)
		{
			_levelBadgeImage.gameObject.SetActive(true);
		}
		_levelBadgeImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_level_badge_00");

		if (!_levelText.gameObject.activeSelf)
		{
			_levelText.gameObject.SetActive(true);
		}
		_levelText.text = _message.playerData.level.ToString();

		_headerText.text = string.Empty;
		_headerTextNoClan.text = string.Empty;

		bool hasClan = false;
		// Clan presence is decided by _message.getClanId(), while the flag colours and tag below
		// are read from playerData.
		if (!string.IsNullOrEmpty(_message.getClanId()))
		{
			hasClan = true;
			if (!_clanIcon.gameObject.activeSelf)
			{
				_clanIcon.gameObject.SetActive(true);
			}
			_clanBgImage.color = ClanFlagModel.getColor(_message.playerData.clanBannerColor);
			_clanBgImage.SetNativeSize();
			_clanBgImage.rectTransform.sizeDelta *= 2;
			_clanSymbolImage.sprite = ClanFlagModel.getIconUI(_message.playerData.clanIcon);
			_clanSymbolImage.color = ClanFlagModel.getColor(_message.playerData.clanColor);
			_clanSymbolImage.SetNativeSize();
			_clanSymbolImage.rectTransform.sizeDelta *= 2;

			text = "<color=#B77AC9FF>";
			KeyValuePair<string, string> param01 = new KeyValuePair<string, string>("<current>", _message.playerData.clanTag);
			text += TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, param01);
			text += "</color> ";
			_headerText.text += text;

			if (!_headerWithClan.activeSelf)
			{
				_headerWithClan.SetActive(true);
			}
			if (_headerWithoutClan.activeSelf)
			{
				_headerWithoutClan.SetActive(false);
			}

		}
		else
		{
			if (!_headerWithoutClan.activeSelf)
			{
				_headerWithoutClan.SetActive(true);
			}
			if (_headerWithClan.activeSelf)
			{
				_headerWithClan.SetActive(false);
			}
			if (_clanIcon.gameObject.activeSelf)
			{
				_clanIcon.gameObject.SetActive(false);
			}
			hasClan = false;
		}

		text = string.Empty;

		text += "<color=" + GUIChat.CHAT_PLAYER_COLOR + ">";
		// The header uses the message's playerName, whereas the replay setter uses
		// playerData.name.
		text += _message.playerName;
		text += "</color>";

		if (hasClan)
		{
			_headerText.text += text;
		}
		else
		{
			_headerTextNoClan.text += text;
		}


		// Crowns are hidden here. The replay setter turns them back on after calling this.
		if (_crownIcon.gameObject.activeSelf)
		{
			_crownIcon.gameObject.SetActive(false);
		}

		if (_crownDiference.gameObject.activeSelf)
		{
			_crownDiference.gameObject.SetActive(false);
		}

		if (!_timeAgoText.gameObject.activeSelf)
		{
			_timeAgoText.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Measures the content height, moves the time label below it and sizes the row. Replay is
	/// checked before normal because the replay layout keeps NormalMsg active too.
	/// </summary>
	public void setTimePosition()
	{
		float textHeight = 0f;

		if (_replayMsg.activeSelf)
		{
			textHeight = _replayMsg.transform.GetComponent<RectTransform>().sizeDelta.y;
		}
		else if (_normalMsg.activeSelf)
		{
			// Forces TextMeshPro to recompute its preferred height and the ContentSizeFitter to
			// apply it immediately, so sizeDelta reflects the new text in this same call.
			_mainText.CalculateLayoutInputVertical();
			_mainText.transform.GetComponent<ContentSizeFitter>().SetLayoutVertical();
			
			textHeight = _mainText.rectTransform.sizeDelta.y;
			// The normal layout adds 44 units above the body. With a 60-unit body the label moves
			// to y = -104 and the row's preferredHeight becomes 139.
			textHeight += 44f;

		}
		else
		{
			_mainTextSimple.transform.GetComponent<ContentSizeFitter>().SetLayoutVertical();
			textHeight = _mainTextSimple.rectTransform.sizeDelta.y;
		}

		// -Vector3.up * h is (0, -h, 0), which places the label h units down from its anchor.
		_timeAgoText.rectTransform.anchoredPosition = -Vector3.up * textHeight;
		// Row height is the label offset plus 35 units.
		_layout.preferredHeight = -_timeAgoText.rectTransform.anchoredPosition.y + 35f;

		// Stops any poll left over from the row's previous message before a new one starts, so
		// only one setSize loop runs per row.
		CancelInvoke();
		InvokeRepeating(nameof(setSize), 0.017f, 0.017f);
	}

	/// <summary>
	/// Polled about every 17 ms. It re-reads the content height without forcing a layout pass.
	/// While that height equals the offset already applied, polling continues. The first time it
	/// differs, the label and row height are updated and polling stops.
	/// </summary>
	private void setSize()
	{
		float newH = 0f;
		if (_replayMsg.activeSelf)
		{
			newH = _replayMsg.transform.GetComponent<RectTransform>().sizeDelta.y;
		}
		else
		{
			// Uses the same rule as setTimePosition: the main text plus 44 in the normal layout,
			// or the simple text alone.
			newH = (_normalMsg.activeSelf ? _mainText : _mainTextSimple).rectTransform.sizeDelta.y + (_normalMsg.activeSelf ? 44 : 0);
		}

		if (newH != -_timeAgoText.rectTransform.anchoredPosition.y)
		{
			_timeAgoText.rectTransform.anchoredPosition = -Vector3.up * newH;
			_layout.preferredHeight = -_timeAgoText.rectTransform.anchoredPosition.y + 35f;
			CancelInvoke();
		}
	}

	/// <summary>
	/// Handles one regex match of a coordinate pair in plainText. The matched text is split on
	/// comma, X, x, space or period, and the first two pieces are parsed as integers, so "12,34"
	/// gives Point(12, 34). The pieces must be plain digits, or int.Parse throws.
	/// </summary>
	private bool replaceWithPositionButton(Match match)
	{
		string str = _message.plainText.Substring(match.Index, match.Length);
		string[] pos = str.Split(new char[] { ',', 'X', 'x', ' ', '.' });
		Point tempPos = new Point(int.Parse(pos[0]), int.Parse(pos[1]));
		_positions.Add(tempPos);


		// Appends the text between the previous match and this one, then the match itself
		// underlined and coloured. For "go 10,20 now" with a match at index 3 and length 5, it
		// appends "go " plus the wrapped "10,20" and sets _lastIndex to 8. Text after the last
		// match is not appended here.
		_tempText += _message.plainText.Substring(_lastIndex, match.Index - _lastIndex);
		_tempText += "<u><color=#00F4FFFF>";
		_tempText += _message.plainText.Substring(match.Index, match.Length);
		_tempText += "</color></u>";

		_lastIndex = match.Index + match.Length;
		return true;
	}

	/// <summary>
	/// Public so the chat can refresh the label without rebuilding the row. The remaining-time
	/// value is negated before formatting, so a timestamp in the past is shown as an elapsed
	/// duration inside the localised "time ago" text.
	/// </summary>
	public void updateTime()
	{
		double time = GlobalTimePlanner.Instance.remainingTimeSec(_message.timeMsg);
		string timeText = TimeUtils.getTimeString(-time);
		KeyValuePair<string, string> param01 = new KeyValuePair<string, string>("<current>", timeText);
		_timeAgoText.text = TextModel.findByNameAndReplaceLbs(TID.TID_BATTLE_LOG_TIME_AGO, param01);
	}

	/// <summary>
	/// Returns the live list itself, so callers see later additions and can change its contents.
	/// </summary>
	public List<Point> getAllPoints()
	{
		return _positions;
	}

	public ChatMessageInfo getMessage()
	{
		return _message;
	}

	/// <summary>
	/// Returns true for every message type, independent of the button's interactable flag.
	/// </summary>
	public bool isClickable()
	{
		return true;
	}

	/// <summary>
	/// Does nothing for the local player's own request. Otherwise it passes the requester's name
	/// and ID to the chat panel.
	/// </summary>
	public void clickInDonate()
	{
		if (_message.playerId != Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID())
		{
			_chat.clickInDonate(_message.playerName, _message.playerId);
		}
	}

	/// <summary>
	/// Passes the replay ID and its expiry time from the payload to the chat panel.
	/// </summary>
	public void clickInWatchReplay()
	{
		_chat.clickInWatchReplay(_message.payLoad.replayID, _message.payLoad.replayExpireTime);
	}
	#endregion
}
