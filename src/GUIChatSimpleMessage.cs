/*
 * Builds one line of TextMeshPro rich text from a ChatMessageInfo and shows it on the label of the
 * child object named "Text". updateData clears the shared _msg buffer and picks a builder by
 * message type. Each builder appends color tags, names and localized text from TextModel into that
 * buffer. The finished buffer is then written to the label. Player-written text goes through the
 * TextFilter. System messages fill localized templates by swapping placeholders such as "<name>"
 * for values from the message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIChatSimpleMessage : MonoBehaviour {
	
	private TMPro.TextMeshProUGUI _text;
	private ChatMessageInfo _message;
	private string _msg;
	private TextFilter _filter;
	private bool _initialized;

	public void Awake()
	{
		init();
	}

	/// <summary>
	/// Caches the label found on the child named "Text". updateData calls this whenever the flag is
	/// unset, so the label is found even if updateData runs before Awake.
	/// </summary>
	public void init()
	{
		if(_initialized) return;
		_text = transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>();
	}

	public void updateData(ChatMessageInfo message, TextFilter filter)
	{
		if(!_initialized) init();
		_filter = filter;
		_message = message;
		// The buffer must be cleared here because most builders append to it. Without this, text
		// from the previously shown message would stay in front of the new one. A type not listed
		// in the switch leaves the label empty.
		_msg = string.Empty;

		switch(_message.type)
		{
			case TID.TID_TYPE_CHAT_MSG_NORMAL:
			setNormalMsg();
			break;
			case TID.TID_TYPE_CHAT_MSG_DONATION_REQUEST:
			setDonationRequestMsg();
			break;
			case TID.TID_TYPE_CHAT_MSG_DONATION_DONE:
			setDonationDoneMsg();
			break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_JOIN:
			setClanJoinMsg();
			break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_LEFT:
			setClanLeftMsg();
			break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_KICK_OUT:
			setClanKickOutMsg();
			break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_PROMOTE:
			setClanPromoteMsg();
			break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_DEMOTE:
			setClanDemoteMsg();
			break;
			case TID.TID_TYPE_CHAT_MSG_SHARE_REPLAY:
			setClanReplayMsg();
			break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_ONLINE:
			setClanOnlineMsg();
			break;
			case TID.TID_TYPE_CHAT_MSG_CLAN_OFFLINE:
			setClanOfflineMsg();
			break;
		}
		_text.text = _msg;
	}

	private void setNormalMsg()
	{
		setMsgStarter();
		// Only normal messages pass their text through the bad-word filter. The other types build
		// their text from localized templates and stored names.
		_msg += " " + _filter.replaceBadWordsIfNecesary(_message.plainText);
	}

	private void setDonationRequestMsg()
	{
		setMsgStarter();
		_msg += " " + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID);

		// This color tag is not closed, so its color applies to the rest of the line.
		_msg += "<color="+GUIChat.CHAT_CLAN_STATUS_COLOR+"> [" + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_DONATION) +"]";
	}

	private void setDonationDoneMsg()
	{
		// Builds one localized phrase per donated unit and joins them with ", ", adding none after
		// the last one; three units give "a, b, c". Each phrase fills "<count>" with the amount,
		// "<current>" with the unit name looked up by unit and level, and "<level>" with the
		// level.
		var unitsString = string.Empty;
		List<ChatMessageInfoDonationDataInfo> units = _message.donationData.donationUnits;
		for(int i = 0; i < units.Count; i++)
		{
			string unitName = TextModel.findByNameAndReplaceLbs(BaseModel<UnitModel>.getByTID(units[i].unit, units[i].level).getNameTID());
			var p1 = new KeyValuePair<string, string>("<count>", units[i].amount+"");
			var p2 = new KeyValuePair<string, string>("<current>", unitName);
			var p3 = new KeyValuePair<string, string>("<level>", units[i].level+"");
			unitsString += TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_MSG_UNIT_DONATED_UNITS, p1, p2, p3);
			
			if(i+1 < units.Count)	unitsString += ", ";
		}
		
		string msg = string.Empty;
		msg += "<color="+GUIChat.CHAT_PLAYER_COLOR+">"+ _message.playerName;
		msg += " <color="+GUIChat.CHAT_CLAN_DONATION_COLOR+">"+TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_MSG_UNIT_DONATED_DONATED_FOR);
		msg += " <color="+GUIChat.CHAT_PLAYER_COLOR+">"+_message.payLoad.enemyName;
		msg += " <color="+GUIChat.CHAT_CLAN_DONATION_COLOR+">"+unitsString;
		msg += " "+TextModel.findByNameAndReplaceLbs(TID.TID_CHAT_MSG_UNIT_DONATED_ARRIVE_IN);
		
		// A positive time is shown as a duration from TimeUtils. Zero or a negative value shows
		// the localized word for "now" instead.
		if(_message.payLoad.time > 0)
		{
			msg += " <color=#FFFFFF>"+TimeUtils.getTimeString(_message.payLoad.time, false, 1);
		}
		else
		{
			msg += " <color=#FFFFFF>"+TextModel.findByNameAndReplaceLbs(TID.TID_WORD_NOW);
		}
		
		// This builder assigns _msg rather than appending to it, so the text is built in the local
		// msg first.
		_msg = msg;
	}

	private void setClanJoinMsg()
	{
		KeyValuePair<string, string> prm = new KeyValuePair<string, string>("<name>", _message.playerName);
		_msg += "<color="+GUIChat.CHAT_CLAN_STATUS_COLOR+">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, prm);
	}

	private void setClanLeftMsg()
	{
		KeyValuePair<string, string> prm = new KeyValuePair<string, string>("<name>", _message.playerName);
		_msg += "<color="+GUIChat.CHAT_CLAN_STATUS_COLOR+">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, prm);
	}
	
	private void setClanKickOutMsg()
	{
		// The template gets "<name1>" from the message's playerName and "<name>" from the
		// payload's enemyName.
		KeyValuePair<string, string> prm = new KeyValuePair<string, string>("<name>", _message.payLoad.enemyName);
		KeyValuePair<string, string> prm1 = new KeyValuePair<string, string>("<name1>", _message.playerName);
		_msg += "<color="+GUIChat.CHAT_CLAN_STATUS_COLOR+">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, prm1, prm);
	}

	private void setClanPromoteMsg()
	{
		KeyValuePair<string, string> prm = new KeyValuePair<string, string>("<name>", _message.payLoad.enemyName);
		// The role ID from the payload is turned into a localized rank name and passed to the
		// template as "<current>". setClanDemoteMsg is built the same way.
		string rankName = TextModel.findByNameAndReplaceLbs(ClanRoleModel.getRoleByID(_message.payLoad.roleId).ClanRoleName);
		KeyValuePair<string, string> rankPrm = new KeyValuePair<string, string>("<current>", rankName);
		KeyValuePair<string, string> prm1 = new KeyValuePair<string, string>("<name1>", _message.playerName);
		_msg += "<color="+GUIChat.CHAT_CLAN_STATUS_COLOR+">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, prm1, rankPrm,prm);
	}
	
	private void setClanDemoteMsg()
	{
		KeyValuePair<string, string> prm = new KeyValuePair<string, string>("<name>", _message.payLoad.enemyName);
		string rankName = TextModel.findByNameAndReplaceLbs(ClanRoleModel.getRoleByID(_message.payLoad.roleId).ClanRoleName);
		KeyValuePair<string, string> rankPrm = new KeyValuePair<string, string>("<current>", rankName);
		KeyValuePair<string, string> prm1 = new KeyValuePair<string, string>("<name1>", _message.playerName);
		_msg += "<color="+GUIChat.CHAT_CLAN_STATUS_COLOR+">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, prm1, rankPrm,prm);
	}

	private void setClanReplayMsg()
	{
		// The bracketed clan tag is added only when the side has a non-empty clanId. The enemy
		// side below follows the same rule.
		if(!string.IsNullOrEmpty(_message.playerData.clanId))
		{
			_msg += "<color="+GUIChat.CHAT_CLAN_COLOR+">["+_message.playerData.clanTag+"]</color>";
		}
		_msg += "<color="+GUIChat.CHAT_PLAYER_COLOR+">["+_message.playerData.name+"]:</color>";
		_msg += " <color="+GUIChat.CHAT_CLAN_STATUS_COLOR+">" + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_VERSUS);
		if(!string.IsNullOrEmpty(_message.enemyData.clanId))
		{
			_msg += "<color="+GUIChat.CHAT_CLAN_COLOR+">["+_message.enemyData.clanTag+"]</color>";
		}
		_msg += " <color="+GUIChat.CHAT_PLAYER_COLOR+">["+_message.enemyData.name+"]:</color>";
		// Adds the payload's battlePercentage with a "%" sign.
		_msg += " <color="+GUIChat.CHAT_CLAN_STATUS_COLOR+">"+_message.payLoad.battlePercentage+"%";
		_msg += "<color="+GUIChat.CHAT_CLAN_STATUS_COLOR+"> [" + TextModel.findByNameAndReplaceLbs(TID.TID_WORD_REPLAY) +"]";
	}

	private void setClanOnlineMsg()
	{
		KeyValuePair<string, string> prm = new KeyValuePair<string, string>("<name>", _message.playerName);
		_msg += "<color="+GUIChat.CHAT_CLAN_STATUS_COLOR+">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, prm);
	}

	private void setClanOfflineMsg()
	{
		KeyValuePair<string, string> prm = new KeyValuePair<string, string>("<name>", _message.playerName);
		_msg += "<color="+GUIChat.CHAT_CLAN_STATUS_COLOR+">" + TextModel.findByNameAndReplaceLbs(_message.payLoad.textTID, prm);
	}

	private void setMsgClanDonation()
	{
		
	}

	private void setMsgStarter()
	{
		// The check uses getClanId(), but the tag shown comes from playerData.clanTag. The result
		// is a "[tag][name]:" prefix, or just "[name]:" when there is no clan.
		if(!string.IsNullOrEmpty(_message.getClanId()))
		{
			_msg += "<color="+GUIChat.CHAT_CLAN_COLOR+">["+_message.playerData.clanTag+"]</color>";
		}
		_msg += "<color="+GUIChat.CHAT_PLAYER_COLOR+">["+_message.playerName+"]:</color>";
	}

	public void updateTime()
	{
	}
}
