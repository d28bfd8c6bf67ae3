/*
 * Fills a list of spell choice boxes for swapping the spell on an attack item. loadBoxes gathers
 * the researched spell models that the spell house level allows and makes sure enough box objects
 * exist under the content list. init then fills one box per gathered spell except the item's own,
 * dims spells another attack item already holds, and hides the rest. Clicking an undimmed box sets
 * that spell on the item and closes the panel.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Daldevo.CompactVersion;

namespace Daldevo.CompactVersion
{
    public class SpellItemBoxes
    {
	    private AttackItemBoxes attackItemBoxes;

	    /// <summary>
	    /// Spells offered, each at the player's researched level; filled by loadBoxes and read by
	    /// init.
	    /// </summary>
	    private List<SpellModel> spellModels = new List<SpellModel>();

	    private List<SpellModel> spellModelSpawn = new List<SpellModel>();

	    public SpellItemBoxes(AttackItemBoxes boxes)
	    {
		    attackItemBoxes = boxes;
	    }

	    public void loadBoxes()
	    {
		    SpellModel[] allExcelRows = BaseModel<SpellModel>.getAllExcelRows();
		    ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
		    int spellHouseLvl = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellHouseLvl();
		    for (int i = 0; i < allExcelRows.Length; i++)
		    {
			    // Only the level-1 row of each lab-visible spell is used as the entry point for
			    // that spell.
			    if (!allExcelRows[i].ShowInResearchLab || allExcelRows[i].Level != 1)
			    {
				    continue;
			    }
			    bool blocked = isBlock(allExcelRows[i], spellHouseLvl);
			    if (!blocked)
			    {
				    // Relies on a spell's rows following its level-1 row in level order: a level-1
				    // row at index 4 with researched level 3 picks index 6.
				    int level = (int)researchInfo.getLevel(allExcelRows[i].TID);
				    spellModels.Add(allExcelRows[i + level - 1]);
			    }
		    }
		    int spellItemCount = 0;
		    List<AttackItem> items = attackItemBoxes.AttackItems.getItems();
		    for (int j = 0; j < items.Count; j++)
		    {
			    if (items[j].getModel().getTID().isSpellTid())
			    {
				    spellItemCount++;
			    }
		    }
		    // One fewer than the spells, because init skips the spell already on the item; for
		    // example 5 spells need 4 boxes, and with 1 box existing 3 are instantiated.
		    int boxesNeeded = spellModels.Count - 1;
		    int count = attackItemBoxes.Boxes.Count;
		    int missing = boxesNeeded - count;
		    for (int k = 0; k < missing; k++)
		    {
			    attackItemBoxes.Boxes.Add(UnityEngine.Object.Instantiate(attackItemBoxes.boxItemRef));
		    }
		    int boxCount = attackItemBoxes.Boxes.Count;
		    // Every box, new or reused, is reparented under the content list with its scale reset
		    // to 1.
		    for (int l = 0; l < boxCount; l++)
		    {
			    attackItemBoxes.Boxes[l].transform.SetParent(attackItemBoxes.ContentList.transform);
			    CSTransform.setScale(attackItemBoxes.Boxes[l].transform, 1f, 1f);
		    }
	    }

	    private bool isBlock(SpellModel spellModel, int spellHouseLevel)
	    {
		    return spellModel.getUsageLevel() > spellHouseLevel;
	    }

	    public void init(AttackItem item, WLEventType eventType)
	    {
		    int spellHouseLvl = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellHouseLvl();
		    int boxIdx = 0;
		    for (int i = 0; i < spellModels.Count; i++)
		    {
			    bool alreadyUsed = InUse(spellModels[i]);
			    SpellModel spellModel = spellModels[i];
			    bool sameSpell = spellModel.TID == item.getModel().getTID();
			    if (!sameSpell)
			    {
				    InitBox(boxIdx, spellModel, item, alreadyUsed);
				    boxIdx++;
				    continue;
			    }
		    }
		    // Boxes beyond those filled are moved out of the content list and hidden, so a shorter
		    // list leaves no stale entries.
		    for (; boxIdx < attackItemBoxes.Boxes.Count; boxIdx++)
		    {
			    attackItemBoxes.Boxes[boxIdx].transform.SetParent(attackItemBoxes.transform);
			    attackItemBoxes.Boxes[boxIdx].SetActive(value: false);
		    }
	    }

	    private void InitBox(int boxIdx, SpellModel spellModel, AttackItem item, bool alreadyUsed)
	    {
		    Transform box = attackItemBoxes.Boxes[boxIdx].transform;
		    Image unitImage = box.Find("UnitImage").GetComponent<Image>();
		    TextMeshProUGUI label = box.Find("Text").GetComponent<TextMeshProUGUI>();
		    TextMeshProUGUI levelText = box.Find("Bg/LevelText").GetComponent<TextMeshProUGUI>();
		    Transform white = box.transform.Find("WhiteImage");
		    Image downImage = box.transform.Find("downImage").GetComponent<Image>();
		    Image whiteImage = white.GetComponent<Image>();
		    unitImage.sprite = spellModel.getUISprite();
		    label.text = string.Empty;
		    levelText.text = spellModel.Level.ToString();
		    downImage.enabled = false;
		    // Spells held by another attack item get their background at 55% brightness;
		    // multiplying a Color also scales alpha, hence the reset to opaque.
		    Color color = ColorExtensions.SpellBgColor * ((!alreadyUsed) ? 1f : 0.55f);
		    color.a = 1f;
		    whiteImage.color = color;
            // Boxes are reused on every init, so old click handlers must be removed or earlier
            // items would also react.
            white.GetComponent<Button>().onClick.RemoveAllListeners();
            white.GetComponent<Button>().onClick.AddListener(delegate
		    {
			    if (alreadyUsed)
			    {
				    SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_SPELL_ALREADY_USED, Color.red);
			    }
			    else
			    {
				    item.setItem(spellModel, true);
				    attackItemBoxes.AttackItems.unselect();
				    attackItemBoxes.gameObject.SetActive(value: false);
			    }
		    });
		    attackItemBoxes.Boxes[boxIdx].SetActive(value: true);
		    if (attackItemBoxes.Boxes[boxIdx].transform.parent != attackItemBoxes.ContentList.transform)
		    {
			    attackItemBoxes.Boxes[boxIdx].transform.SetParent(attackItemBoxes.ContentList.transform);
		    }
		    boxIdx++;
	    }

	    public void ItemSpawn(AttackItem item)
	    {
		    spellModelSpawn.Add((SpellModel)item.getModel());
	    }

	    /// <summary>
	    /// True when any current attack item holds a spell with this TID, regardless of level.
	    /// </summary>
	    private bool InUse(SpellModel spellModel)
	    {
		    List<AttackItem> items = attackItemBoxes.AttackItems.getItems();
		    for (int i = 0; i < items.Count; i++)
		    {
			    if (items[i].getModel().getTID().isSpellTid() && spellModel.TID == items[i].getModel().getTID())
			    {
				    return true;
			    }
		    }
		    return false;
	    }

	    private bool AlreadyUsed(SpellModel spellModel)
	    {
		    for (int i = 0; i < spellModelSpawn.Count; i++)
		    {
			    if (spellModelSpawn[i] == spellModel)
			    {
				    return true;
			    }
		    }
		    return false;
	    }
    }
}
