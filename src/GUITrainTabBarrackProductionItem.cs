/*
 * Shows one queued unit group in the barrack panel with its icon and an "xN" count, and greys
 * itself when the group does not fit the population. Its remove element turns taps and holds into
 * removal requests. Each removal step lowers the shown amount locally and adds to _removingNumber.
 * A single tap sends the count at once; a hold builds it up and sends the total in onFinishHold.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class GUITrainTabBarrackProductionItem : MonoBehaviour {	
	private GUITrainTabBarrackProduction _barrackProduction;
	private UnitModel _model;
	private Image _graphic;
	private TextMeshProUGUI _amountText;
	private ObscuredInt _amount;
	private Image _unlockButton;
	public GUIHoldElement _removeElement;
	/// <summary>
	/// Queue-entry index sent back on removal; the two parts of a split group share it.
	/// </summary>
	public int _index;
	/// <summary>
	/// Removals already shown but not yet sent to the barrack.
	/// </summary>
	public int _removingNumber;

	private bool _fitInPopulation;
	
	/// <summary>
	/// _removeElement must be assigned on the prefab; init registers clickInRemove and onFinishHold
	/// as its callbacks.
	/// </summary>
	public void init(GUITrainTabBarrackProduction barrackProduction, UnitModel info, int index, bool fitInPopulation) {
		_fitInPopulation = fitInPopulation;
		_graphic = transform.Find("Graphic").GetComponent<Image>();
		_amountText = transform.Find("Amount").GetComponent<TextMeshProUGUI>();
		
		_barrackProduction = barrackProduction;
		
		Sprite graphic = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(info.IconExportName);
		_graphic.sprite = graphic;
		gameObject.name = "Unit " + info.Name;
		_model = info;
		_index = index;
		_removingNumber = 0;
		_removeElement.init(clickInRemove, onFinishHold);
		setColorCanFit(_fitInPopulation);
	}
	
	public void updateData(int amount) {
		_amount = (ObscuredInt)amount;
		_amountText.text = "x" + _amount;
	}
	
	public void setColorCanFit(bool fitInPopulation) {
		GetComponent<Image>().color = fitInPopulation ? Color.white : Color.gray;
	}

	//Method used when we need to edit the list but without use the removeProduction thas destroy all the elements
	public void setAmount(int amount) {
		_amount = (ObscuredInt)amount;
		updateData(_amount);
	}

	public void modifyAmount(int amountToAdd) {
		_amount = (ObscuredInt)(_amount + amountToAdd);
		updateData(_amount);
	}

	public int getAmount() {
		return _amount;
	}
	
	#region Actions
	/// <summary>
	/// Ignored during the tutorial. A hold whose amount reaches zero is ended through finish; a tap
	/// sends its count at once.
	/// </summary>
	public void clickInRemove() {
		if (SingletonMono<GameInfo>.Instance.playingTutorial) {
			return;
		}
		
		if (_amount > 0) {
			_removingNumber++;
			modifyAmount(-1);
		}
		if (_removingNumber > 0) {
			//If the button only pressed, then kill it
			if (!_removeElement.isHolding()) {
				_barrackProduction.clickInRemove(_model, _removingNumber, _index, _fitInPopulation);
				_removingNumber = 0;
			} else if (_amount <= 0) {
				_removeElement.finish();
			}
		} 
	}
	
	/// <summary>
	/// Resetting to zero after sending keeps the same removals from being sent twice.
	/// </summary>
	public void onFinishHold() {
		if (_removingNumber > 0) {
			_barrackProduction.clickInRemove(_model, _removingNumber, _index, _fitInPopulation);
			_removingNumber = 0;
		}
	}
	#endregion
	
	public ICommonModel getModel() {
		return _model;
	}
	
	public TID getTID() {
		return _model.getTID();
	}
}
