/*
 * Shows one revealed card: init caches the amount text, background, unit image and hero image, and
 * updateData sets the "x" count text. updateData then puts the model's sprite into the hero image
 * for hero TIDs or into the unit image otherwise. The matching image is activated and the other
 * deactivated, so only one shows.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Cocos2D;

/*
 * GUIChestOpeningItem
 */
public class GUIChestOpeningItem : MonoBehaviour {
	
	/*
	 * private
	 */
	private TextMeshProUGUI _cardText;
	private Image _bg;
	private Image _unitImage;
	private Image _heroImage;
	
	
	/*
	 * public
	 */
	public void init() {
		_cardText = transform.Find("CardAmountText").GetComponent<TextMeshProUGUI>();
		_bg = transform.Find("BG").GetComponent<Image>();
		_unitImage = transform.Find("UnitImage").GetComponent<Image>();
		_heroImage = transform.Find("HeroImage").GetComponent<Image>();
	}
	
	
	public void updateData(ICommonModel model, int cardsAmount, int dust) {
		_cardText.text = "x" + cardsAmount;
		// A card shown after one of the other kind hides the stale image, and each image is only
		// toggled when its state actually differs.
		if(TIDExtensions.isHero(model.getTID())) {
			_heroImage.sprite = model.getUISprite(); 
			if(!_heroImage.gameObject.activeSelf) {
				_heroImage.gameObject.SetActive(true);
			} 
			
			if(_unitImage.gameObject.activeSelf) {
				_unitImage.gameObject.SetActive(false);
			}
		} else {
			_unitImage.sprite = model.getUISprite();
			if(!_unitImage.gameObject.activeSelf) {
				_unitImage.gameObject.SetActive(true);
			}
			
			if(_heroImage.gameObject.activeSelf) {
				_heroImage.gameObject.SetActive(false);
			}
		}
	}
}
