/*
 * Tile variant for picking items. It adds the in-use and building-level checks that set IsBlock,
 * shows why a tile is blocked in LevelRequiredText, and wires the info button. Spells and heroes
 * are single-use and are checked against the owning player's equipped lists; units and beasts are
 * only checked for level.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;
using System.Collections.Generic;

public class AttackInfoElementChoice : AttackInfoElement {

	public override void Init(ICommonModel model, int buildingId, SummaryTabContent parent) {
		base.Init(model, buildingId, parent);
		Layout.BottomImage.gameObject.SetActive(false);
		GetComponentInChildren<VerticalLayoutGroup>().padding.top = 0;
		Layout.TopRightIconImage.enabled = true;
		// Listeners are cleared first because Init runs again on the same tile.
		Layout.InfoButton.onClick.RemoveAllListeners();		
		Layout.InfoButton.onClick.AddListener(() => {
			// The current tab is stored in OpenWithTab, so the summary dialog reopens on this tab
			// after the info dialog.
			int tabChached = (int)parent.SummaryTab;
			SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.InfoDataDialog, model);
			GUIAttackSummaryDialog gui = (GUIAttackSummaryDialog)SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.AttackSummaryDialog);
			gui.OpenWithTab = tabChached;
		});
	}

	protected override void UpdateSpell(SpellModel model)
	{
		base.UpdateSpell(model);
		singleUse = true;

		Layout.BgImage.color = ColorExtensions.SpellBgColor;
		Layout.IconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(model.IconExportName);
		Layout.BottomImage.enabled = Layout.BottomText.enabled = false;

		if(singleUse) {
			Building building = (Building)Singleton<EntityManager>.Instance.getEntityFromID(buildingID);
			SpellEquipped se = building.player.getSpellEquipped();
			// The owning building's player decides whether this spell is already equipped.
			inUse = se.isEquipped(model.getTID());
			if(inUse) {
				SetInUse();
			}
		}
		int levelReq = 0;
		// A level requirement writes LevelRequiredText after SetInUse, so its message replaces the
		// in-use text.
		lvlRequired = IsBlockBecauseBuildingLevel(out levelReq);
		if (lvlRequired) {
			SetBlockColor();
			SetLevelReqText(TID.TID_SPELL_HOUSE_DIALOG_SPELL_HOUSE_LEVEL_REQUIRED, levelReq);
		}
		else if(IsBlock) {
			SetBlockColor();
		}
	}

	protected override void UpdateUnit(UnitModel model)
	{
		// Sets the background and icon itself instead of calling the base method, then clears
		// singleUse because troops can be picked more than once.
		Layout.BgImage.color = Color.white;
		Layout.IconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(model.IconExportName);
		singleUse = false;
		
		int levelReq = 0;
		lvlRequired = IsBlockBecauseBuildingLevel(out levelReq);
		if (lvlRequired) {
			SetBlockColor();
			SetLevelReqText(TID.TID_BARRACK_DIALOG_BARRACK_LEVEL_REQUIRED, levelReq);
		}

	}

	protected override void UpdateBeast(UnitModel model)
	{
		base.UpdateBeast(model);

		int levelReq = 0;
		lvlRequired = IsBlockBecauseBuildingLevel(out levelReq);
		singleUse = false;
		if (lvlRequired) {
			SetBlockColor();
			SetLevelReqText(TID.TID_BARRACK_DIALOG_BARRACK_LEVEL_REQUIRED, levelReq);
		}
		
	}

	protected override void UpdateHero(UnitModel model)
	{
		base.UpdateHero(model);
		Layout.BottomImage.enabled = Layout.BottomText.enabled = false;
		
		singleUse = true;
		if(singleUse) {
			Building building = (Building)Singleton<EntityManager>.Instance.getEntityFromID(buildingID);
			HerosEquipped he = building.player.getHerosEquipped();
			inUse = he.isEquipped(model.getTID());
			if(inUse) {
				SetInUse();
			}
		}
		int levelReq = 0;
		lvlRequired = IsBlockBecauseBuildingLevel(out levelReq);
		singleUse = true;
		if (lvlRequired) {
			// Unlike spells, the level text is set here without darkening; the single IsBlock
			// check below darkens the tile for either reason.
			SetLevelReqText(TID.TID_HERO_ALTAR_LEVEL_REQUIRED, levelReq);
		}
		if (IsBlock) {
			SetBlockColor();
		}
	}
	
	/// <summary>
	/// Compares the owning building's level with the model's usage level; e.g. building level 3 and
	/// usage level 5 give levelReq 5 and true.
	/// </summary>
	private bool IsBlockBecauseBuildingLevel(out int levelReq) {
		Building building = (Building)Singleton<EntityManager>.Instance.getEntityFromID(buildingID);
		BuildingModel buildingModel = building.buildingModel;
		levelReq = model.getUsageLevel();
		return buildingModel.Level < levelReq;
	}

	private void SetLevelReqText(TID tid, int levelReq) {
		// The <level> token in the looked-up text is replaced with the required level.
		KeyValuePair<string, string> token = new KeyValuePair<string, string>("<level>", levelReq.ToString());
		string text = TextModel.findByNameAndReplaceLbs(tid, token);
		Layout.LevelRequiredText.text = text;
	}

	private void SetInUse() {
		string text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_IN_USE);
		Layout.LevelRequiredText.text = text;
	}
}
