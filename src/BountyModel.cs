/*
 * Describes one row of the bounty table and gives static lookups over it. A level selects a row by
 * position, and that row supplies the sprite name, battle text, required hours and glow color,
 * while getBountyLvl tests every row against two elapsed times.
 */
using UnityEngine;

[System.Serializable]
public class BountyModel : BaseModel<BountyModel>
{
    public string Name;
    public string ExportName;
    public string ExportNameBase;
    public string BattleBountyText;
    public string BigmapZoomOutExportName;
    public int BountyLevel;
    public float GlowR;
    public float GlowG;
    public float GlowB;
    public float GlowA;
    public float LootStealRate;
    public int LastUnderAtkMinReqHours;
    public int LastOnlineMaxReqHours;
    public float CrownsGainPenalty;

    /// <summary>
    /// All codes are negative, so passing one to findByBountyLevel returns the "Locked" row.
    /// </summary>
    public enum BountyEnumeratons
    {
        Invalid_NotPVP = -1,
        Invalid_LevelDiff = -2,
        Invalid_CrownsMatchMaking = -3,
        Invalid_ShieldActive = -4,
        Invalid_SecSinceLastUnderAttack = -5,
        Invalid_SecSinceLastOnline = -6,
        Invalid_BelongsToMyClan = -7,
        Invalid_LockedForAttack = -8
    }

    /// <summary>
    /// Levels 0 and up index rows directly, so levels must follow row order.
    /// </summary>
    public static BountyModel findByBountyLevel(int bountyLvl)
    {
        if (bountyLvl >= 0)
        {
            return BaseModel<BountyModel>.rowsDoc[bountyLvl];
        }
        else
        {
            return BaseModel<BountyModel>.FindByName("Locked");
        }
    }

    /// <summary>
    /// Converts hours to seconds, e.g. 6 gives 21600.
    /// </summary>
    public static int getBountyReqSec(int bountyLvl)
    {
        return findByBountyLevel(bountyLvl).LastUnderAtkMinReqHours * 3600;
    }

    public static Sprite getGUISprite(int bountyLvl)
    {
        string exportName = findByBountyLevel(bountyLvl).ExportName;
        return SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(exportName);
    }

    /// <summary>
    /// Scans rows from last to first, skipping levels -1 and 0. A row passes when
    /// secSinceLastUnderAtk reaches its minimum hours × 3600 and secSinceLastOnline stays within
    /// its maximum hours × 3600; -1 waives either check. Any passing row returns 1, otherwise 0:
    /// e.g. min 6 and max 24 with inputs 30000 and 50000 pass, since 30000 ≥ 21600 and 50000 ≤
    /// 86400.
    /// </summary>
    public static int getBountyLvl(int secSinceLastUnderAtk, int secSinceLastOnline)
    {
        int i = BaseModel<BountyModel>.rowsDoc.Length;
        while (i-- > 0)
        {
            if (BaseModel<BountyModel>.rowsDoc[i].BountyLevel == -1 || BaseModel<BountyModel>.rowsDoc[i].BountyLevel == 0)
                continue;

            if (BaseModel<BountyModel>.rowsDoc[i].LastUnderAtkMinReqHours != -1
                && secSinceLastUnderAtk < BaseModel<BountyModel>.rowsDoc[i].LastUnderAtkMinReqHours * 3600)
                continue;

            if (BaseModel<BountyModel>.rowsDoc[i].LastOnlineMaxReqHours != -1
                && secSinceLastOnline > BaseModel<BountyModel>.rowsDoc[i].LastOnlineMaxReqHours * 3600)
                continue;

            return 1;
        }
        return 0;
    }

    public static string getBattleBountyText(int bountyLvl)
    {
        return findByBountyLevel(bountyLvl).BattleBountyText;
    }

    public Color getGlowColor()
    {
        return new Color(this.GlowR, this.GlowG, this.GlowB, this.GlowA);
    }
}
