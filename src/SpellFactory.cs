/// <summary>
/// Builds battle spells from a SpellModel by cloning one shared spell prefab, loaded once in the
/// constructor, and attaching the Spell subclass that matches the model's TID. For most spell kinds
/// it first asks the map's TriggerFactory for a circular 1x1 trigger at the target cell, then
/// passes that trigger to the spell's init. Every spell object is parented under the container
/// given at construction. A TID with no matching case makes createSpell return null. A private
/// helper can also attach a range indicator sized from the model's radii.
/// </summary>
public class SpellFactory {
    private UnityEngine.GameObject spellRef;
    private BattleMap world;
    private UnityEngine.Transform spellContainer;
    public SpellFactory(BattleMap world, UnityEngine.Transform container) {
        this.world = world;
        // The prefab is loaded once here and cloned on each createSpell call, so every spell kind
        // shares the same base object and differs only by the component added to it.
        spellRef = UnityEngine.Resources.Load<UnityEngine.GameObject>("items/spells/Spell");
        spellContainer = container;
    }
    /// <summary>
    /// Only the ATTACK_BUILDING case reads target, and it dereferences it, so callers must pass a
    /// building for that TID; the other cases ignore it and use centerCell.
    /// </summary>
    public Spell createSpell(SpellModel spellModel, Point centerCell, Player p, Building target, bool AoERect = false) {
        Spell spell = null;
        GameTrigger trigger = null;
        switch (spellModel.TID) {
        case TID.TID_SPELL_EARTH_QUAKE:
        case TID.TID_SPELL_HEAL:
        case TID.TID_SPELL_EMPOWER:
        case TID.TID_SPELL_TIME_FREEZE:
        case TID.TID_SPELL_FURY:
            GameTrigger.TriggerInfo triggerInfo = TriggerExtensions.TriggerInfo(spellModel);
            // The trigger is built before the spell so it can be handed to init; it is anchored at
            // the cast cell with a 1x1 collision footprint and the model's radii.
            trigger = world.map.getTriggerFactory().createGameTrigger(triggerInfo, centerCell, 1, 1, GameTriggerRegion.Shape.Circular);
            spell = this.createObjectAndAddComponent<AreaOfEffectSpell>(spellModel.Name);
            spell.init(world, spellModel, p, centerCell, null, trigger);
            break;
        // Unit spawner spells get no trigger; init receives null for both the target building and
        // the trigger.
        case TID.TID_SPELL_SUMMON_DOGS:
        case TID.TID_SPELL_DEMON_GATE:
            spell = this.createObjectAndAddComponent<UnitSpawnerSpell>(spellModel.Name);
            spell.init(world, spellModel, p, centerCell, null, null);
            break;
        case TID.TID_SPELL_SINGLE_UNIT:
            triggerInfo = TriggerExtensions.TriggerInfo(spellModel);
            trigger = world.map.getTriggerFactory().createGameTrigger(triggerInfo, centerCell, 1, 1, GameTriggerRegion.Shape.Circular);
            spell = this.createObjectAndAddComponent<SingleUnitSpell>(spellModel.Name);
            spell.init(world, spellModel, p, centerCell, null, trigger);
            break;
        case TID.TID_SPELL_RESURRECTION:
            triggerInfo = TriggerExtensions.TriggerInfo(spellModel);
            trigger = world.map.getTriggerFactory().createGameTrigger(triggerInfo, centerCell, 1, 1, GameTriggerRegion.Shape.Circular);
            spell = this.createObjectAndAddComponent<ReviveSpell>(spellModel.Name);
            spell.init(world, spellModel, p, centerCell, null, trigger);
            break;
        case TID.TID_SPELL_ATTACK_BUILDING:
            triggerInfo = TriggerExtensions.TriggerInfo(spellModel);
            // The trigger and the spell are both centred on the target building's blocking centre
            // cell, not on centerCell.
            trigger = world.map.getTriggerFactory().createGameTrigger(triggerInfo, target.getBlockingCenterCell(), 1, 1, GameTriggerRegion.Shape.Circular);
            spell = this.createObjectAndAddComponent<AttackBuildingSpell>(spellModel.Name);
            spell.init(world, spellModel, p, target.getBlockingCenterCell(), target, trigger);
            break;
        case TID.TID_SPELL_SMOKE_BOMB:
            triggerInfo = TriggerExtensions.TriggerInfo(spellModel);
            // Widens only the smoke bomb's outer trigger radius: if TriggerInfo yields radiusMax
            // 30, the region built next reaches 40, while radiusMin is unchanged.
            triggerInfo.radiusMax += 10;
            trigger = world.map.getTriggerFactory().createGameTrigger(triggerInfo, centerCell, 1, 1, GameTriggerRegion.Shape.Circular);
            spell = this.createObjectAndAddComponent<SmokeBombSpell>(spellModel.Name);
            spell.init(world, spellModel, p, centerCell, null, trigger);
            break;
        case TID.TID_SPELL_DIE_FOR_MANA:
            triggerInfo = TriggerExtensions.TriggerInfo(spellModel);
            trigger = world.map.getTriggerFactory().createGameTrigger(triggerInfo, centerCell, 1, 1, GameTriggerRegion.Shape.Circular);
            spell = this.createObjectAndAddComponent<DieForManaSpell>(spellModel.Name);
            spell.init(world, spellModel, p, centerCell, null, trigger);
            break;
        }
        return spell;
    }
    /// <summary>
    /// Clones the shared prefab, renames it, adds a fresh component of type T and parents it under
    /// the spell container; the caller then runs init on the returned component.
    /// </summary>
    private T createObjectAndAddComponent<T>(string name) where T : UnityEngine.MonoBehaviour {
        UnityEngine.GameObject instance = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(spellRef);
        instance.name = name;
        T component = instance.AddComponent<T>();
        instance.transform.SetParent(spellContainer);
        return component;
    }
    /// <summary>
    /// Instantiates the range prefab, places it at center, makes it a child of transf, then sets it
    /// up with a 1x1 footprint, the model's Radius and MinRadius, sorting order 11, and shows it.
    /// </summary>
    private RangeController addAndSetRange(UnityEngine.Transform transf, UnityEngine.Vector2 center, SpellModel spellModel) {
        UnityEngine.GameObject rangePrefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("items/complements/attackrange/Range");
        UnityEngine.GameObject rangeObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(rangePrefab);
        rangeObject.name = "Range";
        CSTransform.setPosition(rangeObject.transform, center);
        rangeObject.transform.parent = transf;
        RangeController rangeController = rangeObject.GetComponent<RangeController>();
        rangeController.init(1, 1, spellModel.Radius, spellModel.MinRadius);
        rangeController.setSorteringOrder(11);
        rangeController.show(true);
        return rangeController;
    }
}
