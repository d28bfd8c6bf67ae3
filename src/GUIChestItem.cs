/*
 * Holds a chest's sprite and the ChestProperties it stands for. init caches the child Image and
 * must run before updateData, which sets the sprite from the model and stores the chest (null when
 * none is given).
 */
using Cocos2D;
using UnityEngine;
using UnityEngine.UI;

/*
 * GUIChestItem
 */
public class GUIChestItem : MonoBehaviour {
	/*
	 * public
	 */
	public void init() {
		_image = GetComponentInChildren<Image>();
	}
	
	
	public void updateData(ChestProbabilityModel chestModel, ChestProperties chest = null) {
		_chest = chest;
		_image.sprite = ChestProbabilityModel.getChestSprite(chestModel); 
	}
	
	public ChestProperties getChest() {
		return _chest; 
	}
	
	/*
	 * private
	 */
	private Image _image;
	private ChestProperties _chest;
}
