/*
 * Army bar for battle: it creates one AttackItemButton per attack item and forwards clicks and
 * drags to the shared AttackItems by index. Awake fetches AttackItems from the battle map before
 * Start builds the buttons, and Start hides the whole bar in scout mode. A button's index in
 * buttonsList equals its item's index in AttackItems, and that index is the buttonId every
 * forwarding method passes on. During a drag only the dragged button stays draggable until
 * endDrag, cancelDrag or dragCancelled re-enables all of them.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

namespace Daldevo.CompactVersion
{
	public class ViewAttackButtons : MonoBehaviour
	{
		private const int NO_SELECTION = -1;
		public GameObject buttonPrefab;
		public Transform ButtonsListTransform;
		public RectTransform buttonsArea;		// Buttons area, used to control the inputs of the player to cancel spawning

		public RectTransform scaleRect;
		private AttackItemButton[] buttonsList;
		private AttackItems attackItems;
		public ScrollRect ScrollRect;
		public Image pauseImage;

		void Awake()
		{
			attackItems = BattleMap.Instance.getAttackManager().getAttackItems();
		}

		// Use this for initialization
		void Start()
		{
			if (SceneManager.Instance.isScout())
			{
				gameObject.SetActive(false);
				return;
			}

			loadAllButtons();
		}

		/**
		Create a button in the screen for each item in the list attack items
		**/
		public void loadAllButtons()
		{
			var attackItemList = attackItems.getItems();
			int itemsCount = attackItemList.Count;
			// With no items buttonsList stays null, so the methods that walk it only work after a
			// non-empty load.
			if (itemsCount == 0)
			{
				return;
			}
			buttonsList = new AttackItemButton[itemsCount];

            // Swap icons appear only in an attack scene, and each one also needs its own building
            // check.
            bool unitSwitchIsVisible = this.hasUnitSwitchIconVisible() && SceneManager.Instance.isAttack();
            bool spellSwitchIsVisible = this.hasSpellSwitchIconVisible() && SceneManager.Instance.isAttack();
            bool heroSwitchIsVisible = this.hasHeroSwitchIconVisible() && SceneManager.Instance.isAttack();
			ContentSizeFitter contentSizeFitter = ScrollRect.content.GetComponent<ContentSizeFitter>();
			// The fitter is off while buttons are created and is turned back on after the loop, so
			// the content is resized for the finished set.
			contentSizeFitter.enabled = false;
            for (int i = 0; i < attackItemList.Count; i++)
            {
				GameObject obj = Instantiate(buttonPrefab);
				
				buttonsList[i] = obj.GetComponent<AttackItemButton>();

				// Heroes use the hero altar check, other units the barrack check, and spells the
				// spell house check.
				if (attackItemList[i] is UnitItem)
				{
					UnitModel unitModel = (UnitModel)attackItemList[i].getModel();
					bool curIsHero = unitModel.UnitType == "Hero";

					if (curIsHero)
					{
						buttonsList[i].init(this, i, attackItemList[i], heroSwitchIsVisible, ScrollRect);
					}
					else
					{
						buttonsList[i].init(this, i, attackItemList[i], unitSwitchIsVisible, ScrollRect);
					}
				}
				else
				{
					buttonsList[i].init(this, i, attackItemList[i], spellSwitchIsVisible, ScrollRect);
				}
            }
			ScrollRect.enabled = true;
			contentSizeFitter.enabled = true;
		}

		public AttackItemButton[] Buttons
		{
			get
			{
				return buttonsList;
			}
		}

		public void click(int buttonId)
		{
			attackItems.click(buttonId);
		}

		public void unselect()
		{
			attackItems.unselect();
		}	
			
		public void beginDrag(int buttonId, int fingerId)
		{
			attackItems.beginDrag(buttonId, fingerId);
			// All buttons lose drag first and then the dragged one gets it back, so no second drag
			// can start meanwhile.
			setItemsDragEnable(false);
			buttonsList[buttonId].setDragEnable(true);
		}
		
		public void onDrag(int buttonId, int fingerId, bool pause)
		{
            Vector2 mousePos;
			// NO_SELECTION (-1) has no button to read a position from, so a zero vector is sent
			// instead.
			if (buttonId == NO_SELECTION)
			{
				mousePos = new Vector2();
			}
            else
            {
                mousePos = (Vector2)Camera.main.ScreenToWorldPoint(buttonsList[buttonId].getGlobalMousePos());
            }
			
			attackItems.onDrag(buttonId, fingerId, pause, mousePos);

			// Sets the overlay to 70% black while paused and makes it clear otherwise.
			pauseImage.color = new Color(0, 0, 0, pause? 0.7f : 0f);
		}

		private void setItemsDragEnable(bool enable)
		{
			for (int i = 0; i < buttonsList.Length; i++)
			{
				buttonsList[i].setDragEnable(enable);
			}
		}

		public void dragCancelled()
		{
			setItemsDragEnable(true);
		}

		public void cancelDrag(int buttonId)
		{
			attackItems.cancelDrag(buttonId);
			setItemsDragEnable(true);
		}
		
		public void endDrag(int buttonId)
		{
            // Drag is re-enabled before endDrag so buttons recover even when it throws; the
            // exception text is shown in red and not rethrown.
            setItemsDragEnable(true);

			Vector2 targetPos = (Vector2)Camera.main.ScreenToWorldPoint(buttonsList[buttonId].getGlobalMousePos());
            try {
				attackItems.endDrag(buttonId, targetPos);
			} catch (Exception exception) {
				BothGUIManager.Instance.showMessage(exception.Message, Color.red);
			}
		}

		public RectTransform getButtonsAreaT()
		{
			return buttonsArea;
		}

		public AttackItemButton getButtonOf(AttackItem atkItem)
		{
			for (int i = 0; i < buttonsList.Length; i++)
			{
				if (buttonsList[i].atkItem == atkItem)
				{
					return buttonsList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null for any index outside 0..Length-1 instead of throwing.
		/// </summary>
		public AttackItemButton getButtonAt(int idx)
		{
			for (int i = 0; i < buttonsList.Length; i++)
			{
				if (i == idx)
				{
					return buttonsList[i];
				}
			}
			return null;
		}

		private bool hasUnitSwitchIconVisible()
		{
			UnitModel[] unitArray = UnitModel.getAllExcelRows();
			int barrackLvl = DataPersistent.Instance.getMainPlayer().getBarrackLvl();
			int sizeOfNeededArmy = 0;
			for (int i = 0; i < unitArray.Length; i++)
			{
				if (unitArray[i].Level == 1)
				{
					bool condition = unitArray[i].BuildingUnlockLevel > barrackLvl;
                    if (condition == false && unitArray[i].UnitType == "Attack")
                    {
                        sizeOfNeededArmy++;
                    }
				}
			}

			// True when at least two level-1 Attack units are unlocked at the barrack level: 2
			// gives 1 > 0, while a single unit gives 0 and hides the icon.
			return sizeOfNeededArmy - 1 > 0;
		}

		private bool hasSpellSwitchIconVisible()
		{
			int spellHouseLvl = DataPersistent.Instance.getMainPlayer().getSpellHouseLvl();
			// The spell and hero swap icons need their building above level 1.
			return spellHouseLvl > 1;
		}

		private bool hasHeroSwitchIconVisible()
		{
			int heroAltarLvl = DataPersistent.Instance.getMainPlayer().getHeroAltarLvl();
			return heroAltarLvl > 1;
		}
	}
}
