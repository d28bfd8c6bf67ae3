using UnityEngine;
using TMPro;

/// <summary>
/// Element that represents a building in the shop
/// </summary>
public class GUIShopBuildingElement : GUIShopElement
{
	// UI Game Object
	private TextMeshProUGUI _textTime;	// Time to build property widget
	private TextMeshProUGUI _textAvailable;// Availably amuont property widget

	/// <summary>
	/// Whether the info is being shown or the imgae
	/// </summary>
	public GameObject _infoPanel;
	public bool _showingInfo;
	public bool _doingAnimation;
	public TextMeshProUGUI _infoNameText;
	public TextMeshProUGUI _infoDescText;
	public TextMeshProUGUI _expText;
	public GUIShopStorageImage _storageImage;
	public GUIShopStorageImage _collectorImage;
	public GUIShopAditionalImage _aditionalImage;

	/// <summary>
	/// Initialize all the GUI properties
	/// </summary>
	public override void init()
	{
		base.init();
		// Initialize the building GUI properties
		_textTime = transform.Find ("Footer/Time").GetComponent<TextMeshProUGUI>();
		_textAvailable = transform.Find ("Footer/Available/Amount").GetComponent<TextMeshProUGUI>();
		_expText = transform.Find ("Footer/Exp/ExpText").GetComponent<TextMeshProUGUI>();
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
		bool show = true;
		// Update base class
		base.updateData(info);
		
		// Update time element
		string time = _data.getTimeBuiltStr(false);
		_textTime.text = time;
		_showingInfo = false;
		_infoPanel.SetActive(false);
		_infoNameText.text = info.getName();
		_infoDescText.text = info.getDescription();

		// Update storage element
		GUIShop shop = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.Shop).GetComponent<GUIShop>();
		int currentAmount = shop.getCurrentAmount(_data.getTID());
		int maxAmount = shop.getMaxAmount(_data.getCommonModel());
		if(maxAmount != 0)
		{
			_textAvailable.text = currentAmount + "/" + maxAmount;
		}
		else
		{
			_textAvailable.text = string.Empty;
		}

		bool check = true;
		if(!shop.checkAmount(_data.getCommonModel()))
		{
			// Check if the building has more than maxAmount
			paintGray();
			_block = true;
			check = false;
		}
		else
		{
			check &= show;
		}

		// Image of resource
		_costResourceImage.sprite = _data.getCostResourceImage();

		// Text color show
		_costTextButton.text = string.Empty + _data.getCost();
		if(!shop.checkResource(_data.getCostResource(), (int)_data.getCost()))
		{
			_costTextButton.color = Color.red;
		}
		else
		{
			_costTextButton.color = Color.white;
		}

		float secondCost = _data.getCost2();
		if(secondCost > 0)
		{
			_costResourceImage2.gameObject.SetActive(true);
			_costTextButton2.gameObject.SetActive(true);
			_costResourceImage2.sprite = _data.getCostResourceImage2();
			_costTextButton2.text = string.Empty + _data.getCost2();
			if(!shop.checkResource(_data.getCostResource2(), (int)_data.getCost2()))
			{
				_costTextButton2.color = Color.red;
			}
			else
			{
				_costTextButton2.color = Color.white;
			}
		}
		else
		{
			_costResourceImage2.gameObject.SetActive(false);
			_costTextButton2.gameObject.SetActive(false);
		}

		// Check if level is maximum
		if(!shop.checkLevel(_data.getCommonModel()))
		{
			paintGray();
			_block = true;
			check = false;
		}
		else
		{
			check &= show;
		}

		if(check)
		{
			paintWhite();
		}

		// EXP
		_expText.text = _data.getExp().ToString();
		
		// Update image
		_image.SetNativeSize();
		Vector2 maxSize = new Vector2(300.0f, 250.0f);
		Vector2 buildingSize = _image.GetComponent<RectTransform>().sizeDelta * 3.0f;
		_image.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Min(maxSize.x, buildingSize.x), Mathf.Min(maxSize.y, buildingSize.y));

		// Check resource image
		if(TIDExtensions.isBuildingResource(info.getTID()) && info.getTID() != TID.TID_BUILDING_ARMY_CAMP && info.getTID() != TID.TID_BUILDING_MANA_STORAGE)
		{
			ICommonModel model = BuildingModel.getByTID(info.getTID(), 1);

			// Resource
			bool isStorage = model.getResourcePerHour() > 0;
			EResource resourceType = model.getResourceProduced();

			if(isStorage)
			{
				_collectorImage.gameObject.SetActive(true);
				_collectorImage.updateImage(resourceType, isStorage);

				// Storage
				_storageImage.gameObject.SetActive (false);
			}
			else
			{
				// Storage
				_storageImage.gameObject.SetActive (true);
				_storageImage.updateImage(resourceType, isStorage);

				_collectorImage.gameObject.SetActive(false);
			}
		}
		else
		{
			_storageImage.gameObject.SetActive (false);
			_collectorImage.gameObject.SetActive (false);
		}

		if(hasAditionalImage(info.getTID()))
		{
			_aditionalImage.gameObject.SetActive(true);
			_aditionalImage.updateImage(info.getCommonModel());
		}
		else
		{
			_aditionalImage.gameObject.SetActive(false);
		}
	}

	private bool hasAditionalImage(TID tid)
	{
		if(tid == TID.TID_BUILDING_DOOM_TOWER)
		{
			return true;
		}
		else
		{
			return false;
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
												   time,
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
												   time,
		                                           1.0f);
		
		Singleton<Cocos2D.CCActionManager>.Instance.AddAction (new Cocos2D.CCScaleTo(time,1, 1), transform, false);
	}

	public void finishFlipAnimation()
	{
		_showingInfo = !_showingInfo;
		_doingAnimation = false;
	}
}
