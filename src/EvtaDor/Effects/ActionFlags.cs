/*
 * The sprite actions of an entity (SpRendererActionTool), one bit each: tints of the buffs and
 * debuffs (their colour and scale are AEL.colors / AEL.scales at the bit's index), the selection
 * pulse, climbing onto and down from walls, jumping and the attack offset. The names of the tints
 * are the Effect names of the affect properties table (AEL.affectPropsMatch keys without their
 * "__color" / "__scale" ending).
 */
namespace EvtaDor.Effects
{
	[System.Flags]
	public enum ActionFlags
	{
		none = 0,
		spell_heal = 1 << 1,
		spell_resurrection = 1 << 2,
		gettingPosses = 1 << 3,
		possesed = 1 << 4,
		spell_empower = 1 << 5,
		poison = 1 << 6,
		slow = 1 << 7,
		spell_smoke = 1 << 8,
		boosted = 1 << 9,
		jump = 1 << 10,
		selected = 1 << 11,
		palading_area_heal = 1 << 12,
		paladin_self_buff = 1 << 13,
		ogre_stat_boost = 1 << 14,
		goblin_fuse_trigger = 1 << 15,
		huntress_stealth_buff = 1 << 16,
		golem_freeze = 1 << 17,
		goblin_fuse_trigger_timer = 1 << 18,
		rinho_force = 1 << 19,
		hero_scale = 1 << 20,
		beast_hunter_amplify_damage = 1 << 21,
		ogre_stat_multiply = 1 << 22,
		golem_snowstormslow = 1 << 23,
		huntress_focus = 1 << 24,
		shaman_healing_rain = 1 << 25,
		thorn_tree_self_heal = 1 << 26,
		shaman_healing_rain_inc = 1 << 27,
		imps_clone = 1 << 28,
		up = 1 << 29,
		down = 1 << 30,
		thorn_tree_reflect_damage = 1 << 31,
		attack_offset = 1
	}
}
