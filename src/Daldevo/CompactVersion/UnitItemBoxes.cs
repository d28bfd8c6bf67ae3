/*
 * Builds and fills the list of units that can replace an attack item in the army bar. loadBoxes
 * runs first: it collects into unitModels one model per unlocked unit, at the level the player has
 * researched, and instantiates box objects from boxItemRef under ContentList. init is then called
 * for the item being swapped. It keeps heroes or non-heroes to match that item, fills boxes in
 * order through InitBox and hides the boxes left over. beastEqqipedMax, read once in the
 * constructor, caps how many beasts may be equipped, and each box's click handler writes the
 * chosen model back into the item.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using System.Collections.Generic;

namespace Daldevo.CompactVersion
{
    public class UnitItemBoxes
	{
		private AttackItemBoxes attackItemBoxes;
		/// <summary>
		/// Beast slots allowed by the player's beastiary level when this object is built; 0 when no
		/// beastiary exists, which also keeps every beast out of the list in init.
		/// </summary>
		private int beastEqqipedMax;
		/// <summary>
		/// Set on each init call; when false, the fill loop stops once every box has been used.
		/// </summary>
		private bool intemInUseIsValid;
		private List<UnitModel> unitModels = new List<UnitModel>();
		/// <summary>
		/// Models recorded by ItemSpawn; AlreadyUsed compares against them by reference.
		/// </summary>
		private List<UnitModel> unitModelSpawn = new List<UnitModel>();

		public UnitItemBoxes(AttackItemBoxes boxes)
		{
			attackItemBoxes = boxes;
			int beastLvl = DataPersistent.Instance.getMainPlayer().getBeastiaryLvl();
			beastEqqipedMax = beastLvl == 0 ? 0 : BuildingModel.getByTID(TID.TID_BUILDING_BEASTIARY, beastLvl).NumUnits;
		}

		public void loadBoxes()
		{
			UnitModel[] unitArray = UnitModel.getAllExcelRows();
			int barrackLvl = DataPersistent.Instance.getMainPlayer().getBarrackLvl();
			int heroLvl = DataPersistent.Instance.getMainPlayer().getHeroAltarLvl();
			int monsterLvl = DataPersistent.Instance.getMainPlayer().getBeastiaryLvl();

			ResearchInfo researchInfo = DataPersistent.Instance.getMainPlayer().getResearchInfo();

			for (int i = 0; i < unitArray.Length; i++)
			{
				// Only level-1 rows start an entry; the row actually kept is chosen by research
				// level below.
				if (unitArray[i].Level == 1)
				{
					bool boolValue;
					// Each family is checked against its own building: beasts against the
					// beastiary, heroes against the hero altar, everything else against the
					// barrack.
					if (unitArray[i].UnitType == "Monster")
					{
						boolValue = this.isBlock(unitArray[i], monsterLvl);
					}
					else if (unitArray[i].UnitType == "Hero")
					{
						boolValue = this.isBlock(unitArray[i], heroLvl);
					}
					else
					{
						boolValue = this.isBlock(unitArray[i], barrackLvl);
					}

					if (!boolValue)
					{
                        // Relies on a unit's rows lying next to each other in ascending level
                        // order: research level 3 at level-1 row i selects row i + 2, the level-3
                        // row.
                        int researchInfoInt = (int)researchInfo.getLevel(unitArray[i].TID);
                        unitModels.Add(unitArray[i + researchInfoInt - 1]);
					}
				}
			}

			// j runs from 0 to Count - 2, so one box fewer than there are models is made: 5 models
			// give 4 boxes. Boxes[j] is taken to be the box just added, so Boxes is expected to be
			// empty before this call.
			for (int i = unitModels.Count - 1, j = 0; j < i; j++)
			{
				this.attackItemBoxes.Boxes.Add(UnityEngine.Object.Instantiate(this.attackItemBoxes.boxItemRef));
				this.attackItemBoxes.Boxes[j].transform.SetParent(this.attackItemBoxes.ContentList.transform);
				CSTransform.setScale(this.attackItemBoxes.Boxes[j].transform, 1, 1);
			}
		}

		/// <summary>
		/// Blocked when the unlock level is above the given level or the type is not Attack, Hero
		/// or Monster; unlock level 4 against level 3 is blocked, against level 4 it is not.
		/// </summary>
		private bool isBlock(UnitModel unitModel, int barrackLvl)
		{
			bool condition = unitModel.BuildingUnlockLevel > barrackLvl;
            return !((condition == false) && (unitModel.UnitType == "Attack" || unitModel.UnitType == "Hero" || unitModel.UnitType == "Monster"));
		}

        public void init(AttackItem item, WLEventType eventType)
		{
			UnitModel unitModel = (UnitModel)item.getModel();
			bool curIsBeast = unitModel.UnitType == "Monster";
			bool curIsHero = unitModel.UnitType == "Hero";

			// get number of beasts already equipped at this time
			int beastEquippedNumber = 0;
			// When the item being swapped is itself a beast, equipped beasts are not counted, so
			// beastAvailable equals beastEqqipedMax.
			if (!curIsBeast)
			{
				List<AttackItem> items = this.attackItemBoxes.AttackItems.getItems();
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].getModel().getTID().isUnit())
					{
						UnitModel unit = (UnitModel)items[i].getModel();
						if (unit.UnitType == "Monster")
						{
							beastEquippedNumber++;
						}
					}
				}
			}

			// beast available
			int beastAvailable = beastEqqipedMax - beastEquippedNumber;

			// Heroes fall into the barrack branch here, not the hero altar.
			if (curIsBeast)
			{
				int beastLVL = DataPersistent.Instance.getMainPlayer().getBeastiaryLvl();
				intemInUseIsValid = !isBlock(unitModel, beastLVL);
			}
			else
			{
				int currBarrackLvl = DataPersistent.Instance.getMainPlayer().getBarrackLvl();
				intemInUseIsValid = !isBlock(unitModel, currBarrackLvl);
			}

			int globalIndex = 0;
			for (int i = 0; i < this.unitModels.Count; i++)
			{
				// For non-heroes this marks the model the item already holds; for heroes it is
				// recomputed below.
				bool isInUse = item.getTID() == this.unitModels[i].TID;
				if ((intemInUseIsValid == false) && (globalIndex == this.attackItemBoxes.Boxes.Count)) break;

				UnitModel tmpUnitModel = this.unitModels[i];
				bool tmpIsHero = tmpUnitModel.UnitType == "Hero";
				bool tmpIsBeast = tmpUnitModel.UnitType == "Monster";
				if (tmpIsBeast && beastEqqipedMax == 0) continue;

				// filter heros
				if (curIsHero && !tmpIsHero || !curIsHero && tmpIsHero) continue;

				if (curIsHero)
				{
					// A hero counts as in use when any equipped unit item has its TID, so it is
					// shown darkened.
					isInUse = InUse(tmpUnitModel);
				}

				// filter displayed hero
				if (curIsHero)
				{
					if (isInUse)
					{
						// The hero the item already holds is left out of the list entirely.
						bool isCurrent = tmpUnitModel.TID == item.getModel().getTID();
						if (isCurrent)
						{
							continue;
						}
					}

					this.InitBox(globalIndex, tmpUnitModel, item, tmpIsBeast, beastAvailable, isInUse);
					globalIndex++;
					continue;
				}

				// filter no hero
				if (isInUse == false)
				{
					this.InitBox(globalIndex, tmpUnitModel, item, tmpIsBeast, beastAvailable, false);
					globalIndex++;
				}
			}

			// deactivate unsed boxes
			for (; globalIndex < this.attackItemBoxes.Boxes.Count; globalIndex++)
			{
				attackItemBoxes.Boxes[globalIndex].transform.SetParent(this.attackItemBoxes.transform);
				this.attackItemBoxes.Boxes[globalIndex].SetActive(false);
			}
		}

		private void InitBox(int boxIdx, UnitModel unitModel, AttackItem item, bool curIsBeast, int beastAvailable, bool alreadyUsed)
		{
			// The count is how many of this unit fit in the item's housing space, using integer
			// division: 20 housing space and a unit of size 3 show x6. Heroes count as one and
			// show no text.
			int buildingHS = (item as UnitItem).BuildingHS;
			bool isHero = unitModel.UnitType == "Hero";
			int numUnit = 0;
			if (isHero)
			{
				numUnit = 1;
			}
			else
			{
				numUnit = buildingHS / unitModel.HousingSpace;
			}

			// Beasts are usable only while a free beast slot remains; any other unit is always
			// usable.
			bool canUse = !curIsBeast || (curIsBeast && beastAvailable > 0);

			Transform boxItem = attackItemBoxes.Boxes[boxIdx].transform;
			Image itemImage = boxItem.Find("UnitImage").GetComponent<Image>();
			TextMeshProUGUI itemText = boxItem.Find("Text").GetComponent<TextMeshProUGUI>();
			TextMeshProUGUI levelItemText = boxItem.Find("Bg/LevelText").GetComponent<TextMeshProUGUI>();
			Transform blackImageT = boxItem.transform.Find("WhiteImage");
			Image downImage = boxItem.transform.Find("downImage").GetComponent<Image>();
			Image blackImageComp = blackImageT.GetComponent<Image>();

			itemImage.sprite = unitModel.getUISprite();
			itemText.text = "x" + numUnit.ToString();
			levelItemText.text = unitModel.Level.ToString();
			downImage.enabled = !isHero;

			if (isHero)
			{
				itemText.text = string.Empty;
			}
			else
			{
				itemText.text = "x" + numUnit.ToString();
			}

			if (unitModel.UnitType == "Monster")
			{
                blackImageComp.color=ColorExtensions.BeastBgColor;
			}
			else if (isHero)
			{
                blackImageComp.color=ColorExtensions.HeroBgColor;
			}
			else
			{
				blackImageComp.color = new Color(1, 1, 1, 1);
			}

			// used
			if (!canUse || alreadyUsed)
			{
				Color c = blackImageComp.color;
				c *= 0.55f;
				c.a = 1.0f;
				blackImageComp.color = c;
			}

			// disable or enable interactions
			blackImageT.GetComponent<Button>().onClick.RemoveAllListeners();
			blackImageT.GetComponent<Button>().onClick.AddListener(() =>
			{
				if (canUse && !alreadyUsed)
				{
					item.setItem(unitModel, true);
					this.attackItemBoxes.AttackItems.unselect();
					this.attackItemBoxes.gameObject.SetActive(false);
					Locator.getEffectSys().playEffect("GUIButtonEffect");
				}
				else if (alreadyUsed)
				{
					BothGUIManager.Instance.showMessage(TID.TID_HERO_ALREADY_USED, Color.red);
				}
				else
				{
					BothGUIManager.Instance.showMessage(TID.TID_TEXT_MAX_BEAST_EQUIP_FAIL, Color.red);
				}
			});

			// show box item
			this.attackItemBoxes.Boxes[boxIdx].SetActive(true);
			if (this.attackItemBoxes.Boxes[boxIdx].transform.parent != this.attackItemBoxes.ContentList.transform)
			{
				this.attackItemBoxes.Boxes[boxIdx].transform.SetParent(this.attackItemBoxes.ContentList.transform);
			}
		}

		/// <summary>
		/// Matches by reference, not by TID, against the models recorded by ItemSpawn.
		/// </summary>
		private bool AlreadyUsed(UnitModel unitModel)
		{
			for (int i = 0, j = this.unitModelSpawn.Count; i < j; i++)
			{
				if (unitModelSpawn[i] == unitModel)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Matches by TID across all equipped unit items, including the item currently being
		/// swapped.
		/// </summary>
		private bool InUse(UnitModel unitModel)
		{
			List<AttackItem> items = this.attackItemBoxes.AttackItems.getItems();
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].getModel().getTID().isUnit())
				{
					UnitModel unit = (UnitModel)items[i].getModel();
					if (unitModel.TID == unit.TID)
					{
						return true;
					}
				}
			}
			return false;
		}

		public void ItemSpawn(AttackItem item)
		{
			this.unitModelSpawn.Add((UnitModel)item.getModel());
		}
	}
}
