/*
 * Reads an object's fields by reflection, either as text lines for debugging or as a total size
 * summed from Utils.getObjectSize over each field value.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

public static class ReflectionHelper {

    public static string getInfoProperties(object p, string preAppend = "", params string[] avoidFieldNames)
    {
        StringBuilder sb = new StringBuilder();

        // Covers public and private, instance and static fields of the runtime type of p; a null p
        // throws.
        BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic |
            BindingFlags.Instance | BindingFlags.Static;

        foreach (var field in p.GetType().GetFields(flags))
        {
            bool pass = true;
            // Names are compared exactly and case-sensitively, and the loop stops at the first
            // match.
            for (int i = 0; i < avoidFieldNames.Length && pass; i++)
            {
                if (field.Name.Equals(avoidFieldNames[i]))
                    pass = false;

            }
            if (pass)
                sb.Append(preAppend).Append(field.Name).Append(": ").Append(field.GetValue(p)).AppendLine();
        }

        return sb.ToString();     
    }

    //! ONLY FOR DEBUGGING
    public  static int getInfoPropertiesTestSize(object p)
    {
        int result = 0;
        BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic |
            BindingFlags.Instance | BindingFlags.Static;
        #region DEBUG
        int debugCounter = 1;
        #endregion
        foreach (var field in p.GetType().GetFields(flags))
        {
        
            // Any exception while reading or sizing a field is swallowed, so that field adds
            // nothing to the total.
            try
            {
                if (field.FieldType == typeof(Object))
                    continue;
                
                result += Utils.getObjectSize(field.GetValue(p));

                if (field.FieldType == typeof(List<int>))
                {
                    if (debugCounter-- > 0)
                        Debug.Log("Serializing: " + field.Name);
                }
            }
            catch
            {
                
            }

        }

        return result;
    }

}
