/*
 * Shows a "count/capacity" label above a defense-army building while it is selected. init writes
 * the army's unit count against its housing space, then the main player's population listener
 * rewrites the text with the values it reports.
 */
#pragma warning disable 0168
#pragma warning disable 0219
using UnityEngine;

public class BHUDUnitCounter : BHUD{

	private TextMesh _text;
	private string _currentText;

	//Darle color en el Editor
	public Color _defaultColor = Color.white; 

    public BHUDUnitCounter()
        : base()
    {
    }

	public override void init()
	{

		base.init();
		_text = GetComponent<TextMesh>();

		_text.color = _defaultColor;

		DefenseArmy bDA = _bmEntity as DefenseArmy;

		int count = bDA.getUnitCount();

		// For example, 12 units in a building with 20 housing space gives "12/20"; the cached
		// _currentText lets checkName skip identical writes.
		_text.text = _currentText = count+"/" + bDA.buildingModel.HousingSpace;

		selectedListener(_bmEntity.getController().isSelected());

		setPositionInMiddleTop();

	}


	protected override void registerAllListeners()
	{
		_bmEntity.getListenersInterface().addSelectedListener(new BuildingControllerListeners.SelectedListener(selectedListener));

		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(EResource.POBLATION, poblationChange);
	}

	public override void unRegisterAllListeners()
	{
		base.unRegisterAllListeners();
		Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.POBLATION, poblationChange);
	}

	protected override void OnDestroy()
	{
		// Listener removal is skipped during an app reload or quit.
		if(GameApplication.reLoading || GameApplication.quitting){ return; }
		base.OnDestroy();
		unRegisterAllListeners();
	}

	private void poblationChange(int currentValue, int maxValue)
	{
		checkName(currentValue,maxValue);
	}

	private bool selectedListener(bool selected)
	{

		// Stays hidden while the building is still being placed (pre-creating), even if it is
		// selected.
		if(selected && ! _bmEntity.getController().isPreCreating())
		{
			show();
		}else{
			hide();
		}
		
		return true;
	}

	private void checkName(int currentValue,int maxValue)
	{
		string text = currentValue+"/"+maxValue;
		if(_currentText != text)
		{
			_text.text = _currentText = text;
		}
		
	}
}
