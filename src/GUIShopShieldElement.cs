using UnityEngine;
using TMPro;

using Cocos2D;

/// <summary>
/// Element that represents a shield in the shop
/// </summary>
public class GUIShopShieldElement : GUIShopElement
{
	// UI Game Object
	private TextMeshProUGUI _textTime;	// Time to build property widget

	/// <summary>
	/// Whether the info is being shown or the imgae
	/// </summary>
	public GameObject _infoPanel;
	public bool _showingInfo;
	public bool _doingAnimation;
	public TextMeshProUGUI _infoNameText;
	public TextMeshProUGUI _infoDescText;

	/// <summary>
	/// Initialize all the GUI properties
	/// </summary>
	public override void init()
	{
		base.init();
		// Initialize the building GUI properties
		_textTime = transform.Find("Footer/Time").GetComponent<TextMeshProUGUI>();
		_infoPanel = transform.Find ("Info").gameObject;
		_infoNameText = transform.Find ("Info/Name").GetComponent<TextMeshProUGUI>();
		_infoDescText = transform.Find ("Info/Description").GetComponent<TextMeshProUGUI>();
	}

	/// <summary>
	/// Update the dataa that represents the building
	/// </summary>
	/// <param name='info'>
	/// Info about the building
	/// </param>
	public override void updateData(IShopElementData info)
	{
		// Update base class
		base.updateData(info);
		
		// Update time element
		string time = _data.getTimeBuiltStr(false);
		_textTime.text = time;
		_showingInfo = false;
		_infoPanel.SetActive(false);
		_infoNameText.text = info.getName();
		_infoDescText.text = info.getDescription();

		// Image of resource
		_costResourceImage.sprite = _data.getCostResourceImage();
		
		// Text color show
		_costTextButton.text = string.Empty + _data.getCost();
		if(!SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.Shop).GetComponent<GUIShop>().checkResource(_data.getCostResource(), (int)_data.getCost()))
		{
			_costTextButton.color = Color.red;
		}
		else
		{
			_costTextButton.color = Color.white;
		}
	}
	/// <summary>
	/// Raises the pointer click event.
	/// </summary>
	public override void click()
	{		
		if(_doingAnimation)
		{
			return;
		}
		
		if(!_showingInfo)
		{
			base.click();
		}
		else
		{
			// startFlipAnimation
			startFlipAnimation();
		}
	}
	
	/// <summary>
	/// Click in the info "button"
	/// </summary>
	public void clickInInfo()
	{
		if(_doingAnimation == false)
		{
			startFlipAnimation();
		}
	}
	
	/// <summary>
	/// Starts the animation that shows the info
	/// </summary>
	public void startFlipAnimation()
	{
		_doingAnimation = true;
		float time = 0.2f;
		GlobalTimePlanner timePlanner = SingletonMono<GlobalTimePlanner>.Instance;
		timePlanner.createAndRegisterTimePlanerNow(AdminID.getNextValidID(),
		                                           time,
		                                           new InvokeTimeFinish(secondFlipAnimation),
		                                           1,
		                                           1.0f);
		
		Singleton<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCScaleTo(time, 0, 1), transform, false);
	}
	
	public void secondFlipAnimation()
	{
		// Show Change the real scale x
		_infoPanel.SetActive(!_showingInfo);
		
		float time = 0.2f;
		GlobalTimePlanner timePlanner = SingletonMono<GlobalTimePlanner>.Instance;
		timePlanner.createAndRegisterTimePlanerNow(AdminID.getNextValidID(),
		                                           time,
		                                           new InvokeTimeFinish(finishFlipAnimation),
		                                           1,
		                                           1.0f);
		
		Singleton<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCScaleTo(time,1, 1), transform, false);
	}
	
	public void finishFlipAnimation()
	{
		_showingInfo = !_showingInfo;
		_doingAnimation = false;
	}
}
