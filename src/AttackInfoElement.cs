/*
 * Base tile for a unit, beast, hero or spell in the attack summary UI. Init stores the model,
 * owning building and tab, resets the visuals and dispatches to a per-kind Update method, which
 * subclasses override to add their own state. IsBlock combines the level and in-use flags set by
 * those overrides, and SetBlockColor darkens a blocked tile.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AttackInfoElement : MonoBehaviour {
	
	public AttackInfoElementLayout Layout;

	public ICommonModel Model { get { return model; } }
	public SummaryTabContent Parent { get { return parent; } }
	public int BuildingID { get { return buildingID; } }

	protected ICommonModel model;
	protected int buildingID;
	protected bool lvlRequired;
	protected bool inUse;
	protected bool singleUse;
	protected SummaryTabContent parent;
	
	public virtual void Init(ICommonModel model, int buildingId, SummaryTabContent parent) {
		this.model = model;
		this.buildingID = buildingId;
		TID tid = model.getTID();
		
		// Tiles are reused by position and by drag previews, so colours, text and flags are reset
		// on every Init before the kind-specific update runs.
		this.parent = parent;
		Layout = GetComponent<AttackInfoElementLayout>();
		transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
		Image bgImage = Layout.BgImage;

		Color white = Color.white;
		Layout.IconImage.color = white;
		bgImage.color = white;
		if (Layout.LevelRequiredText != null) {
			Layout.LevelRequiredText.text = string.Empty;
		}
		singleUse = false;
		lvlRequired = false;
		inUse = false;
		if (tid.isSpellTid()) {
			UpdateSpell((SpellModel)model);
		}
		else if (tid.isUnit()) {
			UnitModel um = (UnitModel)model;
			// The unit kind is chosen by the UnitType string: "Monster" goes to UpdateBeast,
			// "Hero" to UpdateHero, and anything else to UpdateUnit.
			if (um.UnitType == "Monster") {
				UpdateBeast(um);
			} else if (um.UnitType == "Hero") {
				UpdateHero(um);
			} else {
				UpdateUnit(um);
			}
		}
	}
	
	/// <summary>
	/// Blocked when the building level is too low, or when a single-use item is already in use.
	/// </summary>
	public bool IsBlock { get { return lvlRequired || (singleUse && inUse); } }
	
	protected virtual void UpdateSpell(SpellModel model) {
		Layout.BgImage.color = ColorExtensions.SpellBgColor;
		Layout.IconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(model.IconExportName);
	}
	
	protected virtual void UpdateUnit(UnitModel model) {
		Layout.BgImage.color = Color.white;
		Layout.IconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(model.IconExportName);
	}
	
	protected virtual void UpdateBeast(UnitModel model) {
		Layout.BgImage.color = ColorExtensions.BeastBgColor;
		Layout.IconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(model.IconExportName);
	}

	protected virtual void UpdateHero(UnitModel model)
	{
		Layout.BgImage.color = ColorExtensions.HeroBgColor;
		Layout.IconImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(model.IconExportName);
	}

	protected void SetBlockColor() {
		// Background is scaled to 60% and the icon set to 60% grey, with alpha forced back to 1
		// because the multiply also fades it; e.g. (1, 0.5, 0, 1) becomes (0.6, 0.3, 0, 1).
		Color kk = (Layout.BgImage.color*0.6f);
		Color kk2 = (Color.white*0.6f);
		kk.a = 1.0f;
		kk2.a = 1.0f;
		Layout.BgImage.color = kk;
		Layout.IconImage.color = kk2;
	}
}
