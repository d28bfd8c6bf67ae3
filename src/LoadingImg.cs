/*
 * Shows a spinning loading image either at once or after a delay. On its first show the object
 * gets an ID and registers with the EntityManager, so the MessageDispatcher can deliver it a
 * delayed Msg_show_loading_img telegram. The handle of that telegram is kept so a later show or
 * hide can cancel it.
 */
using UnityEngine;
using UnityEngine.UI;
using C5;
using Cocos2D;
using EvtaDor.Messages;

public class LoadingImg : BaseGameEntity {
    public Image _bg;
	IPriorityQueueHandle<Telegram> telegramHandler;
	bool didInit;

	public LoadingImg ()
	{
		
	}

	/// <summary>
	/// Any pending delayed show is cancelled first, so only the latest call's delay applies; a
	/// delay of 0 or less shows at once.
	/// </summary>
	public void show(bool showBg = true, float delay = 0) {
		if (!didInit) {
			didInit = true;
			init (AdminID.getNextValidID());
			Singleton<EntityManager>.Instance.registerEntity (this);
		}
		if (_bg != null) {
			_bg.gameObject.SetActive (showBg);
		}
		try {
			if (telegramHandler != null) {
				SingletonMono<MessageDispatcher>.Instance.DeleteMsg (telegramHandler, false);
				telegramHandler = null;
			}
		} catch (System.Exception) {
		}
		if (delay > 0f) {
			telegramHandler = SingletonMono<MessageDispatcher>.Instance.DispatchMsg (delay, 0, getID (), MessageType.Msg_show_loading_img, null, false, true);
		} else {
			showNow ();
		}
	}

	public void hide() {
		if (_bg != null) {
			_bg.gameObject.SetActive (false);
		}
		try {
			if (telegramHandler != null) {
				SingletonMono<MessageDispatcher>.Instance.DeleteMsg (telegramHandler, false);
				telegramHandler = null;
			}
		} catch (System.Exception) {
		}
		// Stops the rotation that showNow added before the object is deactivated.
		Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget (transform);
		gameObject.SetActive (false);
	}

	public override bool handleMessage (Telegram telegram)
	{
		var type = telegram.msg;
		switch (type)
		{
		case MessageType.Msg_show_loading_img:
			{
				telegramHandler = null;
				showNow();
				return true;
			}
		}
		return false;
	}

	private void showNow() {
		var r1 = new CCRotateBy (1, 360);
		var r2 = new CCRepeatForever (r1);
		Singleton<CCActionManager>.Instance.AddAction (r2, transform, false);
		gameObject.SetActive (true);
	}
}
