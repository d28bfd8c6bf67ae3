/*
 * Gives water and forest tiles their edge and corner shape from their neighbours. processEntities
 * gathers every water and forest entity of the player into one set, which serves both as the tiles
 * to reshape and as the neighbours they are checked against. A water change reshapes water and
 * then forest; a forest change reshapes forest only. Each concrete processor lists the TIDs it
 * handles and supplies processEntity for one tile. proccesEntities works out every state against
 * the same list first and only then applies them through BattleMap.changeEntityState.
 */
using System.Collections.Generic;
using UnityEngine;
using Exception = System.Exception;

public abstract class EntityProcessor
{
    /// <summary>
    /// Names say which sides of a tile are open; O is a tile with no neighbours, and the U states
    /// are open on three sides.
    /// </summary>
    public enum EntityState
    {
        Middle = 0, O = 1, Top = 2, Bottom = 3, Left = 4, Right = 5,
        Top_Bottom = 6, Left_Right = 7,

        Top_Left_Corner = 8, Top_Left_Diagonal_Corner = 9, Top_Left_Point_Corner = 10,
        Top_Right_Corner = 11, Top_Right_Diagonal_Corner = 12, Top_Right_Point_Corner = 13,
        Bottom_Left_Corner = 14, Bottom_Left_Diagonal_Corner = 15, Bottom_Left_Point_Corner = 16,
        Bottom_Right_Corner = 17, Bottom_Right_Diagonal_Corner = 18, Bottom_Right_Point_Corner = 19,
        Top_U = 20, Bottom_U = 21, Left_U = 22, Right_U = 23
    }

    /// <summary>
    /// TIDs this processor reshapes; entities with other TIDs stay in the set only as neighbours.
    /// </summary>
    protected TID[] entityWorkingTID;


    protected EntityProcessor(TID[] TIDs)
    {
        this.entityWorkingTID = TIDs;
    }

    protected abstract EntityState processEntity(EnvironmentEntity entity, IList<EnvironmentEntity> otherEntities);

    public static void processEntities(TID TID, Player p)
    {
        var entities = p.getEntitties().getEnv();
        IList<EnvironmentEntity> waterSet = new List<EnvironmentEntity>(entities.Count);

        for (int i = 0; i < entities.Count; i++)
        {
            // Forest and water share one neighbour set, so a forest tile next to water counts as a
            // neighbour when a water shape is worked out.
            bool isNecessaryEntity = entities[i].envModel.TID == TID.TID_ENV_FOREST_1 || entities[i].envModel.TID == TID.TID_ENV_FOREST_2 ||entities[i].envModel.TID == TID.TID_ENV_FOREST_3 || entities[i].envModel.TID == TID.TID_ENV_WATER;
            if (isNecessaryEntity)
                waterSet.Add(entities[i]);
        }

        // Any other TID does nothing.
        switch (TID)
        {
            case TID.TID_ENV_WATER:
                new WaterProcessor().proccesEntities(waterSet);
                new ForestProcessor().proccesEntities(waterSet);
                break;
            case TID.TID_ENV_FOREST_1:
            case TID.TID_ENV_FOREST_2:
            case TID.TID_ENV_FOREST_3:
                new ForestProcessor().proccesEntities(waterSet);
                break;
        }
    }

    private void proccesEntities(IList<EnvironmentEntity> entities)
    {
        // Parallel lists: entry i of entityStates belongs to entry i of entitiesToState.
        IList<EnvironmentEntity> entitiesToState = new List<EnvironmentEntity>(entities.Count);
        IList<EntityState> entityStates = new List<EntityState>(entities.Count);

        BattleMap battleMap = SingletonMono<BattleMap>.Instance;

        for (int i = 0; i < entities.Count; i++)
        {
            EnvironmentEntity entity = entities[i];

            bool needToPass = true;
            for (int j = 0; j < this.entityWorkingTID.Length; j++)
            {
                if (entity.envModel.TID == entityWorkingTID[j])
                {
                    needToPass = false;
                    break;
                }
            }

            if (needToPass)
                continue;

            entityStates.Add(this.processEntity(entity, entities));
            entitiesToState.Add(entity);
        }


        // States are applied only after all of them are computed, so the neighbour checks above
        // run on the unchanged list.
        for (int i = 0; i < entityStates.Count; i++)
        {
            battleMap.changeEntityState(entityStates[i], entitiesToState[i]);
        }
    }
}
