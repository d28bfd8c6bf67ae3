/*
 * Each row may serve as a clan flag color, an icon, or both, depending on whether ColorID or
 * IconID is nonzero. Lists are built by scanning every row, and icon lookups return the first
 * matching row.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ClanFlagModel : BaseModel<ClanFlagModel>
{
    public string Name;
    public int RedColor;
    public int GreenColor;
    public int BlueColor;
    public string ExportName;
    public string ExportBaseName;
    public int ColorID;
    public int IconID;

    /// <summary>
    /// A row is a color option when its ColorID is nonzero; a row with both IDs set also appears in
    /// getAllIcons.
    /// </summary>
    public static List<ClanFlagModel> getAllColors()
    {
        List<ClanFlagModel> result = new List<ClanFlagModel>();

        ClanFlagModel[] resources = BaseModel<ClanFlagModel>.getAllExcelRows();
        for (int i = 0; i < resources.Length; i++)
        {
            if (resources[i].ColorID != 0)
            {
                result.Add(resources[i]);
            }
        }
        return result;
    }

    public static List<ClanFlagModel> getAllIcons()
    {
        List<ClanFlagModel> result = new List<ClanFlagModel>();
        ClanFlagModel[] resources = BaseModel<ClanFlagModel>.getAllExcelRows();
        for (int i = 0; i < resources.Length; i++)
        {
            if (resources[i].IconID != 0)
            {
                result.Add(resources[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Scales the 0–255 columns to Unity's 0–1 range with alpha left at 1, e.g. 255, 128, 0 gives
    /// about (1, 0.502, 0).
    /// </summary>
    public static Color getColor(int colorId)
    {
        ClanFlagModel clanFlagModel = BaseModel<ClanFlagModel>.findByProperty("ColorID", colorId);
        return new Color(clanFlagModel.RedColor / 255.0f, clanFlagModel.GreenColor / 255.0f, clanFlagModel.BlueColor / 255f);
    }

    //Set up the icon to Show
    public static Sprite getIconUI(int IconId)
    {
        // Returns the sprite of the first row with this IconID, or null if none matches. Asking
        // for 0 can match a color-only row, which getAllIcons would exclude.
        ClanFlagModel[] resources = BaseModel<ClanFlagModel>.getAllExcelRows();
        for (int i = 0; i < resources.Length; i++)
        {
            if (resources[i].IconID == IconId)
            {
                return SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(resources[i].ExportName);
            }
        }
        return null;
    }

    public static ClanFlagModel getByIcon(int IconId)
    {
        // Uses the same first-match scan as getIconUI but returns the row itself, or null when no
        // row has this IconID.
        ClanFlagModel[] resources = BaseModel<ClanFlagModel>.getAllExcelRows();
        for (int i = 0; i < resources.Length; i++)
        {
            if (resources[i].IconID == IconId)
            {
                return resources[i];
            }
        }
        return null;
    }
}
