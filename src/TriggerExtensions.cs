/*
 * The game-trigger profile (GameTrigger.TriggerInfo: area, timing, who is hit) of what makes a
 * trigger: a spell or an ability from its table columns; a trap (armed for the whole battle,
 * fires on attacking units); a defence building's area damage (hits attacking units).
 */
public static class TriggerExtensions
{
	// A trap's trigger stays armed longer than any battle lasts.
	private const float TRAP_ACTIVE_SEC = 3600f;

	public static GameTrigger.TriggerInfo TriggerInfo(this SpellModel model) {
		GameTrigger.TriggerInfo info = new GameTrigger.TriggerInfo();
		info.radiusMin = model.MinRadius;
		info.radiusMax = model.Radius;
		info.startDelay = model.StartDelay;
		info.durationActive = model.DurationActive;
		info.targetPerSec = model.TriggerTargetPerSec;
		info.shared = model.Shared;
		info.sharedName = model.Name;
		info.targetsAttacker = model.TargetsAttacker;
		info.targetsDefender = model.TargetsDefender;
		info.targetUnits = model.TargetUnits;
		info.targetBuildings = model.TargetBuildings;
		info.targetsTraps = model.TargetsTraps;
		info.targetsDeadCharacters = model.TargetsDeadCharacters;
		info.airTargets = model.AirTargets;
		info.groundTargets = model.GroundTargets;
		info.preferedTargetDamageMod = model.PreferedTargetDamageMod;
		info.preferedTargetClass = model.PreferedTargetClass;
		info.onlyPreferedTarget = model.OnlyPreferedTarget;
		return info;
	}

	public static GameTrigger.TriggerInfo TriggerInfo(this AbilityModel model) {
		GameTrigger.TriggerInfo info = new GameTrigger.TriggerInfo();
		info.radiusMin = 0;
		info.radiusMax = model.Radius;
		info.startDelay = model.StartDelay;
		info.durationActive = model.DurationActive;
		info.targetPerSec = model.TriggerTargetPerSec;
		info.shared = model.Shared;
		info.sharedName = model.Name;
		info.targetsAttacker = model.TargetsAttacker;
		info.targetsDefender = model.TargetsDefender;
		info.targetUnits = model.TargetUnits;
		info.targetBuildings = model.TargetBuildings;
		info.targetsTraps = model.TargetsTraps;
		info.targetsDeadCharacters = model.TargetsDeadCharacters;
		info.airTargets = model.AirTargets;
		info.groundTargets = model.GroundTargets;
		info.preferedTargetDamageMod = model.PreferedTargetDamageMod;
		info.preferedTargetClass = model.PreferedTargetClass;
		info.onlyPreferedTarget = model.OnlyPreferedTarget;
		return info;
	}

	// Fires when an attacking unit comes within TriggerRadius (the trap then acts after HitDelay).
	public static GameTrigger.TriggerInfo TriggerInfo(this TrapModel model) {
		GameTrigger.TriggerInfo info = new GameTrigger.TriggerInfo();
		info.radiusMin = 0;
		info.radiusMax = model.TriggerRadius;
		info.startDelay = 0f;
		info.durationActive = TRAP_ACTIVE_SEC;
		info.targetPerSec = model.TriggerTargetPerSec;
		info.shared = false;
		info.sharedName = model.Name;
		info.targetsAttacker = true;
		info.targetsDefender = false;
		info.targetUnits = true;
		info.targetBuildings = false;
		info.targetsTraps = false;
		info.targetsDeadCharacters = false;
		info.airTargets = model.AirTrigger;
		info.groundTargets = model.GroundTrigger;
		info.preferedTargetDamageMod = 0;
		info.preferedTargetClass = string.Empty;
		info.onlyPreferedTarget = false;
		return info;
	}

	// Area damage of a defence (a shot of an area weapon, or the blast when it is destroyed).
	public static GameTrigger.TriggerInfo TriggerInfo(this BuildingModel model) {
		GameTrigger.TriggerInfo info = new GameTrigger.TriggerInfo();
		info.radiusMin = 0;
		info.radiusMax = model.DamageRadius;
		info.startDelay = 0f;
		info.durationActive = model.Duration;
		info.targetPerSec = model.TriggerTargetPerSec;
		info.shared = false;
		info.sharedName = model.Name;
		info.targetsAttacker = true;
		info.targetsDefender = false;
		info.targetUnits = true;
		info.targetBuildings = false;
		info.targetsTraps = false;
		info.targetsDeadCharacters = false;
		info.airTargets = model.AirTargets;
		info.groundTargets = model.GroundTargets;
		info.preferedTargetDamageMod = model.PreferedTargetDamageMod;
		info.preferedTargetClass = model.PreferedTargetClass;
		info.onlyPreferedTarget = false;
		return info;
	}
}
