/*
 * Turns comma-separated sheet text into instances of the derived model type T by reflection,
 * filling the public fields named in a header row, and keeps them in static caches for lookup by
 * name, TID or any other field, optionally by level. Loading through loadFromData or workWithData
 * picks one of two modes: if a header cell is "Level", each row's own Level keys an associative
 * cache; otherwise levels are numbered in row order per name and stored as arrays. Caches for
 * properties other than "Name" are built on the first findByProperty call, so a load must come
 * before any lookup. The state is static per T, so each load replaces the previous one, and
 * serialize and desSerialize write and read that state in one fixed order.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Object = System.Object;

public enum TypeOperation
{
    TypeOperation_ADD,
    TypeOperation_MUL,
    TypeOperation_DIV,
}

/// <summary>
/// T is the concrete model itself, so each derived type gets its own separate copy of the static
/// caches below.
/// </summary>
[Serializable]
public abstract class BaseModel<T> where T : BaseModel<T>
{
    private const char DELIMITATOR = ',';
    private const char DEFAULT_NEW_LINE = '\n';
    private const char DEFAULT_COMA = ',';
    /// <summary>
    /// NEW_LINE and COMA replace newlines and commas inside quoted cells during preProcessText, so
    /// splitting rows on '\n' and cells on ',' keeps such a cell whole; postProcessText restores
    /// them cell by cell.
    /// </summary>
    private const char NEW_LINE = '|';
    private const char COMA = '$';
    private const char DOUBLE_QUOTES = '"';

    private static bool SHOW_DEBUGGING_MESSAGES = false;
    /// <summary>
    /// Sequential mode: property name, then property value, then items ordered by level, where
    /// index 0 holds level 1.
    /// </summary>
    protected static Dictionary<String, Dictionary<Object, T[]>> cacheSeqLevels;
    /// <summary>
    /// Associative mode: property name, then property value, then level number, then the item.
    /// </summary>
    protected static Dictionary<String, Dictionary<Object, Dictionary<Object, T>>> cacheNonSeqLevels;
    /// <summary>
    /// Sequential mode only: number of rows per TID text, read by getLevelCount.
    /// </summary>
    protected static Dictionary<String, int> typeLevelCount;
    /// <summary>
    /// Every created item in sheet order.
    /// </summary>
    protected static T[] rowsDoc;
    /// <summary>
    /// Set by each load and read by every lookup to choose between the two caches.
    /// </summary>
    private static bool associativeLevels = false;

    public int Level;


    protected BaseModel()
    {
    }



    /// <summary>
    /// Reads the file with InputOutputString.readFile and then follows the same path as
    /// workWithData.
    /// </summary>
    public static void loadFromData(String filename, bool needProcess = false)
    {
        String textData = InputOutputString.readFile(filename);
        if (needProcess)
        {
            textData = preProcessText(textData);
        }
        loadFromDataWidthName(textData, needProcess);
    }


    /// <summary>
    /// needProcess also makes the loader convert the markers back in each row after splitting.
    /// </summary>
    public static void workWithData(String textData, bool needProcess)
    {
        if (needProcess)
        {
            textData = preProcessText(textData);
        }
        loadFromDataWidthName(textData, needProcess);
    }


    /// <summary>
    /// Each quoted span has its newlines and commas swapped for the markers and its quotes removed,
    /// e.g. a,"x,y",b becomes a,x$y,b.
    /// </summary>
    private static String preProcessText(String textData)
    {
        for (int i = 0; i < textData.Length; i++)
        {
            char current = textData[i];
            if (current.Equals(DOUBLE_QUOTES))
            {
                int begginDQIndex = i;
                int endDQIndex = i + 1;
                while (!textData[endDQIndex].Equals(DOUBLE_QUOTES))
                {
                    endDQIndex++;
                }
                String subString = textData.Substring(begginDQIndex, endDQIndex - begginDQIndex + 1);
                String processedSubString = subString.Replace(DEFAULT_NEW_LINE, NEW_LINE).Replace(DEFAULT_COMA, COMA);
                processedSubString = processedSubString.Replace("\"", String.Empty);
                // Replace rewrites every identical quoted span in the text at once, not only the
                // one found at i.
                textData = textData.Replace(subString, processedSubString);
                // Jumps past the rewritten span, which is two characters shorter than the quoted
                // one, so its characters are not scanned again.
                i = i + processedSubString.Length;
            }
        }

        return textData;
    }

    /// <summary>
    /// Runs on a row after it has been split, so restored commas and newlines stay inside their
    /// cell.
    /// </summary>
    private static void postProcessText(String[] text)
    {
        for (int i = 0; i < text.Length; i++)
        {
            String cell = text[i];
            text[i] = cell.Replace(NEW_LINE, DEFAULT_NEW_LINE).Replace(COMA, DEFAULT_COMA);
        }
    }

    /// <summary>
    /// Skips leading title rows and returns the index of the header row; e.g. "Units,,," followed
    /// by "Name,TID" gives 1.
    /// </summary>
    private static int getStartRowIndx(String[] text)
    {
        int startRow = 0;
        string[] row = text[startRow].TrimEnd('\r', '\n').Split(',');
        while (hasDefaultName(row))
        {
            startRow++;
            row = text[startRow].TrimEnd('\r', '\n').Split(',');
        }

        return startRow;
    }

    /// <summary>
    /// True only when the first cell has text and every other cell is empty; a one-cell row with
    /// text also counts.
    /// </summary>
    private static bool hasDefaultName(string[] row)
    {
        String defaultName = row[0].TrimEnd('\r', '\n');
        bool hasDefaultName = true;
        if (!defaultName.Equals(string.Empty))
        {
            for (int i = 1; i < row.Length; i++)
            {
                String col = row[i].TrimEnd('\r', '\n');
                if (!col.Equals(string.Empty))
                {
                    hasDefaultName = false;
                    break;
                }

            }
        }
        else
        {
            hasDefaultName = false;
        }


        return hasDefaultName;
    }

    private static String getDefaultName(String[] row)
    {
        return row[0];
    }

    /// <summary>
    /// Expected layout: optional title rows, a header row of field names, a type row, then data
    /// rows; title rows and repeated headers may appear again further down.
    /// </summary>
    private static void loadFromDataWidthName(String textData, bool needProcess = false)
    {
        string[] text = textData.Split('\n');
        int startRow = getStartRowIndx(text);

        string[] props = text[startRow].TrimEnd('\r', '\n').Split(',');

        // Reset here because the flag is static and would otherwise carry over from a previous
        // load.
        associativeLevels = false;
        //busco que no haya ninguna columna llamada level, para poner los levels automaticamente!
        for (int i = 0; i < props.Length; i++)
        {
            if (props[i].Equals("Level"))
            {
                associativeLevels = true;
                break;
            }
        }

        List<T> rows = new List<T>();
        Dictionary<String, Dictionary<Object, List<T>>> seqLevels = null;
        if (associativeLevels)
        {
            cacheNonSeqLevels = new Dictionary<string, Dictionary<object, Dictionary<object, T>>>(10, new CustomStringComparer());  //type TIDs. vs TItems
            cacheNonSeqLevels.Add("Name", new Dictionary<object, Dictionary<object, T>>(5)); //NameDeItem vs level. vs Titem
        }
        else
        {
            // Sequential mode gathers each name's levels in growable lists and turns them into
            // arrays after the loop.
            seqLevels = new Dictionary<string, Dictionary<Object, List<T>>>(10, new CustomStringComparer());
            seqLevels.Add("Name", new Dictionary<Object, List<T>>(5));
            typeLevelCount = new Dictionary<string, int>(20);
        }


        // Each type cell ("int", "string", "float", "bool", "enum", "auto" or a type name) is
        // matched against the field by CheckForField and then used by PopulateField through its
        // first letter.
        string[] types = text[startRow + 1].TrimEnd('\r', '\n').Split(',');

        // A column with no public field of the same name and exactly the declared type is skipped
        // on every row.
        IList<int> ignoreIndices = getIngoreColums(props, types);
        T emptyItem = null;

        // The default row supplies values for empty cells; it starts as the first line and is
        // replaced by the first data row below.
        string[] currentDefaultRow = text[0].TrimEnd('\r', '\n').Split(',');
        String namePrefix = String.Empty;
        bool notFirstDefaultRow = false;

        int nameIndx = -1;
        for (int i = 0; i < props.Length; i++)
        {
            if (props[i].Equals("Name"))
            {
                nameIndx = i;
                break;
            }
        }

        // A title row at the top prefixes every cache name, e.g. "Units" turns "Archer" into
        // "Units_Archer"; a one-character title gets no underscore.
        if (hasDefaultName(currentDefaultRow))
        {
            namePrefix = getDefaultName(text[0].TrimEnd('\r', '\n').Split(','));
            if (namePrefix.Length > 1)
            {
                namePrefix = namePrefix + "_";
            }
        }

        // One-based level counter for sequential mode, restarted whenever a new name begins.
        int actualLevel = 1;
        for (int i = startRow + 2; i < text.Length; i++)
        {

            String[] row = text[i].TrimEnd('\r', '\n').Split(',');

            if (needProcess)
            {
                postProcessText(row);
            }

            if (hasDefaultName(row))
            {
                // A title row further down starts a new section; its prefix always gets "_", and
                // with the loop's own increment reading resumes three rows below the title.
                namePrefix = getDefaultName(row) + "_";
                i = i + 2; // saltear la fila de types y fila de credits
            }
            else
            {

                // A repeated header row, found by the literal "Name" in the name column, is
                // skipped together with the type row after it.
                if (nameIndx != -1 && nameIndx < row.Length && row[nameIndx].Equals("Name"))
                {
                    i = i + 1;
                }
                else
                {

                    if (!notFirstDefaultRow)
                    {
                        currentDefaultRow = row;
                        notFirstDefaultRow = true;
                        actualLevel = 1;

                    }
                    else if (nameIndx != -1 && nameIndx < row.Length && !row[nameIndx].Equals(string.Empty) && !currentDefaultRow[nameIndx].Equals(row[nameIndx]))
                    {
                        currentDefaultRow = row;
                        actualLevel = 1;
                    }

                    emptyItem = Activator.CreateInstance<T>();

                    // A row shorter than the header creates no cached item, yet OnCreationComplete
                    // still runs on the new instance and the level counter still advances.
                    if (row.Length >= props.Length)
                    {
                        // For AbilityModel and EffectModel, empty cells get fixed fallbacks
                        // instead of the default row's cells.
                        bool useDefaultRow = (typeof(T) != typeof(AbilityModel) && typeof(T) != typeof(EffectModel));
                        populateItem(emptyItem, props, types, row, currentDefaultRow, ignoreIndices, actualLevel, useDefaultRow);
                        //seteo el nombre en la posicion deseada
                        String rawName = (String)typeof(T).GetField("Name").GetValue(emptyItem);
                        object itemName = namePrefix + rawName;
                        // A continuation row with an empty Name is filed under the default row's
                        // name, keeping all its levels together.
                        if (String.IsNullOrEmpty(rawName))
                        {
                            itemName = namePrefix + currentDefaultRow[nameIndx];
                        }
                        if (associativeLevels)
                        {
                            FieldInfo levelField = emptyItem.GetType().GetField("Level");
                            int itemLevel = (int)levelField.GetValue(emptyItem);


                            if (!cacheNonSeqLevels["Name"].ContainsKey(itemName))
                            {
                                cacheNonSeqLevels["Name"].Add(itemName, new Dictionary<object, T>(1));
                            }
                            // Dictionary.Add throws if the same name already has an item at this
                            // Level.
                            cacheNonSeqLevels["Name"][itemName].Add(itemLevel, emptyItem);

                        }
                        else
                        {
                            if (!seqLevels["Name"].ContainsKey(itemName))
                            {
                                seqLevels["Name"].Add(itemName, new List<T>(1));
                            }

                            seqLevels["Name"][itemName].Add(emptyItem);

                            // Counts rows per TID text, which gives the level count per TID in
                            // sequential mode.
                            FieldInfo tidField = typeof(T).GetField("TID");
                            if (tidField != null)
                            {
                                String tidValue = tidField.GetValue(emptyItem).ToString();
                                if (typeLevelCount.ContainsKey(tidValue))
                                {
                                    typeLevelCount[tidValue] = typeLevelCount[tidValue] + 1;
                                }
                                else
                                {
                                    typeLevelCount.Add(tidValue, 1);
                                }
                            }
                        }

                        rows.Add(emptyItem);
                    }

                    // OnCreationComplete is declared on BaseModel, so it is always found, and an
                    // override in T is the one that runs.
                    MethodInfo onCreationComplete = typeof(T).GetMethod("OnCreationComplete");
                    onCreationComplete.Invoke(emptyItem, null);
                    actualLevel++;
                }

            }
        }

        // Only the "Name" key exists at this point; other property caches are added later by
        // findByProperty.
        if (!associativeLevels)
        {
            cacheSeqLevels = new Dictionary<String, Dictionary<Object, T[]>>(seqLevels.Count, new CustomStringComparer());
            foreach (String propKey in seqLevels.Keys)
            {
                var propValue = seqLevels[propKey];
                var propValueCache = new Dictionary<Object, T[]>(propValue.Count);

                foreach (Object propValueKey in propValue.Keys)
                {
                    var items = propValue[propValueKey];
                    propValueCache.Add(propValueKey, items.ToArray());
                }

                cacheSeqLevels.Add(propKey, propValueCache);
            }
        }

        rowsDoc = rows.ToArray();

        // An optional public OnLoadComplete on T, invoked with no target, runs once after all rows
        // are cached.
        MethodInfo OnLoadComplete = typeof(T).GetMethod("OnLoadComplete");
        if (OnLoadComplete != null)
        {
            OnLoadComplete.Invoke(null, null);
        }
    }

    /// <summary>
    /// Collects the indices of columns that fail CheckForField, with a debug log per column when
    /// debugging messages are on.
    /// </summary>
    private static IList<int> getIngoreColums(string[] props, string[] types)
    {
        IList<int> ignoreIndices = new List<int>();
        for (int col = 0; col < props.Length; col++)
        {
            if (CheckForField(props[col], types[col]))
            {

                if (SHOW_DEBUGGING_MESSAGES)
                {
                    Debug.Log("Including column " + col + " named " + props[col] + " in import.");
                }
            }
            else
            {
                ignoreIndices.Add(col);
                if (SHOW_DEBUGGING_MESSAGES)
                {
                    Debug.LogError("!!>>>>Error parsing column " + col + ", named \"" + props[col] + "\" of type " + types[col] + "; column will be ignored.   !!!!!");
                }
            }
        }

        return ignoreIndices;
    }

    /// <summary>
    /// Fills each kept column from the row's cell, with the default row's cell at the same index
    /// passed as its fallback.
    /// </summary>
    private static void populateItem(T item, String[] props, String[] types, String[] row, String[] defaultRow, IList<int> ignoreCols, int levelAuto, bool useDefaultRow)
    {
        for (int i = 0; i < props.Length; i++)
        {
            if (!ignoreCols.Contains(i))
            {
                item.PopulateField(props[i], types[i], props[i], row[i], defaultRow[i], useDefaultRow);
            }
        }

        // In sequential mode Level is overwritten with the row-order counter, whatever its column
        // held.
        if (!associativeLevels)
        {
            FieldInfo levelField = item.GetType().GetField("Level");
            if (levelField != null)
            {
                levelField.SetValue(item, levelAuto);
            }
        }
    }

    public virtual void OnCreationComplete()
    {
    }

    /// <summary>
    /// The name must include any section prefix; a level beyond the last falls back to the first
    /// entry.
    /// </summary>
    public static T FindByName(String nameValue, int level = 1)
    {
        return getItem("Name", nameValue, level);
    }

    public static T[] FindByNameAll(String nameValue)
    {
        return getItems("Name", nameValue);
    }

    /// <summary>
    /// Goes through findByProperty, which builds the TID cache on its first call.
    /// </summary>
    public static T getByTID(object TIDValue, int level = 1)
    {
        return findByProperty("TID", TIDValue, level);
    }

    public static IList<T> getAllLevelsByTID(object tid)
    {
        return FindAllByProperty("TID", tid);
    }

    /// <summary>
    /// Returns the cached array itself rather than a copy.
    /// </summary>
    public static T[] getAllExcelRows()
    {
        return rowsDoc;
    }

    //return en orden los level 1 de todos los elementos en un array.
    public static T[] getAllExcelRowsFirstLevel()
    {
        if (associativeLevels)
        {
            Debug.LogError("getAllExcelRowsFirstLevel:: Method Not tested with associative levels");
            // Takes the first level enumerated for each name.
            List<T> firstLevels = new List<T>(cacheNonSeqLevels["Name"].Count);
            foreach (IDictionary<Object, T> levels in cacheNonSeqLevels["Name"].Values)
            {
                foreach (T item in levels.Values)
                {
                    firstLevels.Add(item);
                    break;
                }
            }

            return firstLevels.ToArray();
        }
        else
        {
            // Sized by the number of distinct TIDs and filled with the Level 1 rows in sheet
            // order; extra Level 1 rows are dropped and unfilled slots stay null.
            T[] firstLevels = new T[typeLevelCount.Count];
            int index = 0;
            for (int i = 0; i < rowsDoc.Length; i++)
            {
                if (rowsDoc[i].Level == 1 && index < firstLevels.Length)
                {
                    firstLevels[index++] = rowsDoc[i];
                }
            }

            return firstLevels;
        }


    }


    /// <summary>
    /// Returns null when T has no such field or the value's runtime type differs from the field
    /// type, e.g. an int passed for an enum field.
    /// </summary>
    public static T findByProperty(string prop, object value, int level = 1)
    {

        if (typeof(T).GetField(prop) == null || typeof(T).GetField(prop).FieldType != value.GetType())
        {
            return null;
        }

        bool hasProp = false;
        if (associativeLevels)
        {
            hasProp = cacheNonSeqLevels.ContainsKey(prop);
        }
        else
        {
            hasProp = cacheSeqLevels.ContainsKey(prop);
        }

        if (hasProp)
        {
            return getItem(prop, value, level);
        }

        if (associativeLevels)
        {
            // Each item is keyed by its property value and then its level; Add throws if two items
            // with the same value share a level.
            cacheNonSeqLevels.Add(prop, new Dictionary<object, Dictionary<object, T>>());

            foreach (IDictionary<Object, T> levels in cacheNonSeqLevels["Name"].Values)
            {
                int count = levels.Count;
                foreach (int itemLevel in levels.Keys)
                {
                    T item = levels[itemLevel];
                    object propValue = typeof(T).GetField(prop).GetValue(item);
                    if (!cacheNonSeqLevels[prop].ContainsKey(propValue))
                    {
                        cacheNonSeqLevels[prop].Add(propValue, new Dictionary<object, T>(count));
                    }

                    cacheNonSeqLevels[prop][propValue].Add(itemLevel, item);
                }
            }
        }
        else
        {
            // Each item goes into the slot of its level index, in an array sized to its name's
            // level count, e.g. three Archer levels with TID X give X the array [L1, L2, L3].
            cacheSeqLevels.Add(prop, new Dictionary<Object, T[]>());
            foreach (T[] items in cacheSeqLevels["Name"].Values)
            {
                int size = items.Length;
                for (int i = 0; i < size; i++)
                {
                    object propValue = typeof(T).GetField(prop).GetValue(items[i]);
                    if (!cacheSeqLevels[prop].ContainsKey(propValue))
                    {
                        cacheSeqLevels[prop].Add(propValue, new T[size]);
                    }

                    cacheSeqLevels[prop][propValue][i] = items[i];
                }
            }
        }

        return getItem(prop, value, level);
    }

    //si no encuentra levels para esa prop, esta MAL!.
    public static List<T> FindAllByProperty(string prop, object value)
    {

        // Uses the property cache if it was built; otherwise it scans all items without building
        // one, returning an empty list rather than null when nothing matches.
        FieldInfo propField = typeof(T).GetField(prop);
        if (propField == null || propField.FieldType != value.GetType())
        {
            return null;
        }
        List<T> result = null;

        if (associativeLevels)
        {

            if (cacheNonSeqLevels.ContainsKey(prop))
            {
                Dictionary<Object, T> property;
                if (!cacheNonSeqLevels[prop].TryGetValue(value, out property))
                {
                    return null;
                }
                result = new List<T>(property.Count);

                foreach (T item in property.Values)
                {
                    result.Add(item);
                }

                return result;
            }

            result = new List<T>(cacheNonSeqLevels["Name"].Count);

            foreach (IDictionary<Object, T> levels in cacheNonSeqLevels["Name"].Values)
            {
                foreach (T item in levels.Values)
                {
                    // Compares boxed field values with Equals, so the value must have the field's
                    // exact type to match.
                    if (propField.GetValue(item).Equals(value))
                    {
                        result.Add(item);
                    }

                }
            }
        }
        else
        {
            Dictionary<Object, T[]> propLevels;
            if (cacheSeqLevels.TryGetValue(prop, out propLevels))
            {
                T[] items;
                if (propLevels.TryGetValue(value, out items))
                {
                    return new List<T>(items);
                }

                return null;
            }
            result = new List<T>(cacheSeqLevels["Name"].Count);
            foreach (T[] items in cacheSeqLevels["Name"].Values)
            {
                int size = items.Length;
                for (int i = 0; i < size; i++)
                {
                    if (propField.GetValue(items[i]).Equals(value))
                    {
                        result.Add(items[i]);
                    }
                }
            }
        }

        return result;
    }


    /// <summary>
    /// Maps a one-based level to an array index; asking for level 4 of 3 returns level 1.
    /// </summary>
    private static T getLevel(T[] rows, int level)
    {
        int propIndx = level - 1;  //como el array esta seteado en 1, el array para un Item empieza en 0
        int realIndx = propIndx >= rows.Length ? 0 : propIndx;  //si me piden un nivel que no existe me da el nivel 1.
        return rows[realIndx];
    }

    private static T getAssociativeLevel(IDictionary<int, T> associativeLevels, int level)
    {
        return associativeLevels[level];
    }

    /// <summary>
    /// The cache for prop must already exist; a missing value returns null.
    /// </summary>
    private static T getItem(string prop, object value, int level)
    {
        T item = null;
        if (associativeLevels)
        {
            Dictionary<Object, T> levelsByNumber;
            if (cacheNonSeqLevels[prop].TryGetValue(value, out levelsByNumber) && !levelsByNumber.TryGetValue(level, out item))
            {
                item = levelsByNumber.Values.First();  // a level that does not exist gives the first one, as without a Level column
            }
        }
        else
        {
            T[] levels;
            if (cacheSeqLevels[prop].TryGetValue(value, out levels))
            {
                int propIndx = level - 1;  //como el array esta seteado en 1, el array para un Item empieza en 0
                // E.g. with three levels, level 5 gives propIndx 4, which is out of range, so
                // index 0 is returned.
                int realIndx = propIndx >= levels.Length ? 0 : propIndx;  //si me piden un nivel que no existe me da el nivel 1.
                return levels[realIndx];
            }
        }

        return item;
    }

    /// <summary>
    /// In sequential mode the cached array itself is returned, not a copy.
    /// </summary>
    private static T[] getItems(string prop, object value)
    {
        if (associativeLevels)
        {
            Dictionary<Object, T> levelsByNumber;
            if (cacheNonSeqLevels[prop].TryGetValue(value, out levelsByNumber))
            {
                return levelsByNumber.Values.ToArray();
            }

            return null;
        }

        T[] levels;
        if (cacheSeqLevels[prop].TryGetValue(value, out levels))
        {
            return levels;
        }

        return null;
    }

    /// <summary>
    /// Returns one value per loaded item, grouped by name in cache order, or null if T has no such
    /// field.
    /// </summary>
    public static IList<Object> getPropertyColumn(string prop)
    {
        IList<Object> ret = new List<Object>();

        if (typeof(T).GetField(prop) == null)
        {
            return null;
        }

        if (associativeLevels)
        {
            foreach (IDictionary<Object, T> levels in cacheNonSeqLevels["Name"].Values)
            {
                foreach (T item in levels.Values)
                {
                    object obj = typeof(T).GetField(prop).GetValue(item);
                    ret.Add(obj);
                }
            }
        }
        else
        {
            foreach (IList<T> item in cacheSeqLevels["Name"].Values)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    object obj = typeof(T).GetField(prop).GetValue(item[i]);
                    ret.Add(obj);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns -1 when the TID is unknown; sequential mode reads the row count stored under the
    /// TID's text.
    /// </summary>
    public static int getLevelCount(TID TID)
    {
        int val = 0;
        if (associativeLevels)
        {
            IList<T> levels = getAllLevelsByTID(TID);
            return (levels == null || levels.Count == 0) ? -1 : levels.Count;
        }
        if (!typeLevelCount.TryGetValue(TID.ToString(), out val))
        {
            val = -1;
        }

        return val;
    }

    /// <summary>
    /// Returns null once at the last level, e.g. Level 3 when the TID has three rows.
    /// </summary>
    public T getNextLevel(TID TID)
    {
        T ret = null;
        int nextlevel = Level + 1;
        if (nextlevel <= getLevelCount(TID))
        {
            ret = getByTID(TID, nextlevel);
        }

        return ret;
    }

    //indicates if a given model is a unique one (i.e. it's not a leveled model)
    public static bool isUniqueLevel(TID TID)
    {
        bool res = false;
        if (getAllLevelsByTID(TID).Count == 1)
        {
            res = true;
        }

        return res;
    }

    /// <summary>
    /// Has no bounds check: past the last level the lookup falls back to the first entry.
    /// </summary>
    public T getBMNextLevel(TID TID)
    {
        return getByTID(TID, Level + 1);
    }
    public T getBMFirstLevel(TID TID)
    {
        return getByTID(TID, 1);
    }
    public T getBMLastLevel(TID TID)
    {
        int lastLevel = getLevelCount(TID);
        // Mathf.Max keeps the level at 1 when the count is -1.
        return getByTID(TID, Mathf.Max(1, lastLevel));
    }

    /// <summary>
    /// Needs an exact type match; a subclass or convertible type does not count.
    /// </summary>
    static bool CheckForField(string prop, string type)
    {
        return typeof(T).GetField(prop) != null && typeof(T).GetField(prop).FieldType == ParseType(type, prop);
    }

    /// <summary>
    /// "auto" maps to int, "enum" to the field's own enum type; any other text goes to
    /// Type.GetType, which gives null for an unknown name, so that column is ignored.
    /// </summary>
    static Type ParseType(string type, string prop)
    {
        if (type == "auto")
            return typeof(int);
        if (type == "int")
            return typeof(int);
        if (type == "string" || type == "String")
            return typeof(string);
        if (type == "float")
            return typeof(float);
        if (type == "bool")
            return typeof(bool);

        if (type == "enum" && typeof(T).GetField(prop) != null && typeof(T).GetField(prop).FieldType.IsEnum)
        {
            return typeof(T).GetField(prop).FieldType;
        }
        return Type.GetType(type);
    }

    /// <summary>
    /// Any conversion exception yields -1.
    /// </summary>
    static int ParseInt(string value)
    {
        int retVal = -1;
        try
        {
            retVal = Convert.ToInt32(value);
        }
        catch (Exception)
        {
            if (SHOW_DEBUGGING_MESSAGES)
            {
                Debug.Log("Parse error attempting to import value " + value + " as int; reverting to default of -1.");
            }

            retVal = -1;
        }

        return retVal;
    }

    /// <summary>
    /// Any conversion exception yields -1.
    /// </summary>
    static float ParseFloat(string value, string defaultValue)
    {
        float retVal = -1;
        try
        {
            retVal = Convert.ToSingle(value);
        }
        catch (Exception)
        {
            if (SHOW_DEBUGGING_MESSAGES)
            {
                Debug.Log("Parse error attempting to import value " + value + " as float; reverting to default of -1f.");
            }
            retVal = -1f;
        }

        return retVal;
    }

    /// <summary>
    /// Chooses the parser by the first letter of the type cell; type text starting with another
    /// letter, such as "auto", reaches the default branch and leaves the field unchanged.
    /// </summary>
    void PopulateField(string prop, string propType, string fieldName, string value, string defaultValue, bool useDefaultRow)
    {
        FieldInfo fi = this.GetType().GetField(fieldName);
        if (SHOW_DEBUGGING_MESSAGES)
        {
            Debug.Log("POPULATING " + prop + "/" + propType + " FIELD " + fi + " WITH VALUE " + value + " DEFAULT VALUE " + defaultValue);
        }

        switch (propType[0])
        {
            case 'i':
                // The fallback passed to ParseUtils is the default row's cell when useDefaultRow
                // is set, otherwise a fixed value.
                fi.SetValue(this, ParseUtils.parseInt(value, useDefaultRow ? defaultValue : "0"));
                break;

            case 's':
            case 'S':
                fi.SetValue(this, ParseUtils.parseString(value, useDefaultRow ? defaultValue : string.Empty));
                break;
            case 'f':
                fi.SetValue(this, ParseUtils.parseFloat(value, useDefaultRow ? defaultValue : "0"));
                break;
            case 'b':
                fi.SetValue(this, ParseUtils.parseBool(value, useDefaultRow ? defaultValue : "FALSE"));
                break;

            case 'e':
                Type tipoEnum = this.GetType().GetField(fieldName).FieldType;

                // The field is set only if the cell or the default cell has text, and the enum
                // parser always gets the default row's cell.
                if (!value.Equals(string.Empty) || !defaultValue.Equals(string.Empty))
                {
                    fi.SetValue(this, ParseUtils.parseEnum(tipoEnum, value, defaultValue));
                }

                break;

            default:
                Debug.Log("cannot parse type " + propType);
                break;
        }
    }

    public static void printAllExcelRows()
    {
        IList<T> all = getAllExcelRows();
        for (int i = 0; i < all.Count; i++)
        {
            Debug.Log(all[i].ToString());
        }
    }

    /// <summary>
    /// Writes the mode flag, the rows, then the caches of that mode, including property caches
    /// built so far; desSerialize must read them in the same order.
    /// </summary>
    public static void serialize(Stream stream)
    {
        System.Runtime.Serialization.IFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        binaryFormatter.Serialize(stream, associativeLevels);
        binaryFormatter.Serialize(stream, rowsDoc);
        if (associativeLevels)
        {
            binaryFormatter.Serialize(stream, cacheNonSeqLevels);
        }
        else
        {
            binaryFormatter.Serialize(stream, cacheSeqLevels);
            binaryFormatter.Serialize(stream, typeLevelCount);
        }
    }

    /// <summary>
    /// Restores all static state without parsing any text, replacing what a previous load left.
    /// </summary>
    public static void desSerialize(Stream stream)
    {
        System.Runtime.Serialization.IFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        associativeLevels = (bool)binaryFormatter.Deserialize(stream);

        rowsDoc = (T[])binaryFormatter.Deserialize(stream);
        if (associativeLevels)
        {
            cacheNonSeqLevels = (Dictionary<String, Dictionary<Object, Dictionary<Object, T>>>)binaryFormatter.Deserialize(stream);
        }
        else
        {
            cacheSeqLevels = (Dictionary<String, Dictionary<Object, T[]>>)binaryFormatter.Deserialize(stream);
            typeLevelCount = (Dictionary<String, int>)binaryFormatter.Deserialize(stream);
        }
    }
}
