/*
 * Trigger actions. Each is one bit: a TriggerCondition fires when the mask it is given holds its
 * bit. Battle actions take the low bits; achievement actions start at bit 10 (BuildingManager
 * fires 1024 for an upgrade and ClanSys 8192 for joining a clan). AchievementModel.Action holds
 * these names.
 */
public enum TAction
{
	none = 0,

	// battle
	player_place_unit1 = 1 << 0,
	battle_place_spell1 = 1 << 1,
	battle_loot_bonus1 = 1 << 2,
	battle_inc_crowns = 1 << 3,
	battle_stars1 = 1 << 4,
	battle_stars2 = 1 << 5,
	end_battle_win_stars = 1 << 6,
	during_battle_win_stars = 1 << 7,

	// achievements
	ach_upgrade = 1 << 10,
	ach_remove = 1 << 11,
	ach_reach_crowns = 1 << 12,
	ach_join_clan = 1 << 13,
	ach_research = 1 << 14,
	ach_finish_daily_quest = 1 << 15,
	ach_finish_quest = 1 << 16,
	ach_finish_bandit_campaign = 1 << 17,
	ach_open_star_chest = 1 << 18,
	ach_daily_quest = 1 << 19,
	ach_steal_gold = 1 << 20,
	ach_collect_gold = 1 << 21,
	ach_destroy_townhall = 1 << 22,
	ach_win_defence = 1 << 23,
	ach_win_pvp_attack = 1 << 24,
	ach_battle_pvp_stars = 1 << 25,
	ach_daily_quest_claim = 1 << 26,
	ach_battle_pve_stars = 1 << 27
}
