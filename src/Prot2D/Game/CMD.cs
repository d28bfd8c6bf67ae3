
namespace Prot2D.Game
{
    // Every command the game sends to the server (Client.sendCmd / Client.emitCmd). The name is the wire name
    // (CMDExtensions.CMDToString) and CMDCheck finds the check of an answer by it, so names must not change.
    public enum CMD
    {
        // Game states (LocalSendCmd: files)
        GetPlayerGameState,
        GetReplay,
        GetAttackGameState,

        // Socket events (Client.emitCmd)
        NodeUpdate,
        PlayTime,
        DebugCreateMove,

        // Buildings, traps, obstacles
        BuyBuilding,
        CMD_NEW_BUILDING,
        MoveBuilding,
        UpgradeBuilding,
        UpgradeMultipleBuildings,
        SellBuilding,
        CancelConstruction,
        FinishNowBuilding,
        UnlockBuilding,
        BoostBuilding,
        BuyTrap,
        CMD_NEW_TRAP,
        MoveTrap,
        UpgradeTrap,
        CancelTrap,
        FinishNowTrap,
        ClearObstacle,
        CancelClearing,
        FinishNowClearing,
        CollectResources,
        CollectCaravan,
        FreeWorker,
        BuyBuilder,
        FinishNowMoveBaseColdDownTime,

        // Production and research
        TrainUnit,
        CancelUnitProduction,
        FinishNowTrainUnit,
        TrainMana,
        CancelManaProduction,
        FinishNowTrainMana,
        Research,
        FinishNowResearch,
        UpgradeUnit,
        UpgradeSpell,
        FinishNowUpgradeUnit,
        FinishNowUpgradeSpell,
        ChangeDefenseArmyTid,
        RemoveUnit,
        KickOutSupportUnits,
        EquipSpell,
        UnEquipSpell,
        SetHero,

        // Resources, shop, cards and chests
        BuyResources,
        AddResource,
        CollectHonor,
        BuyShield,
        RemoveShield,
        BuyMagicDust,
        BuyChest,
        BuyChestMagicDust,
        AddCards,
        RemoveCards,
        ChestsQuality,
        OfferEvent,

        // Energy
        DeductEnergy,
        FinishNowEnergy,
        RefillEnergy,

        // Battle, replays, progress
        EndBattle,
        StartScout,
        SetReplaysState,
        BanditCampaign,
        FinishTutorial,
        ClaimAchievement,
        ClaimDailyAchievement,

        // Clans and chat
        RequestClanInfo,
        JoinClan,
        LeaveClan,
        ChangeClanRole,
        CheckTagAvailable,
        CreateClan,
        ChangeClanInfo,
        RequestSuggestedClanList,
        SearchForAlliance,
        ReportBadBehaviour,

        // Boards
        TournamentLeaderboard,
        ShowdownLeaderboard,
        ShowdownBattleLeaderboard,

        // Daily quests (DailyQuests, QuestRegister, QuestCounter). A register travels as the JSON
        // {"t":questTid,"c":class,"d":data,"n":nextInCt,"cc":count,"mc":maxCount,"cl":0|1,"cr":crowns,
        // "rr":"gold"|"stones","ra":amount,"s":0|1}; each answer is {}.
        DailyQuestUpdate,           // (slot, register): progress made or a new quest rolled into the slot
        DailyQuestClaim,            // (slot, crowns, "gold"|"stones", amount, register): the reward taken
        DailyQuestSkip,             // (slot, skipCt, register): the quest replaced, next skip at skipCt
        DailyQuestReward,           // (gems, questsClaimed): the quest counter's gems taken

        // Tournament and showdown entry (Tournament, Showdown)
        TournamentJoin,             // (league tid, league level) -> the tournament as TournamentData.Read reads it
        ShowdownJoin,               // (bracket) -> the showdown as ShowdownLogData.Read reads it
        ShowdownLeave,              // (showdownId) -> {} (only before the showdown has started)

        // Two commands in one request (Client.compoundCommand)
        CompoundCommand
    }
}
