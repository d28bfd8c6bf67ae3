/// <summary>
/// Creates trap objects from one shared prefab and prepares them for the current scene. Range
/// indicators are added in attack or scout scenes, and the village scene also gets an entity GUI.
/// Every trap then gets a construction post and its sprite. The trap's init runs before its
/// controller and the complements, which all receive the already initialised trap.
/// </summary>
public class TrapFactory {
    private UnityEngine.GameObject trapRef;
    private BattleMap world;
    private UnityEngine.Transform trapContainer;
    public TrapFactory(BattleMap world, UnityEngine.Transform container) {
        trapContainer = container;
        this.world = world;
        trapRef = UnityEngine.Resources.Load<UnityEngine.GameObject>("items/traps/Trap");
    }
    public Trap createTrap(TrapModel trapmodel, Player p, Point cell, int id, bool triggered) {
        UnityEngine.GameObject trapObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(trapRef);
        trapObject.transform.SetParent(trapContainer);
        // The object name joins the model name and level, e.g. "Cannon  Lvl: 3", with two spaces
        // before "Lvl".
        trapObject.name = trapmodel.Name + "  Lvl: " + trapmodel.Level;
        Trap trap = trapObject.GetComponent<Trap>();
        trap.init(world, trapmodel, p, cell, id, triggered);
        bool isVillage = SingletonMono<SceneManager>.Instance.isVillage();
        // Runs after trap.init so the controller receives a trap whose model, owner and cell are
        // already set.
        trap.getController().init(trap);
        if (SingletonMono<SceneManager>.Instance.isAttack() || SingletonMono<SceneManager>.Instance.isScout()) {
            ComplementFactory.addRanges(trapObject, trap, trapmodel);
        }
        // The village scene adds ranges as well as the GUI, so ranges appear in attack, scout and
        // village scenes.
        if (isVillage) {
            ComplementFactory.attachVillageEntityGUI(trapObject, trap, true);
            ComplementFactory.addRanges(trapObject, trap, trapmodel);
        }
        trap.battleMap.getComplementFactory().initConstructionPost(trap);
        setSprite(trapObject, trapmodel, trap);
        return trap;
    }
    /// <summary>
    /// Finds the child named "Sprite", gives it the model's frame and anchors it at the trap's
    /// bottom-right cell. Its draw order comes from the sprite's vertical centre.
    /// </summary>
    private void setSprite(UnityEngine.GameObject structure, TrapModel trapmodel, Trap trap) {
        UnityEngine.SpriteRenderer spriteRenderer = Extensions.Search(structure.transform, "Sprite").GetComponent<UnityEngine.SpriteRenderer>();
        UnityEngine.Sprite sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(trapmodel.getExportName(), trapmodel.ExportNameBase);
        spriteRenderer.sprite = sprite;
        // A trap at cell (4,7) with width 2 is anchored at (5,7); a width of 1 keeps the trap's
        // own cell.
        Point anchorCell = trap.cell + new Point(trap.width - 1, 0);
        UnityEngine.Vector2 position = GridExtensions.gridSpaceToWorldSpace(anchorCell, Constants.BATTLE_MAP_GRID_SPACE);
        CSTransform.setPosition(spriteRenderer.transform, position);
        // Sorting uses the sprite's vertical midpoint, not its anchor: position.y plus half the
        // sprite height.
        spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(position.y + sprite.bounds.size.y / 2f);
        spriteRenderer.gameObject.AddComponent<BuildingGraphic>().init(trap);
    }
}
