/*
 * Finds which gem-bar row a running gem total falls in. Each row's Threshold is treated as the
 * width of a band stacked after the earlier rows. The method also reports how far the total is
 * into that band.
 */
using System;

[Serializable]
public class GemBarSystemModel : BaseModel<GemBarSystemModel>
{
    public string Name;
    public int Threshold;
    public string Building;
    public int BuildingLevel;
    public int Gems;
    public string ExtraText;

    public static GemBarSystemModel getCurrentLevel(int totalGems, out int currentLevelValue)
    {
        GemBarSystemModel[] models = BaseModel<GemBarSystemModel>.getAllExcelRows();

        currentLevelValue = 0;
        int previousLevelsThreshold = 0;

        for (int i = 0; i < models.Length; ++i)
        {
            // Example with thresholds 10 and 20: a total of 25 fails the first band (< 10), raises
            // the running threshold to 10, then fits the second (< 30), giving currentLevelValue
            // 15.
            if (totalGems < previousLevelsThreshold + models[i].Threshold)
            {
                currentLevelValue = totalGems - previousLevelsThreshold;
                return models[i];
            }
            else
            {
                previousLevelsThreshold += models[i].Threshold;
            }
        }

        //Loop reaches the last level
        totalGems = totalGems - previousLevelsThreshold + models[models.Length - 1].Threshold;
        // Past the last band the value wraps by the last threshold. With thresholds 10 and 20, a
        // total of 35 becomes 35 - 30 + 20 = 25, then 25 % 20 = 5. An empty table or a last
        // threshold of 0 throws here.
        currentLevelValue = totalGems % models[models.Length - 1].Threshold;

        return models[models.Length - 1];
    }
}
