/*
 * Adds randomly chosen environment models to the battle map at construction. The number added is
 * capped by a budget of maxTrees minus the defender's environment entities that count as
 * obstacles. Models are drawn by weight first. Each one is then placed at a random free spot found
 * by scanning the build area on a four-cell grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnvironmentSpawner
{
	private BattleMap battleMap;

	public EnvironmentSpawner(BattleMap battleMap, int count)
	{
		this.battleMap = battleMap;
		spawn(count);
	}
	
	public void spawn(int count)
	{
		List<EnvironmentEntity> currentEnvs = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getEnv();
		int maxCountAsObstacles = 0;
        for (int i = currentEnvs.Count - 1; i >= 0; --i)
        {
            if (currentEnvs[i].envModel.CountAsObstacle) ++maxCountAsObstacles;
        }

		int maxTrees = 0;

		// A budget of zero or less spawns nothing; otherwise count is clamped so it never exceeds
		// the budget.
		int forestoToSpawn = maxTrees - maxCountAsObstacles;
		Debug.Log("maxTrees "+maxTrees);
		if (forestoToSpawn <= 0)
		{
			return;
		}

		if (count > forestoToSpawn)
		{
			count = forestoToSpawn;
		}

		IList<EnvironmentModel> envModels = BaseModel<EnvironmentModel>.getAllExcelRows();
		List<ProportionValue<EnvironmentModel>> fileProbability = new List<ProportionValue<EnvironmentModel>>(envModels.Count);

		for (int i = 0; i < envModels.Count; ++i)
        {
            // RespawnWeight is divided by 100, so a weight of 25 becomes a chance of 0.25 handed
            // to ProportionValue.
            double chance = envModels[i].RespawnWeight / 100.0f; 
            ProportionValue<EnvironmentModel> file = ProportionValue.Create(chance, envModels[i]);
            fileProbability.Add(file);
        }

		IList<EnvironmentModel> pickedEnvs = new List<EnvironmentModel>(count);
        IList<Point> buildingPos = new List<Point>(count);
        for (int e = 0; e < count; ++e)
        {
            EnvironmentModel selectdEnv = ProportionValue.ChooseByRandom(fileProbability);
            pickedEnvs.Add(selectdEnv);
        }

        bool isBuildable = false;
		for (int i = 0; i < count; ++i) {
			int buildingW = pickedEnvs[i].Width;
			int buildingH = pickedEnvs[i].Height;
			// Candidate starts step by 4 from the lower limits and stop early enough that the
			// model's height and width still fit below the upper limits.
			for (int yy = Constants.BUILDING_LIMIT_SPACE.fromBottom, mY = Constants.BUILDING_LIMIT_SPACE.toTop - buildingH; yy < mY; yy += 4){
				for (int xx = Constants.BUILDING_LIMIT_SPACE.fromLeft, mX = Constants.BUILDING_LIMIT_SPACE.toRight - buildingW; xx < mX; xx += 4) {
					Point startCell = new Point(xx, yy);
					// The checked area starts one cell down and left and is one cell larger: a 4x4
					// model at (8,8) tests 5x5 cells from (7,7).
					isBuildable = !BattleMapGameEntity.isEntityAtCell(startCell + new Point(-1,-1), buildingW + 1, buildingH + 1);
					if (isBuildable)
                    {
						buildingPos.Add(startCell);
					}
				}
			}

			int availableCells = buildingPos.Count;
			if (availableCells > 0) {
				int positionIndex = UnityEngine.Random.Range(0, availableCells);
				battleMap.addEnvEntity(EntityProcessor.EntityState.Bottom, pickedEnvs[i], Singleton<DataPersistent>.Instance.getMainPlayer(), 
									   buildingPos[positionIndex], AdminID.getNextValidID());
				// Cleared so the next model's scan starts from an empty list; when no spot was
				// found the list is already empty.
				buildingPos.Clear();
			} else {
				Debug.Log("No spot found for: "+ pickedEnvs[i]);
			}
		}

	}
}
