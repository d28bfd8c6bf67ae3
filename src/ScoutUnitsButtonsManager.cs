/*
 * Builds the scouting screen's troop and spell spawn buttons from the main player's attack data,
 * but deactivates itself at once during an attack or replay. Awake looks up the two UIList
 * containers and must run before loadButtons, which fills them and then lays them out. Each troop
 * prototype becomes a button showing its icon, level and "X" count, and each non-empty spell slot
 * becomes a button showing its level and mana cost.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoutUnitsButtonsManager : MonoBehaviour {
    public GameObject _spawnButtonBigPrefab;
    public GameObject _spawnButtonSmallPrefab;
    private UIList _buttonsSquads;
    private UIList _buttonsSpells;
    private int _numTypeUnits;
    public bool _together = true;

    // Use this for initialization
    public void Awake () {
        if (SceneManager.Instance.isAttackOrReplay()) {
            gameObject.SetActive(false);
            return;
        }

        // Both lookups throw if the child paths are missing, and loadButtons depends on these two
        // fields being set.
        _buttonsSquads = transform.Find ("SquadsScroll/Squads").GetComponent<UIList> ();
        _buttonsSpells = transform.Find ("Spells").GetComponent<UIList> ();
        loadButtons ();
    }
	
    public void loadButtons() {
        loadAllButtons ();
        _buttonsSquads.Reposition (false);
        _buttonsSquads.resize (0.0f, 0.0f);
        // Disables horizontal scrolling when the laid-out squad row is narrower than its scroll
        // viewport. Abs is taken because a stretched parent can report a negative sizeDelta.
        if (_buttonsSquads.GetComponent<RectTransform>().sizeDelta.x < Mathf.Abs(_buttonsSquads.transform.parent.GetComponent<RectTransform> ().sizeDelta.x)) {
            _buttonsSquads.transform.parent.GetComponent<ScrollRect> ().horizontal = false;
        }

        _buttonsSpells.Reposition(false);
        _buttonsSpells.resize (0.0f, 0.0f);
    }

    public void loadAllButtons() {
        // Both loops walk backwards, so the last prototype or slot is parented first and ends up
        // as the first child of its list.
        AttackSys atksys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();

        var squads = atksys.getUnitProfiles().getUnitPrototypes();
        for (int i = squads.Count - 1; i >= 0; i--) {
            var squad = squads[i];
            generateUnitButton(squad, i);
        }

        var spells = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().getSpells();
        for (int i = spells.Count - 1; i >= 0; i--) {
            // Empty spell slots are skipped, but each button keeps its slot index. For slots [A,
            // 0, B], buttons are made for index 2 and then index 0.
            if (spells[i] != 0)
                generateSpellButton(spells[i], i);
        }
    }

    private void generateUnitButton(UnitProfiles.UnitPrototypeData item, int index) {
        GameObject buttonItem = null;
        GameObject btnItem = null;
        SpawnButton button = null;
        Sprite sprite = null;
        int level = 0;
        string count = string.Empty;

     

        buttonItem = Instantiate (_spawnButtonBigPrefab) ;
        btnItem = buttonItem.gameObject;
        // The same SpawnUnitButton is kept under both its concrete type, for setSpriteUnselect,
        // and its base type, for the shared setup calls.
        var spawnUnitButton = buttonItem.AddComponent<SpawnUnitButton> ();
        button = spawnUnitButton;

        button.init(index, null);

        count = item.count.ToString ();
        TID tid = item.tid;
        level = item.level;

        sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite (BaseModel<UnitModel>.getByTID(tid, level).IconExportName);
        spawnUnitButton.setSpriteUnselect(sprite);

        btnItem.transform.SetParent (_buttonsSquads.transform);
        btnItem.transform.localScale = Vector3.one;

        // Pivot and anchors at the bottom-right corner, so the list positions each button from
        // that corner.
        btnItem.GetComponent<RectTransform> ().pivot = new Vector2 (1, 0);
        btnItem.GetComponent<RectTransform> ().anchorMin = new Vector2 (1, 0);
        btnItem.GetComponent<RectTransform> ().anchorMax = new Vector2 (1, 0);

        button.setLevel(level, true);
        button.setSprite(sprite);
        // For example, a prototype with count 5 shows "X5".
        button.setText("X" + count);
        button.setSelected(false);
    }

    private void generateSpellButton(TID tidSpell, int index) {
        GameObject buttonItem = null;
        GameObject btnItem = null;
        SpawnButton button = null;
        Sprite sprite = null;
        int level = 0;
        string count = string.Empty;

        buttonItem = Instantiate (_spawnButtonBigPrefab) ;
        btnItem = buttonItem.gameObject;

        button = buttonItem.AddComponent<SpawnSpellButton> ();

        button.init(index, null);
        
        button.setTextColor(Color.white);

        button.setSelected(false);

        TID tid = tidSpell;
        // The spell's research level picks which SpellModel, and therefore which mana cost and
        // icon, is shown.
        level = (int) Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(tidSpell);

        SpellModel spellModel = null;
        spellModel = BaseModel<SpellModel>.getByTID(tid, level);

        count = spellModel.ManaCost.ToString();

        sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(spellModel.IconExportName);

        // The spell icon goes on the background, and the foreground sprite is then passed as null.
        button.setBackroundSprite(sprite);
        sprite = null;

        btnItem.transform.SetParent (_buttonsSpells.transform);
        btnItem.transform.localScale = Vector3.one;

        btnItem.GetComponent<RectTransform> ().pivot = new Vector2 (1, 0);
        btnItem.GetComponent<RectTransform> ().anchorMin = new Vector2 (1, 0);
        btnItem.GetComponent<RectTransform> ().anchorMax = new Vector2 (1, 0);

        button.setLevel(level, true);
        button.setSprite(sprite);
        button.setText(count);
        button.setSelected(false);
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }
}
