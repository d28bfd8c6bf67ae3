/*
 * One of the four "spell for battle" slots of the spell selection. It shows the spell equipped in
 * its position (icon and level), an empty slot, or a lock while the spell house's level allows fewer
 * spells than its index. A slot holding a spell can be dragged: to another slot (the two swap) or
 * back to the spell book (unequipped); setSelection lights it while a dragged spell is over it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class GUISpellEquipElemnt : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	private GUISpellSelection _spellSelection;
	private int _index;

	private Image _spellImage;
	private TextMeshProUGUI _levelText;
	private GameObject _emptyObj;
	private GameObject _lockObj;
	private GameObject _selectionObj;

	private SpellModel _model;
	private bool _locked;

	public void init(GUISpellSelection spellSelection, int index)
	{
		_spellSelection = spellSelection;
		_index = index;
		_spellImage = transform.Find("SpellImage").GetComponent<Image>();
		_levelText = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
		_emptyObj = transform.Find("Empty").gameObject;
		_lockObj = transform.Find("Lock").gameObject;
		_selectionObj = transform.Find("Selection").gameObject;
		setSelection(false);
	}

	//---------------------------------------------------------------------
	public void updateData(SpellHouse spellHouse, SpellModel model)
	{
		_model = model;
		_locked = spellHouse == null || _index >= spellHouse.buildingModel.NumSpells;

		_lockObj.SetActive(_locked);
		bool hasSpell = !_locked && _model != null;
		_emptyObj.SetActive(!_locked && _model == null);
		_spellImage.gameObject.SetActive(hasSpell);
		_levelText.gameObject.SetActive(hasSpell);
		if (hasSpell)
		{
			_spellImage.sprite = _model.getUISprite();
			_levelText.text = _model.getLevel().ToString();
		}
	}

	//---------------------------------------------------------------------
	public int getIndex()
	{
		return _index;
	}

	public void setSelection(bool selected)
	{
		_selectionObj.SetActive(selected);
	}

	//---------------------------------------------------------------------
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (_locked || _model == null || _spellSelection.isDragging())
		{
			return;
		}
		_spellSelection.startDragging(gameObject);
	}

	public void OnDrag(PointerEventData eventData)
	{
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (_spellSelection.isDragging())
		{
			_spellSelection.finishDragging();
		}
	}
}
