/*
 * Holds string constants naming asset locations and sprite names: slash-separated relative paths
 * without file extensions, folder prefixes that end in a slash, and bare names with no folder at
 * all. Nothing here reads files or computes a value; callers join these strings with item names
 * themselves. Because every member is const, each value is copied into calling code when that code
 * is compiled, so a changed value only takes effect in callers that are rebuilt.
 */
using System;

public static class ResourcePaths
{
	/// <summary>
	/// Every path below uses this forward slash. Folder prefixes such as itemsFolderRefPath already
	/// end in it, so "items/" plus "buildings" gives "items/buildings" with no extra separator.
	/// </summary>
	public const string pathSeparator = "/";

	/// <summary>
	/// Both values contain no separator, unlike the path entries that follow; they are used as
	/// given.
	/// </summary>
	public const string csv = "cvs1";
	public const string rsp = "smcs.rsp";

	/// <summary>
	/// Full paths to single building items under items/buildings/. Unlike buildingsPath further
	/// down, each ends in an item name and has no trailing slash.
	/// </summary>
	public const string buildingRefPath = "items/buildings/Building";
	public const string buildingTargetCrossPath = "items/buildings/BuildingTargetCross";
	public const string buildingAttackRefPath = "items/buildings/BuildingAttack";
	public const string buildingHonorTHDecRefPath = "items/buildings/HonorTHDec";

	/// <summary>
	/// Hero paths sit one folder deeper, under heros/, than the plain unit and dead character
	/// paths.
	/// </summary>
	public const string unitRefPath = "items/units/Unit";
	public const string unitHeroRefPath = "items/units/heros/UnitHero";
	public const string deadCharacterRefPath = "items/units/DeadCharacter";

	public const string obstacleRefPath = "items/environment/obstacles/Obstacle";

	/// <summary>
	/// The environment segment repeats here, so these sit one folder below environmentPath; for
	/// example, environmentPath plus "environment/WaterPrefab" equals envWaterPrefab.
	/// </summary>
	public const string envWaterPrefab = "items/environment/environment/WaterPrefab";
	public const string envTreePrefab = "items/environment/environment/TreePrefab";
	public const string envForestRefPath = "items/environment/environment/ForestPrefab";
	public const string envEntityGUIRefPath = "items/environment/environment/EnvGUI";

	/// <summary>
	/// Paths under items/complements/. HP bars, the hero level badge, the target cross and the
	/// attack ranges each add a subfolder of their own.
	/// </summary>
	public const string villageEntityGUIRefPath = "items/complements/VillageEntityGUI";
	public const string attackEntityGUIRefPath = "items/complements/AttackEntityGUI";
	public const string constructingPostsRefPath = "items/complements/ConstructingPosts";
	public const string HPBarRefPath = "items/complements/hpbar/HPBar";
	public const string heroHPBarRefPath = "items/complements/hpbar/HeroHPBar";
	public const string heroLevelBadgeRef = "items/complements/hero_level_badge/HeroLevelBadge";
	public const string targetCrossRefPath = "items/complements/target_cross/TargetCrossSprite";
	public const string buildingMovingCellsRefPath = "items/complements/building_moving_cell/Cells";
	public const string projectileRefPath = "items/projectiles/Projectile";
	public const string triggerRefPath = "items/triggers/Trigger";
	public const string spellRefPath = "items/spells/Spell";
	public const string trapRefPath = "items/traps/Trap";
	public const string attackRangeRefPath = "items/complements/attackrange/Range";
	public const string attackRangeConeRefPath = "items/complements/attackrange/RangeCone";
	/// <summary>
	/// Floating element paths live under gui/ rather than items/, so they cannot be built from
	/// itemsFolderRefPath.
	/// </summary>
	public const string standardFloatingElementRefPath = "gui/floating_elements/StandardFloatingElement";
	public const string criticalDamageFloatingNumberRefPath = "gui/floating_elements/CriticalDamageFloatingNumber";
	public const string imageFloatingElementRefPath = "gui/floating_elements/ImageFloatingElement";
	public const string bigMapTileRefPath = "items/big_map/BigMapTile";
	/// <summary>
	/// This entry and bigMapTemplate differ only by the "_tmpl" suffix. bigMapSectorsFolderPath is
	/// their shared folder with a trailing slash, so it plus "big_map_tiles" equals
	/// bigMapTilesRefPath.
	/// </summary>
	public const string bigMapTilesRefPath = "items/big_map/sectors/big_map_tiles";
	public const string bigMapTemplate = "items/big_map/sectors/big_map_tiles_tmpl";
	public const string bigMapSectorsFolderPath = "items/big_map/sectors/";
	public const string tutorialRefPath = "tutorial/Tutorial";
	public const string tutorialRefPath2 = "tutorial/Tutorial2";
	public const string tutorialScreenCharacterWomen = "tutorial/tutorial_women";
	public const string tutorialScreenCharacterWomenScared = "tutorial/tutorial_women_scared";
	public const string tutorialScreenCharacterBandit = "tutorial/tutorial_bandit";

	/// <summary>
	/// All march button paths share the gui/buttons/march_timers/ folder and differ only in the
	/// final name.
	/// </summary>
	public const string ResourceMarchButtonRefPath = "gui/buttons/march_timers/ResourceMarchButton";
	public const string ScoutMarchButtonRefPath = "gui/buttons/march_timers/ScoutMarchButton";
	public const string ArmyMarchButtonRefPath = "gui/buttons/march_timers/ArmyMarchButton";
	public const string MoveBaseMarchButtonRefPath = "gui/buttons/march_timers/MoveBaseMarchButton";
	public const string DonationMarchButtonRefPath = "gui/buttons/march_timers/DonationMarchButton";

	/// <summary>
	/// These come in pairs, one entry with Ready and one without for each of army, scout and
	/// resource. The resource pair uses snake_case file names in the same folder.
	/// </summary>
	public const string ArmyMarchReadyRefPath = "gui/buttons/march_timers/ArmyReady";
	public const string ArmyMarchRefPath = "gui/buttons/march_timers/ArmyMarch";
	public const string ScoutMarchReadyRefPath = "gui/buttons/march_timers/ScoutReady";
	public const string ScoutMarchRefPath = "gui/buttons/march_timers/ScoutMarch";
	public const string ResourceMarchRefPath = "gui/buttons/march_timers/village_resource_march_btn";
	public const string ResourceMarchReadyRefPath = "gui/buttons/march_timers/village_resource_ready_btn";

	public const string effectImageRefPath = "items/effects/EffectImage";
	public const string manaChargeTowerAmountRefPath = "items/complements/mana_charge_tower_amount/ManaChargeTowerAmountSprite";

	public const string graphNodePrefabRefPath = "items/big_map/GraphNodePrefab";
	public const string graphNodeQGPrefabRefPath = "items/big_map/GraphNodeQGPrefab";
	public const string graphNodePrefaLightbRefPath = "items/big_map/GraphNodeLightPrefab";
	public const string bigMapMovableItemPrefabRefPath = "items/big_map/BigMapMovableItem";
	public const string movableItemLinePrefabRefPath = "items/big_map/BigMapQuadStepsLine";
	public const string graphNodeTextMeshPrefabRefPath = "items/big_map/GraphNodeTextMeshPrefab";
	public const string hrchyCellRefPath = "items/cell/hrchy_cell";
	/// <summary>
	/// Entries ending in "_all" name a single item inside their folder. They are not folder
	/// prefixes and have no trailing slash.
	/// </summary>
	public const string obstacleAllPath = "items/environment/obstacles/obstacle_all";
	public const string environmentAllPath = "items/environment/environment_all";
	public const string treesAllPath = "items/environment/trees/trees_all";
	public const string cageBuildingGuyPath = "items/tutorial/cage_building_guy";
	public const string spellhandGUI = "tutorial/drag_spell_pink_hand";
	public const string bigMapTilesAllPath = "items/big_map/big_map_tiles/big_map_tiles_all";
	public const string kartsAllPath = "items/karts_base/karts_all";
	public const string destoyedBuildingsAllPath = "items/buildings/destroyed_buildings/destroyed_buildings";
	public const string bigMapNodeAllPath = "items/big_map/big_map_nodes/big_map_node_all";
	public const string bigMapNodeQuestGuyAllPath = "items/big_map/big_map_nodes/big_map_node_quest_guy_all";

	/// <summary>
	/// Bare sprite names with no folder, one per quest button state. The first two pair a locked
	/// and an unlocked next-chapter button.
	/// </summary>
	public const string questBtnNextChapterLock = "gui_big_grey_button";
	public const string questBtnNextChapterUnLock = "gui_big_green_button";
	public const string questBtnUnAvaliable = "gui_quest_grey_button";
	public const string questBtnDoing = "gui_quest_dark_green_button";
	public const string questBtnComplted = "gui_quest_green_button";
	public const string questBtnAvaliable = "gui_quest_orange_button";

	/// <summary>
	/// Bare names for three bandit node states: active, destroyed and inactive. The last is held
	/// under a name that ends in LockGUI.
	/// </summary>
	public const string banditNodeActive = "bandit_node_active";
	public const string banditNodeDestroyed = "bandit_node_destroyed";
	public const string banditLockGUI = "bandit_node_inactive";

	public const string questEdgeGreen = "gui_quest_green_connector";
	public const string questEdgeGrey = "gui_quest_grey_connector";

	/// <summary>
	/// Only guiTexturePath here contains a folder separator. Every other entry down to bigmap_ring
	/// is a bare name.
	/// </summary>
	public const string guiTexturePath = "FullAtlas/gui";
	public const string caravanChestSignal = "gui_chest_signal";
	public const string caravanSupportArmySignal = "gui_collect_troops_signal";
	public const string caravanCollectFoodGoldGemSignal = "gui_collect_food_gold_gem_signal";
	public const string caravanCollectFoodGoldSignal = "gui_collect_food_gold_signal";
	public const string caravanCollectGoldSignal = "gui_collect_gold_signal";
	public const string caravanCollectFoodSignal = "gui_collect_food_signal";
	public const string caravanCollectGemSignal = "gui_collect_gem_signal";
	public const string guiUnderAttackIcon = "gui_node_underattack_icon";
	public const string guiOnlineIcon = "gui_node_online_icon";
	public const string guiLockIcon = "gui_node_lock_icon";
	public const string attackItemsSquadFlag = "support_army_lvl1";
	public const string guiFullStar = "gui_full_star";
	public const string guiEmptyStar = "gui_empty_star";
	/// <summary>
	/// Two grid names per battle map style, normal and volcano, numbered 1 and 2.
	/// </summary>
	public const string battleMapNormalGrid1 = "battlemap_normal_grid1";
	public const string battleMapNormalGrid2 = "battlemap_normal_grid2";
	public const string battleMapVolcanoGrid1 = "battlemap_volcano_grid1";
	public const string battleMapVolcanoGrid2 = "battlemap_volcano_grid2";
	public const string alertDialogKickedout = "kickedout";
	public const string bigmap_ring = "Ring";

	/// <summary>
	/// Bare names for two zoomed-out big map movement kinds, army and support, sharing the same
	/// prefix.
	/// </summary>
	public const string bigmap_zoomout_army_movement = "bigmap_zoomout_army_movement";
	public const string bigmap_zoomout_support_movement = "bigmap_zoomout_support_movement";

	/// <summary>
	/// Texture folders without a trailing slash. The only exception in this group is the bare
	/// "textures/" entry, which can serve as a prefix.
	/// </summary>
	public const string textureBattleMapFolder = "textures/battlemap";
	public const string texturesAlertDialogFolder = "textures/alert_dialog";

	public const string textures = "textures/";
	public const string textureBuildings = "textures/buildings";
	public const string texturePve = "textures/pve";
	public const string textureBigMap = "textures/bigmap";
	public const string textureUnitsProjectilesCarts = "textures/upc";
	public const string textureGUI = "textures/gui";
	/// <summary>
	/// Holds exactly the same string as texturePve above, so either name yields "textures/pve".
	/// </summary>
	public const string texturePVE = "textures/pve";
	public const string textureGUI2 = "textures/gui2";

	/// <summary>
	/// Bare sprite info names with no folder. Their casing varies, as in "Big_Map" next to
	/// lowercase "gui".
	/// </summary>
	public const string buildingsAndEnvSpriteInfo = "buildings_and_misc";
	public const string bigmapSpriteInfo = "Big_Map";
	public const string pveMonstersSpriteInfo = "pve_monsters";
	public const string upcSpriteInfo = "units_projectiles_carts";
	public const string heroesSpriteInfo = "heroes";
	public const string guiSpriteInfo = "gui";
	public const string gui2SpriteInfo = "gui2";
	/// <summary>
	/// Folder prefixes meant for concatenation. Every entry in this group ends in a slash except
	/// hrchyGroundPath, so a name appended to it needs pathSeparator first.
	/// </summary>
	public const string hrchyGroundPath = "items/grounds";
	public const string buildingsPath = "items/buildings/";
	public const string unitsPath = "items/units/";
	public const string unitsBigPicturePath = "gui/units/unit_big_picture/";
	public const string obstaclesPath = "items/environment/obstacles/";
	public const string environmentPath = "items/environment/";
	public const string treesPath = "items/environment/trees/";
	public const string projectilesPath = "items/projectiles/";
	public const string triggersPath = "items/triggers/";
	public const string trapsPath = "items/traps/";
	public const string particleEmittersPath = "items/particle_emitters/";
	public const string mapPath = "map/";
	public const string questGuyQuestImgagesPath = "items/quest_guy_scene/quest_images/";
	public const string itemsFolderRefPath = "items/";
	public const string itemsGraphicsFolderRefPath = "items/items/";
	public const string itemsGUI = "gui/Dialogs/Items/";

	/// <summary>
	/// AudioPath is a folder prefix. ParticleSysemsPath repeats the folder name as its final item
	/// name.
	/// </summary>
	public const string AudioPath = "Audio/";
	public const string ParticleSysemsPath = "ParticleSystems/ParticleSystems";
	public const string BattleFeedFolderPath = "gui/Dialogs/BattleFeed/";
	/// <summary>
	/// The same folder as textureGUI, but with a trailing slash, so names can be appended directly.
	/// </summary>
	public const string texturesGUIFolder = "textures/gui/";

	/// <summary>
	/// This value and mapMapSpritePath hold the same string. mapEnemySpritePath adds an "Enemy"
	/// suffix to it.
	/// </summary>
	public const string mapVillageSpritePath = "items/map/GridWithSmallSquares";
	public const string mapEnemySpritePath = "items/map/GridWithSmallSquaresEnemy";
	public const string mapMapSpritePath = "items/map/GridWithSmallSquares";
	/// <summary>
	/// GUI folder prefixes, each ending in a slash. The capitalised Signals and Spells segments
	/// must match case exactly where the lookup is case sensitive.
	/// </summary>
	public const string resourcesPath = "gui/resources/";
	public const string signalsPath = "gui/Signals/";
	public const string guiAbilitiesPath = "gui/abilities/";
	public const string guiSpellsPath = "gui/Spells/";
	public const string guiQuestPath = "gui/quest/";
	public const string guiUnitsPath = "gui/units/";
	public const string guiItemCategories = "gui/ItemCategories/";
}
