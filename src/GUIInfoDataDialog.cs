/*
 * The info dialog of a building, trap, unit or spell (EDialogs.InfoDataDialog), and the base of the
 * upgrade, army camp and support camp dialogs. The left top shows the model's big image (with the
 * storage or collector picture of resource buildings and the extra picture of some towers), the
 * right top one stat row (GUIInfoDataField) per EINFO_DATA_FIELD that fits the model, and the bottom
 * its description. Subclasses change the left top (updateLeftTop) and the bottom (updateBot); the
 * upgrade dialog sets _isUpgrade, so the rows show the gain of the next level too.
 * A row of a unit that spawns other units has an info button that shows the spawned unit in this
 * dialog (PreviousUnitModel + Reset + update); back then returns to the first unit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Shows one model across three areas: updateData refreshes the left top, right top and bottom in
/// that order, and does nothing while _model is null. The right top reuses a pool of stat rows:
/// getFields picks the row types for the model, getField grows the pool from the prefab when more
/// are needed, and rows past the count are hidden rather than destroyed. getFields is static, so it
/// can be called without a dialog. PreviousUnitModel, Reset and clickInBack let the dialog step
/// from a spawned unit back to the unit that spawned it, and hide and onDisable clear that link.
/// </summary>
public class GUIInfoDataDialog : GUIDialogContent
{
	private const string FIELD_PREFAB_PATH = "gui/Dialogs/InfoDialog/InfoDataField";

	protected Image _image;
	protected TextMeshProUGUI _description;
	/// <summary>
	/// Passed to every row's updateData; nothing in this class sets it, so rows show plain values
	/// unless a subclass turns it on.
	/// </summary>
	protected bool _isUpgrade;

	private TextMeshProUGUI _levelText;
	private GUIShopStorageImage _storageImage;
	private GUIShopAditionalImage _aditionalImage;
	private Transform _fieldsParent;
	/// <summary>
	/// Row pool in display order: it starts with the rows already under RightTop/Fields and only
	/// grows, so a row made for a long list stays for later, shorter ones.
	/// </summary>
	private List<GUIInfoDataField> _fields;

	/// <summary>
	/// The unit shown before the one shown now, when the info button of a spawning ability moved to
	/// the spawned unit; back shows it again.
	/// </summary>
	public UnitModel PreviousUnitModel { get; set; }

	//---------------------------------------------------------------------
	protected override void init()
	{
		base.init();
		_image = transform.Find("LeftTop/Image").GetComponent<Image>();
		_levelText = transform.Find("LeftTop/LevelText").GetComponent<TextMeshProUGUI>();
		_storageImage = transform.Find("LeftTop/Image/StorageImage").GetComponent<GUIShopStorageImage>();
		_aditionalImage = transform.Find("LeftTop/Image/AditionalImage").GetComponent<GUIShopAditionalImage>();
		_fieldsParent = transform.Find("RightTop/Fields");
		_description = transform.Find("Bot/Description").GetComponent<TextMeshProUGUI>();

		_fields = new List<GUIInfoDataField>();
		// Only children carrying GUIInfoDataField join the pool, in sibling order, which becomes
		// the order the row types fill them.
		foreach (Transform child in _fieldsParent)
		{
			GUIInfoDataField field = child.GetComponent<GUIInfoDataField>();
			if (field != null)
			{
				field.init();
				_fields.Add(field);
			}
		}
	}

	//---------------------------------------------------------------------
	protected override void updateData()
	{
		if (_model == null)
		{
			return;
		}

		updateLeftTop();
		updateRightTop();
		updateBot();
	}

	//---------------------------------------------------------------------
	public virtual void updateLeftTop()
	{
		_image.sprite = _model.getUIBigSprite();
		// Runs after the sprite is assigned because the native size it starts from comes from that
		// sprite.
		setImageSize();

		checkIfStorageImage();
		checkIfAditinalImage();
	}

	//---------------------------------------------------------------------
	public virtual void updateRightTop()
	{
		int level = getShownLevel();
		// Models other than units, spells, buildings and traps get level 0, so the label is
		// blanked instead of reading level 0.
		_levelText.text = level > 0 ? TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, "<level>", level.ToString()) : string.Empty;

		List<EINFO_DATA_FIELD> types = getFields(_model);
		for (int i = 0; i < types.Count; i++)
		{
			// May instantiate new rows when the model needs more rows than the pool holds.
			GUIInfoDataField field = getField(i);
			if (!field.gameObject.activeSelf)
			{
				// A row may have been hidden by a shorter model shown earlier or by Reset, so it
				// is switched back on before being filled.
				field.gameObject.SetActive(true);
			}
			if (field.InfoButton != null)
			{
				// Hidden before the row is filled, so an info button from the model shown before
				// does not carry over.
				field.InfoButton.gameObject.SetActive(false);
			}
			field.updateData(types[i], _model, _isUpgrade);
		}

		// For example, a building needing 3 rows after a unit that used 7 hides rows 3 to 6; they
		// are reused on the next longer list.
		for (int i = types.Count; i < _fields.Count; i++)
		{
			if (_fields[i].gameObject.activeSelf)
			{
				_fields[i].gameObject.SetActive(false);
			}
		}
	}

	//---------------------------------------------------------------------
	public virtual void updateBot()
	{
		_description.gameObject.SetActive(true);
		// Subclasses replace this method to fill the bottom differently.
		_description.text = _model.getDescription();
	}

	//---------------------------------------------------------------------
	private int getShownLevel()
	{
		TID tid = _model.getTID();
		if (tid.isUnit() || tid.isSpellTid() || tid.isBuilding() || tid.isTrap())
		{
			return _model.getLevel();
		}
		return 0;
	}

	//---------------------------------------------------------------------
	private GUIInfoDataField getField(int index)
	{
		// Loops until the index exists, so a request several rows past the end creates every row
		// in between; each gets the name Field plus its position.
		while (_fields.Count <= index)
		{
			GameObject prefab = Resources.Load<GameObject>(FIELD_PREFAB_PATH);
			GameObject obj = Instantiate(prefab);
			obj.transform.SetParent(_fieldsParent);
			obj.transform.localScale = Vector3.one;
			obj.name = "Field" + _fields.Count;
			GUIInfoDataField field = obj.GetComponent<GUIInfoDataField>();
			field.init();
			_fields.Add(field);
		}
		return _fields[index];
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The stat rows a model shows, in order.
	/// </summary>
	public static List<EINFO_DATA_FIELD> getFields(ICommonModel model)
	{
		List<EINFO_DATA_FIELD> fields = new List<EINFO_DATA_FIELD>();

		// The first matching kind wins; a model of none of these kinds gets an empty list and
		// every row ends up hidden.
		if (model is BuildingModel)
		{
			addBuildingFields((BuildingModel)model, fields);
		}
		else if (model is TrapModel)
		{
			TrapModel trap = (TrapModel)model;
			fields.Add(EINFO_DATA_FIELD.DMG);
			fields.Add(EINFO_DATA_FIELD.TRIGGER_RADIUS);
			fields.Add(EINFO_DATA_FIELD.EFFECT_RADIUS);
			fields.Add(EINFO_DATA_FIELD.TARGET_TYPE);
			// The housing limit row only appears when at least one of the two limits is positive.
			if (trap.EjectHousingLimit > 0 || trap.MinTriggerHousingLimit > 0)
			{
				fields.Add(EINFO_DATA_FIELD.MAX_HOUSING_EFFECTED);
			}
		}
		else if (model is UnitModel)
		{
			addUnitFields((UnitModel)model, fields);
		}
		else if (model is SpellModel)
		{
			addSpellFields((SpellModel)model, fields);
		}
		else if (model is ResearchesMiscModel)
		{
			fields.Add(EINFO_DATA_FIELD.ARMY_MARCH_SPEED_INCREASE);
		}

		return fields;
	}

	private static void addBuildingFields(BuildingModel bm, List<EINFO_DATA_FIELD> fields)
	{
		fields.Add(EINFO_DATA_FIELD.HP);

		// Damage, range and target rows appear only for buildings that deal damage, and the
		// tower-specific extras are checked only inside that case.
		if (bm.Damage > 0)
		{
			fields.Add(EINFO_DATA_FIELD.DMG);
			fields.Add(EINFO_DATA_FIELD.RANGE);
			fields.Add(EINFO_DATA_FIELD.TARGET_TYPE);
			if (bm.TID == TID.TID_BUILDING_DOOM_TOWER)
			{
				fields.Add(EINFO_DATA_FIELD.DAMAGE_TYPE);
				fields.Add(EINFO_DATA_FIELD.DOOM_TOWER_INPUT_ACTIVATION);
			}
			if (bm.TID == TID.TID_BUILDING_MANA_CHARGE_TOWER)
			{
				fields.Add(EINFO_DATA_FIELD.MANA_THRESHOLD);
			}
			// The ice beam's two slow rows need its AffectProperties name; without it they are
			// left out.
			if (bm.TID == TID.TID_BUILDING_ICE_BEAM_TOWER && !string.IsNullOrEmpty(bm.AffectProperties))
			{
				fields.Add(EINFO_DATA_FIELD.SPEED_REDUCTION);
				fields.Add(EINFO_DATA_FIELD.ATTACK_SPEED_REDUCTION);
			}
		}

		if (bm.ResourcePerHour > 0)
		{
			// Production and capacity rows come in pairs per resource; a produced resource outside
			// these four adds no rows.
			switch (bm.getResourceProduced())
			{
				case EResource.GOLD:
					fields.Add(EINFO_DATA_FIELD.GOLD_PRODUCTION);
					fields.Add(EINFO_DATA_FIELD.GOLD_CAPACITY);
					break;
				case EResource.FOOD:
					fields.Add(EINFO_DATA_FIELD.FOOD_PRODUCTION);
					fields.Add(EINFO_DATA_FIELD.FOOD_CAPACITY);
					break;
				case EResource.STONES:
					fields.Add(EINFO_DATA_FIELD.STONE_PRODUCTION);
					fields.Add(EINFO_DATA_FIELD.STONE_CAPACITY);
					break;
				case EResource.GEMS:
					fields.Add(EINFO_DATA_FIELD.GEM_PRODUCTION);
					fields.Add(EINFO_DATA_FIELD.GEM_CAPACITY);
					break;
			}
		}

		if (bm.MaxStoredGold > 0)
		{
			fields.Add(EINFO_DATA_FIELD.GOLD_STORAGE);
		}
		if (bm.MaxStoredFood > 0)
		{
			fields.Add(EINFO_DATA_FIELD.FOOD_STORAGE);
		}
		if (bm.MaxStoredStone > 0)
		{
			fields.Add(EINFO_DATA_FIELD.STONE_STORAGE);
		}
		if (bm.MaxStoredMana > 0)
		{
			fields.Add(EINFO_DATA_FIELD.MANA_STORAGE);
		}

		// The hero altar takes the hero housing row in place of the normal one, even when its
		// HousingSpace is positive.
		if (bm.TID == TID.TID_BUILDING_HERO_ALTAR)
		{
			fields.Add(EINFO_DATA_FIELD.HERO_HOUSING_SPACE);
		}
		else if (bm.HousingSpace > 0)
		{
			fields.Add(EINFO_DATA_FIELD.HOUSING_SPACE);
		}
		if (bm.NumSpells > 0)
		{
			fields.Add(EINFO_DATA_FIELD.SPELL_SPACE);
		}
		if (bm.UnitProduction > 0)
		{
			fields.Add(EINFO_DATA_FIELD.UNIT_PRODUCTION_LIMIT);
		}
		if (bm.TrainSpeedMultiplier > 0)
		{
			fields.Add(EINFO_DATA_FIELD.UNIT_TRAINING_MULTIPLIER);
		}
		if (bm.EnergyTimeS > 0)
		{
			fields.Add(EINFO_DATA_FIELD.ENERGY_TIME_SEC);
		}
	}

	private static void addUnitFields(UnitModel um, List<EINFO_DATA_FIELD> fields)
	{
		fields.Add(EINFO_DATA_FIELD.HP);
		// A unit with no damage gets no damage row, while size, range, speed and target rows are
		// always added.
		if (um.getDamage() > 0)
		{
			fields.Add(EINFO_DATA_FIELD.DMG);
		}
		fields.Add(EINFO_DATA_FIELD.SIZE);
		fields.Add(EINFO_DATA_FIELD.RANGE);
		fields.Add(EINFO_DATA_FIELD.MOVEMENT_SPEED);
		fields.Add(EINFO_DATA_FIELD.FAVORITE_TARGET);

		if (!string.IsNullOrEmpty(um.OnHit))
		{
			// The on-hit ability is looked up at level 1; spawn rows need both a positive
			// SpawnMaxAlive and a SpawnUnit name.
			AbilityModel ability = BaseModel<AbilityModel>.FindByName(um.OnHit, 1);
			if (ability != null && ability.SpawnMaxAlive > 0 && !string.IsNullOrEmpty(ability.SpawnUnit))
			{
				// With a second spawn unit the row splits into a ground and an air row; otherwise
				// one spawn row is shown.
				if (!string.IsNullOrEmpty(ability.SpawnUnit2))
				{
					fields.Add(EINFO_DATA_FIELD.ABILITY_UNIT_SPAWN_GROUND);
					fields.Add(EINFO_DATA_FIELD.ABILITY_UNIT_SPAWN_AIR);
				}
				else
				{
					fields.Add(EINFO_DATA_FIELD.ABILITY_UNIT_SPAWN);
				}
			}
		}
	}

	private static void addSpellFields(SpellModel sm, List<EINFO_DATA_FIELD> fields)
	{
		if (sm.ManaCost > 0)
		{
			fields.Add(EINFO_DATA_FIELD.MANA_COST);
		}
		if (sm.HousingSpace > 0)
		{
			fields.Add(EINFO_DATA_FIELD.SIZE);
		}
		// A spell that names a unit shows the unit count, its hit points and damage together.
		if (!string.IsNullOrEmpty(sm.Unit))
		{
			fields.Add(EINFO_DATA_FIELD.NUMBER_UNITS);
			fields.Add(EINFO_DATA_FIELD.HP);
			fields.Add(EINFO_DATA_FIELD.DMG);
		}
		if (sm.Radius > 0)
		{
			fields.Add(EINFO_DATA_FIELD.RADIUS);
		}
		if (!string.IsNullOrEmpty(sm.AffectProperties))
		{
			// The spell's affect properties are read at level 1: positive Hitpoints adds a heal
			// row and negative HitpointsBuilding adds a building damage row.
			AffectPropertiesModel affect = BaseModel<AffectPropertiesModel>.FindByName(sm.AffectProperties, 1);
			if (affect != null)
			{
				if (affect.Hitpoints > 0)
				{
					fields.Add(EINFO_DATA_FIELD.HEAL_PER_SEC);
				}
				if (affect.HitpointsBuilding < 0)
				{
					fields.Add(EINFO_DATA_FIELD.DMG_BUILDING);
				}
			}
		}
		if (sm.getDuration() > 0)
		{
			fields.Add(EINFO_DATA_FIELD.DURATION);
		}
	}

	//---------------------------------------------------------------------
	protected void setImageSize()
	{
		_image.SetNativeSize();
		Vector2 maxSize = new Vector2(450f, 400f);
		// The native size is doubled, then capped per axis: a 300 by 150 sprite becomes 600 by 300
		// and is then cut to 450 by 300.
		Vector2 size = _image.rectTransform.sizeDelta * 2.0f;
		_image.rectTransform.sizeDelta = new Vector2(Mathf.Min(maxSize.x, size.x), Mathf.Min(maxSize.y, size.y));
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// Resource buildings show how full their storage or collector picture is drawn (as the shop).
	/// </summary>
	protected void checkIfStorageImage()
	{
		TID tid = _model.getTID();
		// Army camps and mana storages are left out even though they count as resource buildings.
		if (tid.isBuilding() && TIDExtensions.isBuildingResource(tid) && tid != TID.TID_BUILDING_ARMY_CAMP && tid != TID.TID_BUILDING_MANA_STORAGE)
		{
			// A building that produces per hour is drawn as a collector; one without production is
			// drawn as a storage.
			bool isCollector = _model.getResourcePerHour() > 0;
			_storageImage.gameObject.SetActive(true);
			_storageImage.updateImage(_model.getResourceProduced(), isCollector);
		}
		else
		{
			_storageImage.gameObject.SetActive(false);
		}
	}

	//---------------------------------------------------------------------
	protected void checkIfAditinalImage()
	{
		// Only the doom tower gets the extra picture; every other model hides it.
		if (_model.getTID() == TID.TID_BUILDING_DOOM_TOWER)
		{
			_aditionalImage.gameObject.SetActive(true);
			_aditionalImage.updateImage(_model);
		}
		else
		{
			_aditionalImage.gameObject.SetActive(false);
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// Prepares the dialog to show another model in place (after PreviousUnitModel was set): the
	/// rows are cleared and the back button shows while there is a unit to go back to.
	/// </summary>
	public void Reset()
	{
		// Rows are hidden here and switched back on by the next updateRightTop call.
		for (int i = 0; i < _fields.Count; i++)
		{
			if (_fields[i].gameObject.activeSelf)
			{
				_fields[i].gameObject.SetActive(false);
			}
		}
		// The back button stays visible if the dialog had one of its own or if there is a unit to
		// return to.
		setShowBackButtonTemp(PreviousUnitModel != null || _showBackButton);
	}

	//---------------------------------------------------------------------
	public override void clickInBack()
	{
		if (PreviousUnitModel != null)
		{
			UnitModel previous = PreviousUnitModel;
			// Cleared before Reset, so the back button after returning depends only on the
			// dialog's own flag; only one step back is kept.
			PreviousUnitModel = null;
			Reset();
			// Redraws with the same entity and the previous unit as the model.
			update(_entity, previous);
			return;
		}
		base.clickInBack();
	}

	//---------------------------------------------------------------------
	public override void hide()
	{
		// Cleared so the next opening does not offer a step back to a unit from the last visit.
		PreviousUnitModel = null;
		base.hide();
	}

	public override void onDisable()
	{
		// Cleared here too, since the dialog can be disabled without going through hide.
		PreviousUnitModel = null;
		base.onDisable();
	}
}
