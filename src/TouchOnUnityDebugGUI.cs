/*
 * Reports whether a gesture belongs to the GUI. When a touch begins, it only logs, for each touch,
 * whether the pointer is over a UI object. A move while a pop-up is open marks the gesture as a
 * GUI click. Release returns that flag and resets it for the next gesture.
 */
#pragma warning disable 168
#pragma warning disable 219
using UnityEngine;

public class TouchOnUnityDebugGUI : TouchDelegate
{
	private Ray _ray;
	private LayerMask _layerMaskGUI;
	private bool _clickOnGui;
	private GUIManager _guiManager;

	public TouchOnUnityDebugGUI() : base()
	{
	}

	private void Start()
	{
		// A bit mask with only the "UI" layer set, for the raycast below.
		this._layerMaskGUI = 1 << LayerMask.NameToLayer("UI");
	}

	public override void init()
	{
		base.init();
		this._guiManager = SingletonMono<GUIManager>.Instance;
	}

	public override bool onTouchBegan(TouchData[] touch, TouchController.TouchState state, int numberTouches)
	{
		this._guiManager = SingletonMono<GUIManager>.Instance;
		for (int i = 0; i < numberTouches; i++)
		{
			if (!SingletonEntity<EvtaDor.GameInput>.Instance.isPointerOverGameObject())
			{
				Debug.Log("just a left-click!");
			}
			else
			{
				Debug.Log("left-click over a GUI element!" + SingletonEntity<EvtaDor.GameInput>.Instance.getCurrentSelectedGameObject());
			}
		}
		return this._clickOnGui;
	}

	public override bool onTouchMoved(TouchData[] touch, TouchController.TouchState state, int numberTouches)
	{
		if (!this._clickOnGui && this._guiManager != null && this._guiManager.isSomePopUpOpen())
		{
			this._clickOnGui = true;
		}
		return this._clickOnGui;
	}

	public override bool onTouchReleased(TouchData[] touch, TouchController.TouchState state, int numberTouches)
	{
		// The flag is read before it is cleared, so the result belongs to the gesture that just
		// ended.
		bool clickOnGui = this._clickOnGui;
		this._clickOnGui = false;
		return clickOnGui;
	}

	private bool isPointerOverGameObjectGUI(Vector2 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		return Physics2D.Raycast(ray.origin, ray.direction, 20f, this._layerMaskGUI);
	}
}
