/*
 * Turns configuration strings into ints, floats, bools, enums, vectors and points. Overloads with
 * a typed default fall back only on an empty string, while those with a string default try to
 * parse that default when the input fails.
 */
using System;
using UnityEngine;

public static class ParseUtils
{

    public static int parseInt(string ob, int defaultValue = 0)
    {
        // Only the exact empty string falls back to defaultValue; any other text that is not an
        // integer makes Convert.ToInt32 throw.
        return ob != string.Empty ? Convert.ToInt32(ob) : defaultValue;
    }

    public static int parseInt(string ob, string defaultValue = "0")
    {
        int val = 0;
        // Tries ob, then defaultValue, then 0, and never throws: ("12","5") gives 12, ("x","5")
        // gives 5, and ("x","y") gives 0.
        if (!int.TryParse(ob, out val) && !int.TryParse(defaultValue, out val))
            return 0;
        return val;
    }

    public static float parseFloat(string ob, float defaultValue = 0)
    {
        // float.Parse follows the current culture, so the decimal separator in ob must match it;
        // bad input that is not empty throws.
        return ob != string.Empty ? float.Parse(ob) : defaultValue;
    }


    public static float parseFloat(string ob, string defaultValue = "0")
    {
        float val = 0.0f;
        if (!float.TryParse(ob, out val) && !float.TryParse(defaultValue, out val))
            return 0.0f;
        return val;
    }

    public static bool parseBool(string ob, bool defaultValue = false)
    {
        const string trueString = "TRUE";
        int size = ob.Length;
        // Returns true only when ob is "true" in any letter case, such as "True". Empty text gives
        // defaultValue, other text gives false, and a null ob throws.
        if (size > 0 && size == trueString.Length && string.Equals(ob, trueString, StringComparison.OrdinalIgnoreCase))
            return true;
        return size == 0 && defaultValue;
    }

    public static bool parseBool(string ob, string defaultValue)
    {
        const string trueString = "TRUE";
        const string trueString2 = "true";

        if (ob.Length > 0)
        {
            // These substring tests match only all-upper or all-lower spellings, so "TRUE" and
            // "true" pass but "True" does not. defaultValue is read only when ob is empty.
            if (ob.Contains(trueString) || ob.Contains(trueString2))
                return true;
        }
        else if (defaultValue.Length > 0)
        {
            if (defaultValue.Contains(trueString) || defaultValue.Contains(trueString2))
                return true;
        }
        return false;
    }

    public static string parseString(string ob, string defaultValue = "")
    {
        // Trims ob but returns defaultValue untrimmed when ob is blank; a null ob throws.
        ob = ob.Trim();
        return ob != string.Empty ? ob : defaultValue != string.Empty ? defaultValue : string.Empty;
    }

    public static TID parseTID(string ob, TID defaultValue = TID.ANY)
    {
        // Enum.Parse is case-sensitive and throws on an unknown name.
        return (TID)(ob != string.Empty ? (int)System.Enum.Parse(typeof(TID), ob) : (int)defaultValue);
    }

    public static Vector2 parseVector2(string obx, string oby, Vector2 defaultValue)
    {
        // Both parts must be present, and they are read as integers, so "1.5" throws instead of
        // falling back.
        if (obx != string.Empty && oby != string.Empty)
            return new Vector2(Convert.ToInt32(obx), Convert.ToInt32(oby));
        return defaultValue;
    }

    public static Point parsePoint(string obx, string oby, Point defaultValue)
    {
        if (obx != string.Empty && oby != string.Empty)
            return new Point(Convert.ToInt32(obx), Convert.ToInt32(oby));
        return defaultValue;
    }

    public static T parseEnum<T>(string ob, string defaultValue)
    {
        return (T)System.Enum.Parse(typeof(T), ParseUtils.parseString(ob, defaultValue));
    }

    public static T parseEnum<T>(string ob, T defaultValue)
    {
        return (T)System.Enum.Parse(typeof(T), ParseUtils.parseString(ob, defaultValue.ToString()));
    }

    public static object parseEnum(System.Type type, string ob, string defaultValue)
    {
        try
        {
            // Any parse failure is logged, and the name TID_NONE is then parsed against the
            // requested type, or the type's default value is returned when it has no such name.
            return System.Enum.Parse(type, ParseUtils.parseString(ob, defaultValue));
        }
        catch (Exception e)
        {
            Debug.LogError(type.ToString() + " - " + ob + " NOT FOUND " + e.ToString());

            if (!System.Enum.IsDefined(type, TID.TID_NONE.ToString()))
                return System.Activator.CreateInstance(type);

            return System.Enum.Parse(type, ParseUtils.parseString(string.Empty, TID.TID_NONE.ToString()));
           
        }
    }
}
