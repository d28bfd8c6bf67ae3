/*
 * Shows which main-building level a player needs to join a tournament, next to their current
 * bracket. Init must run first. Open fills in the bracket and the requirement text before it
 * activates the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIShowdownTownhallRequiredView : MonoBehaviour {

	public TextMeshProUGUI Text;
	
	public TextMeshProUGUI		BracketText;
	public UnityEngine.UI.Image BracketImage;

	private Showdown _showdown;

	public void Init(Showdown showdown) { 
		_showdown = showdown;
	}
	
	public void Open() {
		//init bracket
		string bracketId = _showdown.Player.getPlayerInfo().getBracket();
		ShowdownModel bracket = ShowdownModel.FindByName(bracketId);
		BracketImage.sprite = Prot2DSpriteCache.Instance.getGUISprite(bracket.ExportName);
		BracketText.text = TextModel.findByNameAndReplaceLbs(bracket.BracketName);
		
		//init text
		var level = GlobalsModel.FindByName("SHOWDOWN_TOWNHALL_LEVEL_REQ").NumberValue;
		// The "<level>" token in the localized text is replaced with the configured level number.
		var pair = new KeyValuePair<string, string>("<level>", level.ToString());
		Text.text = TextModel.findByNameAndReplaceLbs("TID_SHOWDOWN_TOWNHALL_REQ", pair);
		
		gameObject.SetActive(true);
	}
	
	public void Close() {
		gameObject.SetActive(false);
	}
	
}
