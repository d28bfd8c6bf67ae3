/*
 * One button of the attack bar (ViewAttackButtons): a unit, hero or spell the player takes to the
 * battle (its AttackItem). It shows the item's icon, level and count over a background coloured by
 * kind (white for units, the beast, hero or spell colour). A tap selects or unselects the item and,
 * while the item can still be switched (its switch icon shows), opens the boxes of the other items it
 * can be switched for (AttackItemBoxes). Dragging the button to the map spawns the item where it is
 * released: while dragging, an icon follows the finger over the map (VillageObjectDragIcon, red when
 * the place is not valid) and the battle pauses; releasing over the buttons area cancels. Once the
 * item is spawned the button is spent, and a hero's button gets the hero's ability button next to it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Daldevo.CompactVersion
{
	public class AttackItemButton : UnitAttackButtonTutorial, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		private const string ABILITY_BUTTON_PREFAB_PATH = "gui/Attack/AttackItemAbilityButton";

		public AttackItem atkItem;

		public Image foreGroundUnitImage;
		public Image whiteImg;
		public TextMeshProUGUI AmountText;
		public TextMeshProUGUI LevelText;
		public GameObject SwitchIcon;
		public GameObject SelectedImage;
		public GameObject AbilityButtonPrefab;

		private ViewAttackButtons _view;
		private int _index;
		private bool _switchVisible;
		private ScrollRect _scrollRect;

		private bool _dragEnable = true;
		private bool _dragging;
		private int _pointerId;
		private Vector2 _mousePos;
		private VillageObjectDragIcon _dragIcon;
		private bool _waitingForHero;

		//---------------------------------------------------------------------
		public void init(ViewAttackButtons view, int index, AttackItem item, bool switchVisible, ScrollRect scrollRect)
		{
			_view = view;
			_index = index;
			atkItem = item;
			_switchVisible = switchVisible;
			_scrollRect = scrollRect;
			findWidgets();

			Transform parent = view.ButtonsListTransform != null ? view.ButtonsListTransform : scrollRect.content;
			transform.SetParent(parent, false);
			transform.localScale = Vector3.one;
			gameObject.name = "AttackItemButton" + index;

			atkItem.OnAtkItemEvent += onAtkItemEvent;
			refresh();
		}

		/// <summary>
		/// The widgets not set on the button are its children of the same names.
		/// </summary>
		private void findWidgets()
		{
			foreGroundUnitImage = findIfMissing(foreGroundUnitImage, "ForeGroundUnitImage");
			whiteImg = findIfMissing(whiteImg, "WhiteImg");
			AmountText = findIfMissing(AmountText, "AmountText");
			LevelText = findIfMissing(LevelText, "LevelText");
			if (SwitchIcon == null)
			{
				SwitchIcon = transform.Find("SwitchIcon").gameObject;
			}
			if (SelectedImage == null)
			{
				SelectedImage = transform.Find("SelectedImage").gameObject;
			}
		}

		private T findIfMissing<T>(T current, string path) where T : Component
		{
			return current != null ? current : transform.Find(path).GetComponent<T>();
		}

		//---------------------------------------------------------------------
		private void refresh()
		{
			ICommonModel model = atkItem.getModel();
			foreGroundUnitImage.sprite = model.getUISprite();
			whiteImg.color = getColor(model);
			LevelText.text = model.getLevel().ToString();

			bool isHero = atkItem is UnitItem && ((UnitItem)atkItem).IsHero;
			AmountText.text = isHero || !atkItem.IsUnitItem() ? string.Empty : "x" + atkItem.getCount();

			SwitchIcon.SetActive(_switchVisible && !atkItem.hasSpawn());
			SelectedImage.SetActive(atkItem.getSelected());

			if (atkItem.hasSpawn())
			{
				Color spent = whiteImg.color * 0.55f;
				spent.a = 1f;
				whiteImg.color = spent;
				foreGroundUnitImage.color = new Color(0.55f, 0.55f, 0.55f, 1f);
			}
			else
			{
				foreGroundUnitImage.color = Color.white;
			}
		}

		private static Color getColor(ICommonModel model)
		{
			if (model.getTID().isSpellTid())
			{
				return ColorExtensions.SpellBgColor;
			}
			UnitModel unitModel = model as UnitModel;
			if (unitModel != null && unitModel.UnitType == "Monster")
			{
				return ColorExtensions.BeastBgColor;
			}
			if (unitModel != null && unitModel.UnitType == "Hero")
			{
				return ColorExtensions.HeroBgColor;
			}
			return Color.white;
		}

		//---------------------------------------------------------------------
		private void onAtkItemEvent(AttackItem item, WLEventType eventType)
		{
			switch (eventType)
			{
				case WLEventType.Spawn:
					refresh();
					if (item is UnitItem && ((UnitItem)item).IsHero)
					{
						_waitingForHero = true;
					}
					break;
				case WLEventType.ItemChange:
				case WLEventType.Selected:
				case WLEventType.Unselected:
					refresh();
					break;
			}
		}

		//---------------------------------------------------------------------
		void Update()
		{
			// the hero exists once the battle has spawned it; then its ability button appears
			if (_waitingForHero)
			{
				UnitItem unitItem = (UnitItem)atkItem;
				if (unitItem.Hero != null)
				{
					_waitingForHero = false;
					createAbilityButton();
				}
			}
		}

		private void createAbilityButton()
		{
			GameObject prefab = AbilityButtonPrefab != null ? AbilityButtonPrefab : Resources.Load<GameObject>(ABILITY_BUTTON_PREFAB_PATH);
			GameObject obj = Instantiate(prefab);
			obj.transform.SetParent(transform.parent, false);
			obj.transform.localScale = Vector3.one;
			obj.transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
			obj.name = "AbilityButton" + _index;
			AttackItemAbilityButton abilityButton = obj.GetComponent<AttackItemAbilityButton>();
			// the prefab's button fires the hero's ability
			abilityButton.button.onClick.AddListener(abilityButton.onClick);
			abilityButton.Init(this);
		}

		//---------------------------------------------------------------------
		public void OnPointerClick(PointerEventData eventData)
		{
			if (_dragging || !atkItem.isInteractuable())
			{
				return;
			}

			_view.click(_index);

			AttackItemBoxes boxes = AttackItemBoxes.getCurrent();
			if (boxes != null)
			{
				if (_switchVisible && !atkItem.hasSpawn() && atkItem.getSelected())
				{
					boxes.show(atkItem);
				}
				else
				{
					boxes.hide();
				}
			}
		}

		//---------------------------------------------------------------------
		public void OnBeginDrag(PointerEventData eventData)
		{
			if (!_dragEnable || _dragging || !atkItem.isInteractuable() || atkItem.hasSpawn())
			{
				// a drag that is not a spawn scrolls the bar
				if (_scrollRect != null)
				{
					_scrollRect.OnBeginDrag(eventData);
				}
				return;
			}

			_dragging = true;
			_pointerId = eventData.pointerId;
			_mousePos = eventData.position;

			AttackItemBoxes boxes = AttackItemBoxes.getCurrent();
			if (boxes != null)
			{
				boxes.hide();
			}

			_view.beginDrag(_index, _pointerId);
			if (atkItem is SpellItem)
			{
				_dragIcon = SpellObjectDragIcon.GetInstance((SpellItem)atkItem);
			}
			else
			{
				_dragIcon = VillageObjectDragIcon.GetInstance(atkItem);
			}
			moveDragIcon(eventData);
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (!_dragging)
			{
				if (_scrollRect != null)
				{
					_scrollRect.OnDrag(eventData);
				}
				return;
			}

			_mousePos = eventData.position;
			bool overMap = !isOverButtonsArea(_mousePos);
			_view.onDrag(_index, _pointerId, overMap);
			moveDragIcon(eventData);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (!_dragging)
			{
				if (_scrollRect != null)
				{
					_scrollRect.OnEndDrag(eventData);
				}
				return;
			}

			_dragging = false;
			_mousePos = eventData.position;
			destroyDragIcon();

			_view.onDrag(_index, _pointerId, false);
			if (isOverButtonsArea(_mousePos))
			{
				_view.cancelDrag(_index);
			}
			else
			{
				_view.endDrag(_index);
			}
		}

		//---------------------------------------------------------------------
		private void moveDragIcon(PointerEventData eventData)
		{
			if (_dragIcon == null)
			{
				return;
			}
			Vector3 world = Camera.main.ScreenToWorldPoint(eventData.position);
			world.z = 0f;
			_dragIcon.transform.position = world;
			_dragIcon.drag(eventData, atkItem);
		}

		private void destroyDragIcon()
		{
			if (_dragIcon != null)
			{
				_dragIcon.destroy();
				Destroy(_dragIcon.gameObject);
				_dragIcon = null;
			}
		}

		/// <summary>
		/// Whether a screen point is over the attack bar (where a release cancels the spawn).
		/// </summary>
		private bool isOverButtonsArea(Vector2 screenPos)
		{
			RectTransform area = _view.getButtonsAreaT();
			if (area == null)
			{
				return false;
			}
			Rect local = area.rect;
			Vector3 scale = area.lossyScale;
			Vector3 pos = area.position;
			Rect screenRect = new Rect(pos.x + local.x * scale.x, pos.y + local.y * scale.y, local.width * scale.x, local.height * scale.y);
			return screenRect.Contains(screenPos);
		}

		//---------------------------------------------------------------------
		public void setDragEnable(bool enable)
		{
			_dragEnable = enable;
		}

		/// <summary>
		/// Where the finger is (screen point) during the drag of this button.
		/// </summary>
		public Vector3 getGlobalMousePos()
		{
			return _mousePos;
		}

		//---------------------------------------------------------------------
		void OnDestroy()
		{
			destroyDragIcon();
			if (atkItem != null)
			{
				atkItem.OnAtkItemEvent -= onAtkItemEvent;
			}
		}
	}
}
