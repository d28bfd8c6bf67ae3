using UnityEngine;


namespace EvtaDor.Messages
{
	public enum MessageType
	{
		Msg_Blank = 0,				//Dispatched to test/remove, do not use
		Msg_PathReady,				//Dispatched when a valid path has been created
		Msg_DijkstraPathReady,
		Msg_NoPathAvailable,		//Dispatched when no valid path exists
		Msg_NoDijkstraPathAvailable,
		Msg_SearchLimitExceed,
		Msg_DijkstraSearchLimitExceed,
		Msg_TakeHitPoints,			
		Msg_YouKillMe,
		Msg_IAttackYou,
		Msg_GoalQueueEmpty,
		Msg_OpenSesame,
		Msg_UnitRemoved,
		Msg_BuildingRemoved,
		Msg_BuildingUpgradeTimeFinished,
		Msg_EntityDetected,
		Msg_EntityNotDetected,
		Msg_UnReachableEntityListUpdated,
		Msg_EntityLeftAttacking,
		Msg_EntityMoved,
		Msg_EntityFinish,
		Msg_WorkOnEntity,
		Msg_RushHome,
		Msg_HouseBuildingMoved,
		Msg_DefenceWallMoved,
		Msg_WallDestroyed,
		Msg_wallObstructingMyPath,
		Msg_DefenseArmyGiveMeTargetToAttack,
		Msg_AssociateHouseBuilding,
		Msg_UnitArrivedAtBuilding,
		Msg_UnitArrivedAtArmyCamp,
		Msg_AssociateWithAnyArmyCamp,
		Msg_TPSPointOccupied,
		Msg_SelectSquad,
		Msg_UnselectSquad,
		Msg_SelectUnit,
		Msg_UnselectUnit,
		Msg_AbilityEvent,			//Dispatched to Captain of a formation when his AAA is a going to affect
		Msg_ThrowArrows,			//Registers this unit in DefenseMan to be able to receive Msg_AbilityEvent
		Msg_VolleyFinish,			//Informs that the defenseMan is finish with all steps of a Volley. This msg is received in UnitAI
		Msg_AddHitpoints,			
		Msg_MakeBuildingUndetectable,	//after the unit has stop detecting
		Msg_MakeBuildingDetectable,		//before the unit starts detecting
		Msg_PathHasBeenCancelled,
		Msg_WallDestroyedHasLowDensity,
		
		Msg_AffectedByABTrigger,	//Sent when unit is being affected by an ability trigger (mine, bomb, tornado)
		Msg_AffectedByMoveToAreaTrigger,
		Msg_TriggerEffectCompleted,
		Msg_Sleep,
		Msg_IFallSleep,
		Msg_StartRage,
		Msg_EndRage,
		Msg_TransformTo,
		Msg_LevelUp,
		Msg_IveBeenTransformed,
		Msg_ReverseTransform,
		Msg_DestroyEntity,
		
		Msg_CreateTrapBomb,
		Msg_BMNodeRepairFinish,
		Msg_BMNodeShieldFinish,
		Msg_BMNodeFireFinish,
		Msg_BMNodeDeadFinish,
		Msg_BMNodeOnlineFinish,
		Msg_BMNodeUnderAttackFinish,
		Msg_BMNodeLockForAttackFinish,
		
		Msg_NextQuestAvaliable,

		//CaravanManager
		Msg_CaravanArrived,

		//BattleManager / UnitAI
		Msg_IsStuckAtCell,

		//MechanicTimeHelper
		Msg_WaitFinish,
		
		Msg_NewQuestAvailable,
		
		//GameManager messages
		Msg_Update,
		Msg_show_loading_img,
		Msg_check_for_area_chapters,
		
		Msg_teleport_test,
		
		Msg_CurrentTournamentTimeCompleted,
		Msg_CurrentTournamentTimeProcessed,
		Msg_CurrentShowdownTimeCompleted,
		Msg_CurrentShowdownTimeProcessed,
		Msg_WaitForPlayersShowdown,
		Msg_SpawnUnit,
		
		Msg_CheckStatus,
		Msg_Revive,
		Msg_ReviveTo,
		Msg_ReviveTimeFinish,

		Msg_SpellSpawn,
		Msg_CancelSpell,
		Msg_StartPosses,
		Msg_YouStartedPossessingMe,
		Msg_YouFailPossessingMe,
		Msg_YouGotPossed,
		Msg_StopPosses,
		Msg_YouPossesedMe,
		Msg_ChainLightingHit,
		Msg_ReActivate,
		Msg_DieForMana,
		
		Msg_ShareRecentlyReplayInGlobal,
		Msg_ShareRecentlyReplayInClan,
		
		Msg_RemoveEffect,
		Msg_GameInputTransition,

		Msg_WantToAttackScoutedNode,

		Msg_GUIBigmapMsg,
		Msg_GUIBattlemapMsg,
		
		Msg_CallBack,
		Msg_QuestUpdate,
		Msg_QuestSkipOn,


		Msg_OnEnterCameraBounds,
		Msg_OnExitCameraBounds,

		Msg_RemoveEffectWithArgs,

		Msg_AffectProperties,
		Msg_NewAffectProperties,
		Msg_ResetAffectProperties,
		Msg_RemoveAffectProperties,

		Msg_AssingNewCaptainForFormation,
		Msg_CaptainGiveMeATarget,
		Msg_SpeedModified,
		Msg_Repath,
	};
}
