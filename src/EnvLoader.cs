/*
 * Creates environment entities from a JSON array and later resumes their timed removal.
 * loadEnvEntities adds each entity in the Bottom state with its level-1 model and reports its id
 * to AdminID, then processes water entities for the player. checkIfAnyWasUpgarding rereads the
 * same array and finds each entity by id, so it must run after loadEnvEntities.
 */
using UnityEngine;

public class EnvLoader
{
    public EnvLoader()
    {
    }

    public void loadEnvEntities(SimpleJSON.JSONNode envNode, Player p)
    {
        BattleMap battleMap = BattleMap.Instance;

        SimpleJSON.JSONArray envEntities = envNode.AsArray;
        for (int i = 0; i < envEntities.Count; i++)
        {
            SimpleJSON.JSONNode envEntity = envEntities[i];
            TID tid = (TID)envEntity["t"].AsInt;      //@MODEL
            Point point = new Point(envEntity["x"].AsInt, envEntity["y"].AsInt);

            int id = int.Parse(envEntity["i"]);

            EnvironmentModel environmentModel = BaseModel<EnvironmentModel>.getByTID(tid, 1);
            battleMap.addEnvEntity(EntityProcessor.EntityState.Bottom, environmentModel, p, point, id);
            AdminID.lastUsedID(id);
        }

        // Water processing runs once, after every entity from the array has been added.
        EntityProcessor.processEntities(TID.TID_ENV_WATER, p);
    }

    public void checkIfAnyWasUpgarding(SimpleJSON.JSONNode envNode, Player p)
    {
        SimpleJSON.JSONArray envEntities = envNode.AsArray;
        for (int i = 0; i < envEntities.Count; i++)
        {
            SimpleJSON.JSONNode envEntity = envEntities[i];

            int id = int.Parse(envEntity["i"]);

            // The cast assumes every id in the array names an EnvironmentEntity created earlier.
            EnvironmentEntity envEntityInstance = (EnvironmentEntity)Singleton<EntityManager>.Instance.getEntityFromID(id);

            double remainingTime = envEntity["ct"].AsDouble;
            // Only a positive "ct" resumes removal, with the remaining time taken as given.
            if(remainingTime > 0.0)
                envEntityInstance.getController().continueToRemove(remainingTime);
        }
    }
}
