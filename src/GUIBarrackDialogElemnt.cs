/*
 * A unit tile in a barrack dialog. init caches its child widgets by path, shows the unit's icon
 * and level label, and registers clickInElement with the GUIHoldElement on the same object.
 * updateData re-reads the player's research level, swaps in the UnitModel for that level if it
 * changed, and then either locks the tile when the unit needs a higher barrack level or restores
 * the unlocked look. The _block flag remembers the locked state, so the unlocked widgets are
 * rebuilt only after a level change or an unlock. clickInInfo passes the current model to the
 * parent dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIBarrackDialogElemnt : MonoBehaviour
{
    private GUIBarrackDialog _barrackDialog;
    private UnitModel _info;
    private Image _background;
    private Image _graphic;
    private Image _botImage;
    private Image _lock;
    private Image _resourceImage;
    private TextMeshProUGUI _cost;
    private TextMeshProUGUI _leverReq;
    private TextMeshProUGUI _level;

    /// <summary>
    /// Tint for the unit graphic while the tile is locked; the Vector4 is read as RGBA and converts
    /// implicitly to a Color.
    /// </summary>
    public Vector4 _lockColor;

    private bool _block;

    /// <summary>
    /// Must run before updateData, because it fills every widget reference; a missing child path
    /// makes the GetComponent call throw.
    /// </summary>
    public void init(GUIBarrackDialog parent, UnitModel info)
    {
        _background = GetComponent<Image>();
        _graphic = transform.Find("Graphic").GetComponent<Image>();
        _botImage = transform.Find("downImage").GetComponent<Image>();
        _cost = transform.Find("Cost").GetComponent<TextMeshProUGUI>();
        _leverReq = transform.Find("LevelReq").GetComponent<TextMeshProUGUI>();
        _level = transform.Find("LevelText").GetComponent<TextMeshProUGUI>();
        _resourceImage = transform.Find("Cost/Resource").GetComponent<Image>();
        _lock = transform.Find("Lock").GetComponent<Image>();

        _barrackDialog = parent;

        name = "Unit " + info.Name;
        _info = info;

        
        var sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(_info.IconExportName);
        var RandomNumberString = new KeyValuePair<string, string>("<level>", _info.Level.ToString());
        _level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, RandomNumberString);

        _graphic.sprite = sprite;

        GetComponent<GUIHoldElement>().init(clickInElement);
    }

    public void updateData(int barrackLevel, bool clickable)
    {
        bool resetInfo = false;

        // The research level is cast to int and compared against the cached model's Level.
        int localLevel = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(_info.TID);
        if (_info.Level != localLevel)
        {
            // Example: cached Level 2 and research level 3 fetch the level-3 model, and resetInfo
            // forces the level label to refresh below.
            _info = BaseModel<UnitModel>.getByTID(_info.TID, localLevel);
            resetInfo = true;
        }

        // Example: BuildingUnlockLevel 4 with barrackLevel 3 locks the tile and returns, skipping
        // the cost check and the unlocked visuals.
        if (_info.BuildingUnlockLevel > barrackLevel)
        {
            block();
            return;
        }

        // Leaving the locked state forces a full restore of the widgets, even when the level did
        // not change.
        if(_block)
        {
            resetInfo = true;
            _block = false;
        }

        _background.color = Color.white;
        checkCost();

        // Neither the level changed nor the tile was locked, so the widgets already show the
        // unlocked state.
        if (!resetInfo)
        {
            return;
        }

        _block = false;

        var RandomNumberString = new KeyValuePair<string, string>("<level>", _info.Level.ToString());
        _level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, RandomNumberString);
        
        // The activeSelf checks avoid redundant SetActive calls.
        if (!_resourceImage.gameObject.activeSelf) _resourceImage.gameObject.SetActive(true);
        if (!_botImage.gameObject.activeSelf) _botImage.gameObject.SetActive(true);
        if (_lock.gameObject.activeSelf) _lock.gameObject.SetActive(false);
        if (_leverReq.gameObject.activeSelf) _leverReq.gameObject.SetActive(false);
        _graphic.color = Color.white;
    }

    public void checkCost()
    {
        if (_block)
            return;
    }

    private void block()
    {
        _cost.text = string.Empty;
        _block = true;
        // Grey background; each channel is divided by 255 to get Unity's 0–1 colour range.
        _background.color = new Vector4(147 / 255f, 154 / 255f, 170 / 255f, 1);
        if (!_leverReq.gameObject.activeSelf) _leverReq.gameObject.SetActive(true);
        if (!_lock.gameObject.activeSelf) _lock.gameObject.SetActive(true);
        if (_botImage.gameObject.activeSelf) _botImage.gameObject.SetActive(false);
        if (_resourceImage.gameObject.activeSelf) _resourceImage.gameObject.SetActive(false);
        _graphic.color = _lockColor;

        // The "<level>" placeholder in the requirement text is replaced with the unlock level, not
        // the unit level.
        var RandomNumberString = new KeyValuePair<string, string>("<level>", _info.BuildingUnlockLevel.ToString());
        var text = TextModel.findByNameAndReplaceLbs(TID.TID_BARRACK_DIALOG_BARRACK_LEVEL_REQUIRED, RandomNumberString);
        _leverReq.text = text;
        _leverReq.color = new Color(1, 0.4f, 0.4f);
    }

    public void clickInElement()
    {
    }

    public void clickInInfo()
    {
        _barrackDialog.clickInInfo(_info);
    }
}
