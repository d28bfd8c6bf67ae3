using System;

/// <summary>
/// Configuration for clan honor and levels
/// </summary>
[Serializable]
public class ClanHonorModel : BaseModel<ClanHonorModel>
{
	public string Name;
	public int Points;
	public string LevelBadgeExportName;
	public string LevelBadgeExportNameBase;
	public float OffsetY;

    /// <summary>
    /// Returns the current honor for given honor points
    /// </summary>
    public static ClanHonorModel getHonorModel(int points)
    {
        ClanHonorModel[] models = getAllExcelRows();
        int i = 0;
        for (; i < models.Length; ++i)
        {
            if (points < models[i].Points)
            {
                if (i == 0)
                {
                    //No honor model found
                    return null;
                }
                else
                {
                    return models[i - 1];
                }
            }
        }
        return models[i - 1];
    }

    /// <summary>
    /// Returns the next honor for given honor points
    /// </summary>
    public static ClanHonorModel getNextHonorModel(int points)
    {
        ClanHonorModel[] models = BaseModel<ClanHonorModel>.getAllExcelRows();
        int i = 0;
        for (; i < models.Length; ++i)
        {
            if (points < models[i].Points)
            {
                if (i == 0)
                {
                    //Below the first level, the first honor model is next
                    return models[i];
                }
                else
                {
                    return models[i];
                }
            }
        }
        return models[i - 1];
    }
}
