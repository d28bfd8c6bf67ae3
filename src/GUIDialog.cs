/*
 * Base dialog that registers with GUIManager when a manager exists. It refreshes its content
 * through the overridable updateData on every show and tells the manager to hide its dialog when
 * disabled.
 */
using UnityEngine;

public class GUIDialog : GUIElement
{
	public override void init()
	{
		base.init();
		if (SingletonMono<GUIManager>.Instance != null)
		{
			SingletonMono<GUIManager>.Instance.addGUIElement(this);
		}
	}

	public override void show(bool addToPopUpOpen = true)
	{
		base.show(addToPopUpOpen);
		updateData();
	}

	/// <summary>
	/// Empty here; subclasses override it to fill their content each time show runs.
	/// </summary>
	public virtual void updateData()
	{
	}

	public void OnDisable()
	{
		if (SingletonMono<GUIManager>.Instance != null)
		{
			SingletonMono<GUIManager>.Instance.hideDialog();
		}
	}
}
