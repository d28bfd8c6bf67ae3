/*
 * Fills and shows a showdown entry panel. Init must run before Open, because Open reads the stored
 * showdown to set the bracket icon and name, the star count and fill bar, and the start button;
 * Close only hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class EnterShowdownView : MonoBehaviour
{
		public TextMeshProUGUI StartsText;
		public TextMeshProUGUI BracketText;
		public Image BracketImage;
		public Image FillBar;
		public Button StartButton;
		Showdown _showdown;
		
		public void Init(Showdown showdown)
		{
			_showdown = showdown;
		}

		public void Open()
		{
				gameObject.SetActive(true);
				string bracket = _showdown.Player.getPlayerInfo ().getBracket ();
				ShowdownModel model = ShowdownModel.FindByName (bracket, 1);
				BracketImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite (model.ExportName);
				BracketText.text = TextModel.findByNameAndReplaceLbs (model.BracketName, new KeyValuePair<string, string>[0]);
				StartsText.text = _showdown.EnterStarsShowdown + "/" + _showdown.MaxEnterStarsShowdown;
				// The casts keep the division fractional, so 3 of 5 stars gives a fill of 0.6.
				FillBar.fillAmount = _showdown.EnterStarsShowdown / (float)_showdown.MaxEnterStarsShowdown;
				StartButton.gameObject.SetActive (_showdown.CanEnterShowdown);
				// Clearing first means that opening the panel again never stacks duplicate join
				// handlers on the button.
				StartButton.onClick.RemoveAllListeners ();
				StartButton.onClick.AddListener (new UnityEngine.Events.UnityAction (_showdown.ShowdownJoin));
		}
		public void Close()
		{
				gameObject.SetActive(false);
		}

}
