/*
 * Fills a bar with the removal progress of a building. init shows it only if removal is already
 * underway. startRemove takes the controller's bar helper and draws its current percentage, and
 * LateUpdate then polls that helper every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDRemoveBar : BHUD
{
	public Color _defaultColor = Color.magenta;

	private Image _bar;
	private float _factor;
	private Regulator _regulator;
	private BarHelper removeBarHelper;

	public override void init()
	{
		base.init();
		_bar = GetComponent<Image>();
		_bar.color = _defaultColor;

		_regulator = new Regulator(1000, Regulator.RegulatorType.REGULATOR_TIME, true);

		if(_bmEntity.getController().isRemoving())
		{
			startRemove();
		}
		else
		{
			hide();
		}
	}

	private void startRemove()
	{
		if(_bmEntity.getController().isRemoving())
		{
			removeBarHelper = _bmEntity.getController().getBarHelper();
			if(removeBarHelper == null)
			{
				// Without a helper, the bar keeps its earlier visibility and LateUpdate never
				// polls.
				return;
			}

			_factor = 0;
			resetBar();
			checkBar();
			show();
		}
	}

	private void finishRemove()
	{ 
		//Esto de abajo es por si estaba comezando a removerse y en medio empezaba una mejora, se quedaba siempre activa.
		if(_bmEntity.getController().isUpgrading() == false && _bmEntity.getController().isCreating() == false)
		{
			hide();
		}
	}

	private void resetBar()
	{
		_bar.fillAmount = 0;
	}

	private void checkBar()
	{
		float pertentageCompleted = removeBarHelper.getPertentageCompletedInversed();
		// Only a rise of more than 0.01 is drawn: from 0.50, a reading of 0.505 is ignored and
		// 0.52 becomes the new fill; drops are never drawn.
		if(pertentageCompleted - _factor > 0.01f)
		{
			_factor = pertentageCompleted;
			_bar.fillAmount = _factor;
		}
	}
		
	private void LateUpdate()
	{
		// Before init the regulator is null, so nothing is polled.
		if(_regulator == null)
			return;

		if(removeBarHelper != null)
		{
			checkBar();
		}
	}
}
