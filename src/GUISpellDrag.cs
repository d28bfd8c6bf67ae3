/*
 * The spell icon that follows the pointer while a spell of the spell selection is dragged: it takes
 * the dragged spell's icon and level, appears where the drag started and moves with the pointer every
 * frame until the drag finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUISpellDrag : MonoBehaviour
{
	private GUISpellSelection _spellSelection;
	private Image _spellImage;
	private TextMeshProUGUI _levelText;
	private bool _dragging;

	public void init(GUISpellSelection spellSelection)
	{
		_spellSelection = spellSelection;
		_spellImage = transform.Find("SpellImage").GetComponent<Image>();
		_levelText = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
	}

	public void updateData(SpellModel model)
	{
		if (model == null)
		{
			return;
		}
		_spellImage.sprite = model.getUISprite();
		_levelText.text = model.getLevel().ToString();
	}

	public void startDragging(Vector3 position)
	{
		transform.position = position;
		gameObject.SetActive(true);
		_dragging = true;
	}

	public void finishDragging()
	{
		_dragging = false;
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (_dragging)
		{
			transform.position = Input.mousePosition;
			if (!_spellSelection.isDragging())
			{
				finishDragging();
			}
		}
	}
}
