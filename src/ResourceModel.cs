/*
 * Resource rows keyed by TID, plus static helpers that turn a resource into its icon, big image,
 * text colour or name key. The resource can be given as a name string, an EResource or a TID.
 * String and EResource inputs are converted and forwarded to the TID overloads, which look up the
 * row with getByTID.
 */
using UnityEngine;
using System;

/*
 * Generated code don't edit
 */

[System.Serializable]
public class ResourceModel:BaseModel<ResourceModel>
{
	public string Name;
	public TID TID;
	public string TIDName;
	public string CollectEffect;
	public string ResourceIconExportName;
	public string StealEffect;
	public bool PremiumCurrency;
	public bool Gold;
	public bool Mana;
	public bool Food;
	public bool Stones;
	public string HudInstanceName;
	public string CapFullTID;
	public int TextRed;
	public int TextGreen;
	public int TextBlue;
	public string BigImage;

    /// <summary>
    /// Any exception, including an unknown name or a null res failing in ToUpper, is logged and
    /// turned into a null result instead of propagating.
    /// </summary>
    public static Sprite getResourceIcon(string res)
    {
        try
        {
            EResource resource = (EResource)Enum.Parse(typeof(EResource), res.ToUpper());
            return getResourceIcon(ResourceManager.EResourceToTID(resource));
        }
        catch (Exception e)
        {
            Debug.Log("resource " + res + " Not found " + e.ToString());
            return null;
        }
    }

    public static Sprite getBigImage(EResource res)
    {
        return getBigImage(ResourceManager.EResourceToTID(res));
    }

    /// <summary>
    /// TID_NONE returns null before any row lookup; otherwise the row's BigImage name is resolved
    /// through getGUISprite.
    /// </summary>
    public static Sprite getBigImage(TID res)
    {
        if (res == TID.TID_NONE)
        {
            return null;
        }

        ResourceModel resModel = getByTID(res);
        
		Sprite sprite = Prot2DSpriteCache.Instance.getGUISprite(resModel.BigImage);

        return sprite;
    }

    public static Sprite getResourceIcon(EResource res)
    {
        return getResourceIcon(ResourceManager.EResourceToTID(res));
    }

    /// <summary>
    /// Returns null for TID_NONE, and also when getByTID finds no row.
    /// </summary>
    public static Sprite getResourceIcon(TID res)
    {
        if (res == TID.TID_NONE)
        {
            return null;
        }

        Sprite icon = null;

        ResourceModel resModel = getByTID(res);
        
        if (null != resModel)
        {
			icon = Prot2DSpriteCache.Instance.getGUISprite(resModel.ResourceIconExportName);
        }

        return icon;
    }

    public static Color getColor(EResource res)
    {
        return getColor(ResourceManager.EResourceToTID(res));
    }

    /// <summary>
    /// Converts 0–255 channel values to Unity's 0–1 range, with alpha left at 1. TextRed 255,
    /// TextGreen 128 and TextBlue 0 give about (1, 0.502, 0).
    /// </summary>
    public static Color getColor(TID res)
    {
        ResourceModel resModel = getByTID(res);

        return new Color(resModel.TextRed / 255f, resModel.TextGreen / 255f, resModel.TextBlue / 255f);
    }


    /// <summary>
    /// Only GOLD, FOOD and STONES map to a row; every other EResource gets String.Empty.
    /// </summary>
    public static string getResourceTIDName(EResource res)
    {
        switch (res)
        {
            case EResource.GOLD:
                {
                    return getByTID(TID.TID_GOLD).TIDName;
                }
            case EResource.FOOD:
                {
                    return getByTID(TID.TID_FOOD).TIDName;
                }
            case EResource.STONES:
                {
                    return getByTID(TID.TID_STONES).TIDName;
                }
        }
        return String.Empty;
    }
}
