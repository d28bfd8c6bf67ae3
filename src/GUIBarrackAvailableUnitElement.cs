/*
 * One unit a camp can be set to, in the bottom list of the barrack, beast and hero altar dialogs
 * (and the copy that follows the pointer while dragging). init binds it to its dialog and to the
 * unit's first level; updateData shows the level the player has researched, locks the unit while
 * the building that unlocks it (barrack, beastiary or hero altar, by the unit's kind) is below the
 * unit's unlock level, and marks it when one of the given camps or altar slots already holds it.
 * The info button opens the unit's info in the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIBarrackAvailableUnitElement : MonoBehaviour
{
	public Image _characterImage;
	public Image _bgImage;
	public Image _selectionBg;
	public TextMeshProUGUI _levelText;
	public GameObject _lockObj;
	public TextMeshProUGUI _lockText;
	public GameObject _inUseObj;

	private GUIUnitsDialog _unitsDialog;
	private GUIHeroAltarDialog _heroAltarDialog;

	private UnitModel _firstLevelModel;
	private UnitModel _model;
	private bool _block;

	//---------------------------------------------------------------------
	public void init(GUIUnitsDialog unitsDialog, UnitModel unitModel)
	{
		_unitsDialog = unitsDialog;
		_heroAltarDialog = null;
		bind(unitModel);
	}

	public void init(GUIHeroAltarDialog heroAltarDialog, UnitModel unitModel)
	{
		_heroAltarDialog = heroAltarDialog;
		_unitsDialog = null;
		bind(unitModel);
	}

	private void bind(UnitModel unitModel)
	{
		findWidgets();
		_firstLevelModel = (UnitModel)unitModel.getCMLevel(1);
		if (_firstLevelModel == null)
		{
			_firstLevelModel = unitModel;
		}
		_model = unitModel;
		gameObject.name = "Unit " + _firstLevelModel.Name;
		_characterImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(_firstLevelModel.IconExportName);
		_bgImage.color = getColor();
		setVisibleSelectedArea(false);
	}

	/// <summary>
	/// The widgets not set on the element are its children of the same names.
	/// </summary>
	private void findWidgets()
	{
		_characterImage = findIfMissing(_characterImage, "CharacterImage");
		_bgImage = findIfMissing(_bgImage, "BgImage");
		_selectionBg = findIfMissing(_selectionBg, "SelectionBg");
		_levelText = findIfMissing(_levelText, "LevelText");
		_lockText = findIfMissing(_lockText, "Lock/Text");
		if (_lockObj == null)
		{
			_lockObj = transform.Find("Lock").gameObject;
		}
		if (_inUseObj == null)
		{
			_inUseObj = transform.Find("InUse").gameObject;
		}
	}

	private T findIfMissing<T>(T current, string path) where T : Component
	{
		return current != null ? current : transform.Find(path).GetComponent<T>();
	}

	//---------------------------------------------------------------------
	public void updateData(List<GUIBarrackArmyCampElement> camps)
	{
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		int researchLevel = player.getResearchInfo().getLevel(_firstLevelModel.TID);
		UnitModel levelModel = (UnitModel)_firstLevelModel.getCMLevel(Mathf.Max(1, researchLevel));
		_model = levelModel != null ? levelModel : _firstLevelModel;

		_characterImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(_model.IconExportName);
		_levelText.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, "<level>", _model.Level.ToString());

		int buildingLevel = getUnlockingBuildingLevel(player);
		_block = _firstLevelModel.BuildingUnlockLevel > buildingLevel;
		_lockObj.SetActive(_block);
		if (_block)
		{
			_lockText.text = TextModel.findByNameAndReplaceLbs(getLevelRequiredText(), "<level>", _firstLevelModel.BuildingUnlockLevel.ToString());
		}

		bool inUse = false;
		if (camps != null)
		{
			for (int i = 0; i < camps.Count && !inUse; i++)
			{
				if (camps[i] != null && camps[i].Data != null && camps[i].Data.TID == _firstLevelModel.TID)
				{
					inUse = true;
				}
			}
		}
		_inUseObj.SetActive(inUse);

		Color color = getColor();
		if (_block)
		{
			color *= 0.55f;
			color.a = 1f;
		}
		_bgImage.color = color;
	}

	//---------------------------------------------------------------------
	private int getUnlockingBuildingLevel(Player player)
	{
		if (_firstLevelModel.UnitType == "Monster")
		{
			return player.getBeastiaryLvl();
		}
		if (_firstLevelModel.UnitType == "Hero")
		{
			return player.getHeroAltarLvl();
		}
		return player.getBarrackLvl();
	}

	private TID getLevelRequiredText()
	{
		if (_firstLevelModel.UnitType == "Monster")
		{
			return TID.TID_BEASTIARY_LEVEL_REQUIRED;
		}
		if (_firstLevelModel.UnitType == "Hero")
		{
			return TID.TID_HERO_ALTAR_LEVEL_REQUIRED;
		}
		return TID.TID_BARRACK_DIALOG_BARRACK_LEVEL_REQUIRED;
	}

	private Color getColor()
	{
		if (_firstLevelModel.UnitType == "Monster")
		{
			return ColorExtensions.BeastBgColor;
		}
		if (_firstLevelModel.UnitType == "Hero")
		{
			return ColorExtensions.HeroBgColor;
		}
		return Color.white;
	}

	//---------------------------------------------------------------------
	public UnitModel getUnitModel()
	{
		return _model;
	}

	public bool isBlock()
	{
		return _block;
	}

	public void setVisibleSelectedArea(bool isActive)
	{
		if (_selectionBg != null)
		{
			_selectionBg.gameObject.SetActive(isActive);
		}
	}

	//---------------------------------------------------------------------
	public void clickInInfo()
	{
		if (_unitsDialog != null)
		{
			_unitsDialog.clickInInfo(_model);
		}
		else if (_heroAltarDialog != null)
		{
			_heroAltarDialog.clickInInfo(_model);
		}
	}
}
