/*
 * Shows a collector's ready signal and tints it red when the collector is full; both are driven by
 * events on the BuildingResource. A battle-map load restores the CanvasGroup alpha if it was left
 * at zero or below.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDSignalCollector : BHUD
{
	public override void init()
	{
		base.init();
		this.setPositionInMiddleTop();
		this.hide();
	}

	protected override void registerAllListeners()
	{
		// Each handler is removed before it is added, so calling this more than once still leaves
		// a single subscription per event.
		BuildingResource buildingResource = (BuildingResource)this._bmEntity;
		buildingResource.OnShowSignal -= new ShowSignal(this.setShow);
		buildingResource.OnShowSignal += new ShowSignal(this.setShow);
		buildingResource.OnCollectorFull -= new CollectorFull(this.collectorFull);
		buildingResource.OnCollectorFull += new CollectorFull(this.collectorFull);
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += new SceneManager.Loading(this.OnBattleMapLoaded);
	}

	private void OnBattleMapLoaded(GameScene gameScene)
	{
		CanvasGroup canvasGroup = base.GetComponent<CanvasGroup>();
		if (base.gameObject.activeSelf && canvasGroup != null && canvasGroup.alpha <= 0f)
		{
			canvasGroup.alpha = 1f;
		}
	}

	public void setShow(bool showSignal)
	{
		if (showSignal)
		{
			this.show();
		}
		else
		{
			this.hide();
		}
	}

	public void collectorFull(bool full)
	{
		if (full)
		{
			this.setColor(Color.red);
		}
		else
		{
			this.setColor(Color.white);
		}
	}

	/// <summary>
	/// Writes the Image colour only when it differs from the current one.
	/// </summary>
	private void setColor(Color color)
	{
		Image image = base.GetComponent<Image>();
		if (image.color != color)
		{
			image.color = color;
		}
	}

	protected override void OnDestroy()
	{
		if (GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}
		base.OnDestroy();
		BuildingResource buildingResource = (BuildingResource)this._bmEntity;
		buildingResource.OnCollectorFull -= new CollectorFull(this.collectorFull);
		buildingResource.OnShowSignal -= new ShowSignal(this.setShow);
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= new SceneManager.Loading(this.OnBattleMapLoaded);
	}
}
