/// <summary>
/// Supplies protection-area squares from a prefab pool. The pool is built once from a static
/// template with a fixed sprite and sorting settings. Requested squares are placed at
/// hierarchy-grid cells, and callers hand them back with free.
/// </summary>
public class SquareSpawnProtectionAreaFactory {
    private PrefabPool pool;
    public SquareSpawnProtectionAreaFactory(UnityEngine.Transform container) {
        // Pool capacity is half the hierarchy grid's cell count, with integer division, so a 5x5
        // grid gives 12.
        int poolSize = Constants.BATTLE_MAP_HRCHY_GRID_SPACE.numCols * Constants.BATTLE_MAP_HRCHY_GRID_SPACE.numRows / 2;
        pool = PoolSystem.initPrefabPool("SPA", createDefaultPrefab(container), container, 0, poolSize);
    }
    public UnityEngine.GameObject createSquareProtection(UnityEngine.Transform container, int bigCx, int bigCy) {
        UnityEngine.GameObject square = pool.newObject();
        CSTransform.setPosition(square.transform, GridExtensions.gridSpaceToWorldSpace(bigCx, bigCy, Constants.BATTLE_MAP_HRCHY_GRID_SPACE));
        return square;
    }
    /// <summary>
    /// Repositions an existing square's renderer to a new cell without taking or returning a pool
    /// object.
    /// </summary>
    public void fastReuse(UnityEngine.SpriteRenderer spRenderer, int bigCx, int bigCy) {
        CSTransform.setPosition(spRenderer.transform, GridExtensions.gridSpaceToWorldSpace(bigCx, bigCy, Constants.BATTLE_MAP_HRCHY_GRID_SPACE));
    }
    public void free(UnityEngine.GameObject gameObj) {
        pool.free(gameObj);
    }
    /// <summary>
    /// Template the pool clones: static, parented under the container, drawn at sorting order 9 on
    /// the ProtectionAreaSquares layer.
    /// </summary>
    private UnityEngine.GameObject createDefaultPrefab(UnityEngine.Transform container) {
        UnityEngine.GameObject prefab = new UnityEngine.GameObject("SPAExample");
        prefab.isStatic = true;
        prefab.transform.SetParent(container);
        UnityEngine.SpriteRenderer spriteRenderer = prefab.AddComponent<UnityEngine.SpriteRenderer>();
        spriteRenderer.sprite = getSprite();
        spriteRenderer.sortingOrder = 9;
        spriteRenderer.sortingLayerName = "ProtectionAreaSquares";
        return prefab;
    }
    private UnityEngine.Sprite getSprite() {
        return SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName("hrchy_cell", "textures/buildings");
    }
}
