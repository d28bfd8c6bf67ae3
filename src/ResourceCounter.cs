/*
 * A counter of the village HUD for one of the main player's resources (gold, food, stones, gems,
 * builders ...). It shows the current amount in its "Text" child, fills its "Bar" child with the
 * share of the maximum, and shows the maximum in "MaxText" when it has one; builders are shown as
 * "free/total". The counter follows the resource manager's listener for its resource from the moment
 * the main player is loaded, and draws the amounts again when it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResourceCounter : MonoBehaviour
{
	public EResource _resource;

	protected int _currentValue;
	protected int _maxValue;

	protected TextMeshProUGUI _text;
	protected TextMeshProUGUI _maxText;
	protected Image _bar;

	private ResourceManager _resourceManager;

	public ResourceCounter()
	{
	}

	//---------------------------------------------------------------------
	protected virtual void Awake()
	{
		Transform t = transform.Find("Text");
		if (t != null)
		{
			_text = t.GetComponent<TextMeshProUGUI>();
		}
		t = transform.Find("MaxText");
		if (t != null)
		{
			_maxText = t.GetComponent<TextMeshProUGUI>();
		}
		t = transform.Find("Bar");
		if (t != null)
		{
			_bar = t.GetComponent<Image>();
		}

		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerWasLoaded;
		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerWasLoaded;

		Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
		if (mainPlayer != null)
		{
			onPlayerWasLoaded(mainPlayer, true);
		}
	}

	//---------------------------------------------------------------------
	private void onPlayerWasLoaded(Player player, bool isMainPlayer)
	{
		if (!isMainPlayer)
		{
			return;
		}

		if (_resourceManager != null)
		{
			_resourceManager.removeListener(_resource, new ResourceManager.ResourceListener(changeValues));
		}
		_resourceManager = player.getResourceManager();
		_resourceManager.addListener(_resource, new ResourceManager.ResourceListener(changeValues));
		changeValues(_resourceManager.getCurrentValue(_resource), _resourceManager.getMaxValue(_resource));
	}

	//---------------------------------------------------------------------
	protected virtual void OnEnable()
	{
		if (_resourceManager == null)
		{
			return;
		}

		int current = _resourceManager.getCurrentValue(_resource);
		int max = _resourceManager.getMaxValue(_resource);
		if (current != _currentValue || max != _maxValue)
		{
			changeValues(current, max);
		}
	}

	//---------------------------------------------------------------------
	protected virtual void changeValues(int currentValue, int maxValue)
	{
		_currentValue = currentValue;
		_maxValue = maxValue;

		if (_text != null)
		{
			if (_resource == EResource.BUILDER)
			{
				_text.text = currentValue + "/" + maxValue;
			}
			else
			{
				_text.text = currentValue.ToString();
			}
		}

		if (_maxText != null)
		{
			_maxText.text = maxValue.ToString();
		}

		if (_bar != null)
		{
			_bar.fillAmount = maxValue > 0 ? Mathf.Clamp01(currentValue / (float)maxValue) : 0f;
		}
	}

	//---------------------------------------------------------------------
	protected virtual void OnDestroy()
	{
		if (GameApplication.reLoading || GameApplication.quitting)
		{
			return;
		}

		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerWasLoaded;
		if (_resourceManager != null)
		{
			_resourceManager.removeListener(_resource, new ResourceManager.ResourceListener(changeValues));
		}
	}
}
