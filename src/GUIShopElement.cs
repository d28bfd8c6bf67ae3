using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Cocos2D;

/// <summary>
/// Element that represents an article in the shop
/// </summary>
public class GUIShopElement : MonoBehaviour
{
	// UI Game Object
	protected Image _background;		// Background of panel
	protected Image _image;				// Image of article
	protected Image _button;			// Button (to show imgWalletagain the button)
	protected TextMeshProUGUI _costTextButton;	// Cost of the item
	protected Image _costResourceImage;			// First Resource in the button

	protected TextMeshProUGUI _costTextButton2;	// Cost of the item
	protected Image _costResourceImage2;			// Second Resource in the button
	// Information about the resource or building.
	protected IShopElementData _data;

	// If the button blocked
	protected bool _block;
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		init();
	}

	/// <summary>
	/// Initialize all the GUI properties
	/// </summary>
	public virtual void init()
	{
		// Initialize the common GUI properties
		_background = GetComponent<Image>();
		_image = transform.Find ("Content/Graphic").GetComponent<Image>();
		_costTextButton = transform.Find ("Footer/Resources/Price").GetComponent<TextMeshProUGUI>();
		_costResourceImage = transform.Find ("Footer/Resources/ResourceImage").GetComponent<Image>();

		Transform trans2 = transform.Find ("Footer/Resources/Price2");
		if(trans2 != null)
		{
			_costTextButton2 = trans2.GetComponent<TextMeshProUGUI>();
			_costTextButton2.gameObject.SetActive(false);
		}

		Transform trans3 = transform.Find ("Footer/Resources/ResourceImage2");
		if(trans3 != null)
		{
			_costResourceImage2 = trans3.GetComponent<Image>();
			_costResourceImage2.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Update the dataa that represents the building
	/// </summary>
	/// <param name='info'>
	/// Info about the building
	/// </param>
	public virtual void updateData(IShopElementData info)
	{
		_block = false;
		_data = info;

		// Conmmon GUI update
		transform.Find ("Header/Text").GetComponent<TextMeshProUGUI>().text = _data.getName();
		_image.sprite = _data.getImage();
		GetComponent<UIButton>().interactable = true;
	}

	/// <summary>
	/// Paints the white.
	/// </summary>
	protected void paintWhite()
	{
		_background.color = Color.white;
	}

	/// <summary>
	/// Paints the gray.
	/// </summary>
	protected void paintGray()
	{
		_background.color = Color.grey;
	}

	/// <summary>
	/// Raises the pointer click event.
	/// </summary>
	public virtual void click()
	{
		if(this is GUIShopBillingElement || this is GUIShopBuilderOfferElement)
		{
			GlobalTimePlanner timePlanner = SingletonMono<GlobalTimePlanner>.Instance;
			timePlanner.createAndRegisterTimePlanerNow(AdminID.getNextValidID(),
			                                           0.15f,
			                                           new InvokeTimeFinish(continueClick),
			                                           0.15f,
			                                           1.0f);
		}
		else
		{
			continueClick();
		}
	}

	/// <summary>
	/// Continues the click.
	/// </summary>
	public void continueClick()
	{
		GUIShopDialog guiShopDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ShopDialog).GetComponent<GUIShopDialog>();
		guiShopDialog.clickInShopElement(this, _data, _block);
	}

	/// <summary>
	/// Gets the data associated to the guiElement
	/// </summary>
	/// <returns>
	/// The data.
	/// </returns>
	public IShopElementData getData()
	{
		return _data;
	}
}
