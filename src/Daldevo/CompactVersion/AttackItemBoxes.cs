/*
 * The panel of boxes that switches an item of the attack bar for another one before it is spawned
 * (a unit for another unlocked unit or beast of the same camp, a hero for a hero not in use, a spell
 * for another researched spell). It makes its boxes once (UnitItemBoxes and SpellItemBoxes fill
 * Boxes from boxItemRef) and stays hidden; AttackItemButton shows it for the selected item, and it
 * hides again when the item is unselected, dragged or spawned, or a box is chosen. Spawned items are
 * told to the box makers so they are no longer offered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Daldevo.CompactVersion
{
	public class AttackItemBoxes : MonoBehaviour
	{
		private const string BOX_PREFAB_PATH = "gui/Attack/AttackItemBox";

		private static AttackItemBoxes current;

		public GameObject boxItemRef;
		public Transform ContentList;
		public List<GameObject> Boxes = new List<GameObject>();

		private AttackItems attackItems;
		private UnitItemBoxes unitItemBoxes;
		private SpellItemBoxes spellItemBoxes;
		private AttackItem showing;
		private bool loaded;

		//---------------------------------------------------------------------
		/// <summary>
		/// The panel of the attack screen being shown (null outside an attack).
		/// </summary>
		public static AttackItemBoxes getCurrent()
		{
			return current;
		}

		public AttackItems AttackItems
		{
			get { return attackItems; }
		}

		//---------------------------------------------------------------------
		void Awake()
		{
			current = this;
			if (boxItemRef == null)
			{
				boxItemRef = Resources.Load<GameObject>(BOX_PREFAB_PATH);
			}
			else if (boxItemRef.transform.parent == transform)
			{
				// a template kept inside the panel is not a box itself
				boxItemRef.SetActive(false);
			}
			if (ContentList == null)
			{
				ContentList = transform;
			}
			attackItems = BattleMap.Instance.getAttackManager().getAttackItems();
		}

		void Start()
		{
			load();
			gameObject.SetActive(false);
		}

		private void load()
		{
			if (loaded)
			{
				return;
			}
			loaded = true;

			unitItemBoxes = new UnitItemBoxes(this);
			spellItemBoxes = new SpellItemBoxes(this);
			unitItemBoxes.loadBoxes();
			spellItemBoxes.loadBoxes();

			List<AttackItem> items = attackItems.getItems();
			for (int i = 0; i < items.Count; i++)
			{
				items[i].OnAtkItemEvent += onAtkItemEvent;
			}
		}

		//---------------------------------------------------------------------
		private void onAtkItemEvent(AttackItem item, WLEventType eventType)
		{
			switch (eventType)
			{
				case WLEventType.Spawn:
					if (item.IsUnitItem())
					{
						unitItemBoxes.ItemSpawn(item);
					}
					else
					{
						spellItemBoxes.ItemSpawn(item);
					}
					hideIfShowing(item);
					break;
				case WLEventType.Unselected:
				case WLEventType.BeginDrag:
					hideIfShowing(item);
					break;
			}
		}

		private void hideIfShowing(AttackItem item)
		{
			if (showing == item)
			{
				hide();
			}
		}

		//---------------------------------------------------------------------
		/// <summary>
		/// Shows the boxes of what the item can be switched for.
		/// </summary>
		public void show(AttackItem item)
		{
			load();
			showing = item;
			if (item.IsUnitItem())
			{
				unitItemBoxes.init(item, WLEventType.Selected);
			}
			else
			{
				spellItemBoxes.init(item, WLEventType.Selected);
			}
			gameObject.SetActive(true);
		}

		public void hide()
		{
			showing = null;
			if (gameObject.activeSelf)
			{
				gameObject.SetActive(false);
			}
		}

		//---------------------------------------------------------------------
		void OnDestroy()
		{
			if (current == this)
			{
				current = null;
			}
			if (attackItems != null)
			{
				List<AttackItem> items = attackItems.getItems();
				for (int i = 0; i < items.Count; i++)
				{
					items[i].OnAtkItemEvent -= onAtkItemEvent;
				}
			}
		}
	}
}
