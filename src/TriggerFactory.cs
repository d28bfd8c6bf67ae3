/// <summary>
/// Creates limited-lifetime game triggers by cloning one shared prefab and attaching a
/// LimitedLifeTimeTrigger. After init, it adds one tile region whose form depends on the requested
/// shape. SpellFactory uses it for its circular spell triggers.
/// </summary>
public class TriggerFactory {
    private UnityEngine.GameObject triggerRef;
    private BattleMap world;
    private UnityEngine.Transform triggerContainer;
    public TriggerFactory(BattleMap world, UnityEngine.Transform container) {
        this.world = world;
        triggerContainer = container;
        triggerRef = UnityEngine.Resources.Load<UnityEngine.GameObject>("items/triggers/Trigger");
    }
    /// <summary>
    /// lowerLeft is the trigger's own position and also the anchor of its region; collisionW and
    /// collisionH give the footprint the radius is measured from.
    /// </summary>
    public GameTrigger createGameTrigger(GameTrigger.TriggerInfo info, Point lowerLeft, int collisionW = 1, int collisionH = 1, GameTriggerRegion.Shape shape = GameTriggerRegion.Shape.Circular) {
        LimitedLifeTimeTrigger trigger = this.createObjectAndAddComponent<LimitedLifeTimeTrigger>("Trigger");
        trigger.init(world, info, lowerLeft);
        // A shape other than Circular or Rect adds no region, so the trigger is returned without
        // one.
        switch (shape) {
        case GameTriggerRegion.Shape.Circular:
            trigger.addCircularTileRegion(lowerLeft, collisionW, collisionH, info.radiusMin, info.radiusMax);
            break;
        case GameTriggerRegion.Shape.Rect:
            // Rectangular regions use only radiusMax; radiusMin is ignored here.
            trigger.addRectTileRegion(lowerLeft, collisionW, collisionH, info.radiusMax);
            break;
        }
        return trigger;
    }
    /// <summary>
    /// Clones the trigger prefab, names it, adds component T and parents it under the trigger
    /// container.
    /// </summary>
    private T createObjectAndAddComponent<T>(string name) where T : UnityEngine.MonoBehaviour {
        UnityEngine.GameObject instance = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(triggerRef);
        instance.name = name;
        T component = instance.AddComponent<T>();
        instance.transform.SetParent(triggerContainer);
        return component;
    }
}
