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
			    if (!allExcelRows[i].ShowInResearchLab || allExcelRows[i].Level != 1)
			    {
				    continue;
			    }
			    bool flag = isBlock(allExcelRows[i], spellHouseLvl);
			    if (!flag)
			    {
				    int level = (int)researchInfo.getLevel(allExcelRows[i].TID);
				    spellModels.Add(allExcelRows[i + level - 1]);
			    }
		    }
		    int num = 0;
		    List<AttackItem> items = attackItemBoxes.AttackItems.getItems();
		    for (int j = 0; j < items.Count; j++)
		    {
			    if (items[j].getModel().getTID().isSpellTid())
			    {
				    num++;
			    }
		    }
		    int num2 = spellModels.Count - 1;
		    int count = attackItemBoxes.Boxes.Count;
		    int num3 = num2 - count;
		    for (int k = 0; k < num3; k++)
		    {
			    attackItemBoxes.Boxes.Add(UnityEngine.Object.Instantiate(attackItemBoxes.boxItemRef));
		    }
		    int count2 = attackItemBoxes.Boxes.Count;
		    for (int l = 0; l < count2; l++)
		    {
			    attackItemBoxes.Boxes[l].transform.SetParent(attackItemBoxes.ContentList.transform);
			    CSTransform.setScale(attackItemBoxes.Boxes[l].transform, 1f, 1f);
		    }
	    }

	    private bool isBlock(SpellModel spellModel, int spellHouseLevel)
	    {
		    bool flag = spellModel.getUsageLevel() > spellHouseLevel;
		    return flag;
	    }

	    public void init(AttackItem item, WLEventType eventType)
	    {
		    int spellHouseLvl = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellHouseLvl();
		    int num = 0;
		    for (int i = 0; i < spellModels.Count; i++)
		    {
			    bool alreadyUsed = InUse(spellModels[i]);
			    SpellModel spellModel = spellModels[i];
			    bool flag = spellModel.TID == item.getModel().getTID();
			    if (!flag)
			    {
				    InitBox(num, spellModel, item, alreadyUsed);
				    num++;
				    continue;
			    }
		    }
		    for (; num < attackItemBoxes.Boxes.Count; num++)
		    {
			    attackItemBoxes.Boxes[num].transform.SetParent(attackItemBoxes.transform);
			    attackItemBoxes.Boxes[num].SetActive(value: false);
		    }
	    }

	    private void InitBox(int boxIdx, SpellModel spellModel, AttackItem item, bool alreadyUsed)
	    {
		    Transform transform = attackItemBoxes.Boxes[boxIdx].transform;
		    Image component = transform.Find("UnitImage").GetComponent<Image>();
		    TextMeshProUGUI component2 = transform.Find("Text").GetComponent<TextMeshProUGUI>();
		    TextMeshProUGUI component3 = transform.Find("Bg/LevelText").GetComponent<TextMeshProUGUI>();
		    Transform obj = transform.transform.Find("WhiteImage");
		    Image component4 = transform.transform.Find("downImage").GetComponent<Image>();
		    Image component5 = obj.GetComponent<Image>();
		    component.sprite = spellModel.getUISprite();
		    component2.text = string.Empty;
		    component3.text = spellModel.Level.ToString();
		    component4.enabled = false;
		    Color color = ColorExtensions.SpellBgColor * ((!alreadyUsed) ? 1f : 0.55f);
		    color.a = 1f;
		    component5.color = color;
            obj.GetComponent<Button>().onClick.RemoveAllListeners();
            obj.GetComponent<Button>().onClick.AddListener(delegate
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
