/*
 * Maps each data table name to the BaseModel type that holds its rows and the deserializer that
 * loads it. A loader looks up a table name in excelTypes and passes the table's stream to that
 * entry's desSerializeFunc. That call runs the static BaseModel<T>.desSerialize for the matching
 * model. The containsComas flag is true only for leagues, texts and achievements.
 */
using System.Collections.Generic;
using System.IO;
using System;

public class ExcelMaster
{
    /// <summary>
    /// ExcelInfo is a struct, so a value read from excelTypes is a copy; changing its fields does
    /// not change the stored entry.
    /// </summary>
    public struct ExcelInfo
    {
        /// <summary>
        /// Holds the closed BaseModel&lt;T&gt; type, such as typeof(BaseModel&lt;UnitModel&gt;) for
        /// "characters", not the row model type T itself.
        /// </summary>
        public Type type;
        /// <summary>
        /// Defaults to false through the constructor's optional parameter.
        /// </summary>
        public bool containsComas;
        /// <summary>
        /// Bound from the static method group BaseModel&lt;T&gt;.desSerialize, so invoking it fills
        /// that model's rows and no instance is needed.
        /// </summary>
        public Action<Stream> desSerializeFunc;

        /// <summary>
        /// containsComas is last and optional, so most entries pass only the type and the
        /// deserializer.
        /// </summary>
        public ExcelInfo(Type type, Action<Stream> desSerializeFunc, bool containsComas = false)
        {
            this.type = type;
            this.containsComas = containsComas;
            this.desSerializeFunc = desSerializeFunc;
        }
    }

    /// <summary>
    /// Instance field, so each new ExcelMaster builds its own 44-entry dictionary. The collection
    /// initializer calls Add, so a repeated key would throw ArgumentException during construction.
    /// Lookups use the default case-sensitive string comparer, and an unknown name throws
    /// KeyNotFoundException from the indexer.
    /// </summary>
    public Dictionary<string, ExcelInfo> excelTypes = new Dictionary<string, ExcelInfo>
    {
        { "characters", new ExcelInfo(typeof(BaseModel<UnitModel>), BaseModel<UnitModel>.desSerialize)},
        { "resource_shop", new ExcelInfo(typeof(BaseModel<ResourceShopModel>), BaseModel<ResourceShopModel>.desSerialize)},
        { "billing_packages", new ExcelInfo(typeof(BaseModel<BillingShopModel>), BaseModel<BillingShopModel>.desSerialize)},
        { "effects", new ExcelInfo(typeof(BaseModel<EffectModel>), BaseModel<EffectModel>.desSerialize)},
        { "chests", new ExcelInfo(typeof(BaseModel<ChestModel>), BaseModel<ChestModel>.desSerialize)},
        { "big_map_nodes", new ExcelInfo(typeof(BaseModel<BigMapNodeModel>), BaseModel<BigMapNodeModel>.desSerialize)}, 
        { "leagues", new ExcelInfo(typeof(BaseModel<LeaguesModel>), BaseModel<LeaguesModel>.desSerialize, true) }, 
        { "resources", new ExcelInfo(typeof(BaseModel<ResourceModel>), BaseModel<ResourceModel>.desSerialize)},
        { "texts", new ExcelInfo(typeof(BaseModel<TextModel>), BaseModel<TextModel>.desSerialize, true) },
        { "defense_army_levels", new ExcelInfo(typeof(BaseModel<DefenseArmyLevelModel>), BaseModel<DefenseArmyLevelModel>.desSerialize) },
        { "spells", new ExcelInfo(typeof(BaseModel<SpellModel>), BaseModel<SpellModel>.desSerialize)},
        { "animations", new ExcelInfo(typeof(BaseModel<AnimationModel>), BaseModel<AnimationModel>.desSerialize) },
        { "environment", new ExcelInfo(typeof(BaseModel<EnvironmentModel>), BaseModel<EnvironmentModel>.desSerialize) },
        { "carts", new ExcelInfo(typeof(BaseModel<CartModel>), BaseModel<CartModel>.desSerialize) },
        { "render_order", new ExcelInfo(typeof(BaseModel<RenderOrderModel>), BaseModel<RenderOrderModel>.desSerialize) },
        { "buildings", new ExcelInfo(typeof(BaseModel<BuildingModel>), BaseModel<BuildingModel>.desSerialize) },
        { "projectiles", new ExcelInfo(typeof(BaseModel<ProjectileModel>), BaseModel<ProjectileModel>.desSerialize) },
        { "townhall_levels", new ExcelInfo(typeof(BaseModel<TownHallLevelModel>), BaseModel<TownHallLevelModel>.desSerialize) },
        { "globals", new ExcelInfo(typeof(BaseModel<GlobalsModel>), BaseModel<GlobalsModel>.desSerialize) },
        { "honor", new ExcelInfo(typeof(BaseModel<HonorModel>), BaseModel<HonorModel>.desSerialize) },
        { "honor_payout", new ExcelInfo(typeof(BaseModel<HonorPayoutModel>), BaseModel<HonorPayoutModel>.desSerialize) },
        { "power_level_experience", new ExcelInfo(typeof(BaseModel<PowerLevelExperienceModel>), BaseModel<PowerLevelExperienceModel>.desSerialize) },
        { "tutorial_old_guy", new ExcelInfo(typeof(BaseModel<TutorialEventModel>), BaseModel<TutorialEventModel>.desSerialize) },
        { "traps", new ExcelInfo(typeof(BaseModel<TrapModel>), BaseModel<TrapModel>.desSerialize) },
        { "shields", new ExcelInfo(typeof(BaseModel<ShieldModel>), BaseModel<ShieldModel>.desSerialize) },
        { "clan_flag", new ExcelInfo(typeof(BaseModel<ClanFlagModel>), BaseModel<ClanFlagModel>.desSerialize) },
        { "clan_honor", new ExcelInfo(typeof(BaseModel<ClanHonorModel>), BaseModel<ClanHonorModel>.desSerialize) },
        { "clan_roles", new ExcelInfo(typeof(BaseModel<ClanRoleModel>), BaseModel<ClanRoleModel>.desSerialize) },
        { "researches_misc", new ExcelInfo(typeof(BaseModel<ResearchesMiscModel>), BaseModel<ResearchesMiscModel>.desSerialize) },
        { "achievements", new ExcelInfo(typeof(BaseModel<AchievementModel>), BaseModel<AchievementModel>.desSerialize, true) },
        { "dead_characters", new ExcelInfo(typeof(BaseModel<DeadCharacterModel>), BaseModel<DeadCharacterModel>.desSerialize) },
        { "gem_bar_system", new ExcelInfo(typeof(BaseModel<GemBarSystemModel>), BaseModel<GemBarSystemModel>.desSerialize) },
        { "bounty", new ExcelInfo(typeof(BaseModel<BountyModel>), BaseModel<BountyModel>.desSerialize) },
        { "abilities", new ExcelInfo(typeof(BaseModel<AbilityModel>), BaseModel<AbilityModel>.desSerialize) },
        { "affect_properties", new ExcelInfo(typeof(BaseModel<AffectPropertiesModel>), BaseModel<AffectPropertiesModel>.desSerialize) },
        { "chest_probability", new ExcelInfo(typeof(BaseModel<ChestProbabilityModel>), BaseModel<ChestProbabilityModel>.desSerialize) },
        { "chest_sequence", new ExcelInfo(typeof(BaseModel<ChestSequenceModel>), BaseModel<ChestSequenceModel>.desSerialize) },
        { "card_quality_properties", new ExcelInfo(typeof(BaseModel<CardQualityModel>), BaseModel<CardQualityModel>.desSerialize) },
        { "cards_shop", new ExcelInfo(typeof(BaseModel<CardsShopModel>), BaseModel<CardsShopModel>.desSerialize) },
        { "npcs", new ExcelInfo(typeof(BaseModel<NpcsModel>), BaseModel<NpcsModel>.desSerialize) },
        { "attack_energy_shop", new ExcelInfo(typeof(BaseModel<AttackEnergyShopModel>), BaseModel<AttackEnergyShopModel>.desSerialize) },
        { "map_nodes", new ExcelInfo(typeof(BaseModel<MapNodeModel>), BaseModel<MapNodeModel>.desSerialize) },
        { "quests", new ExcelInfo(typeof(BaseModel<QuestModel>), BaseModel<QuestModel>.desSerialize) },
        { "showdown", new ExcelInfo(typeof(BaseModel<ShowdownModel>), BaseModel<ShowdownModel>.desSerialize) },
    };
}
