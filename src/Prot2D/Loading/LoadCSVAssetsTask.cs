using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Prot2D.Loading
{
    /// <summary>
    /// Loads every game data table of ExcelMaster from its CSV text, one table a frame:
    /// StreamingAssets/csv/&lt;table key&gt;.csv is read with the engine's file reading and handed to
    /// BaseModel&lt;T&gt;.workWithData, with the table's containsComas as the switch for quoted text.
    /// A table that is missing or does not parse is logged and the task fails once all tables were
    /// tried. Once every table has loaded, a reload of the game does not read them again.
    /// </summary>
    public class LoadCSVAssetsTask : Task
    {
        public const string CSV_FOLDER = "csv";
        public const string CSV_EXTENSION = ".csv";

        private static bool csvLoaded = false;

        public LoadCSVAssetsTask(StartGameFlow startGameFlow, Task[] startTaskDependences, Task[] endTaskDependences)
        : base(TaskID.LoadCSVAssets, startGameFlow, startTaskDependences, endTaskDependences)
        {
        }

        public override void execute()
        {
            _Start_Watch();

            state = Task.State.Doing;

            if (csvLoaded)
            {
                setProgress(1);
                state = Task.State.ReadyToComplete;
                return;
            }

            startGameFlow.StartCoroutine(loadTables());
        }

        public override void executeComplete()
        {
            state = Task.State.Completed;
            _Stop_Watch();
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// Path of a table's CSV file, relative to StreamingAssets.
        /// </summary>
        public static string getCSVPath(string tableKey)
        {
            return CSV_FOLDER + "/" + tableKey + CSV_EXTENSION;
        }

        //------------------------------------------------------------------------
        IEnumerator loadTables()
        {
            Dictionary<string, ExcelMaster.ExcelInfo> tables = new ExcelMaster().excelTypes;
            int total = tables.Count;
            int done = 0;
            int failed = 0;

            foreach (KeyValuePair<string, ExcelMaster.ExcelInfo> table in tables)
            {
                if (GameApplication.reLoading)
                    yield break;

                if (!loadTable(table.Key, table.Value))
                {
                    failed++;
                }

                done++;
                setProgress(done / (float)total);

                yield return null;
            }

            if (failed > 0)
            {
                Debug.LogError("LoadCSVAssetsTask: " + failed + " of " + total + " tables did not load");
                state = Task.State.Fail;
                yield break;
            }

            csvLoaded = true;
            state = Task.State.ReadyToComplete;
        }

        //------------------------------------------------------------------------
        private bool loadTable(string key, ExcelMaster.ExcelInfo info)
        {
            string path = getCSVPath(key);
            WWW file = new WWW(InputOutputString.getConcatPath(path));
            while (!file.isDone) { }

            if (!string.IsNullOrEmpty(file.error) || string.IsNullOrEmpty(file.text))
            {
                Debug.LogError("LoadCSVAssetsTask: no data for table " + key + " (" + path + "): " + file.error);
                return false;
            }

            MethodInfo workWithData = info.type.GetMethod("workWithData", BindingFlags.Public | BindingFlags.Static);
            try
            {
                workWithData.Invoke(null, new object[] { file.text, info.containsComas });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError("LoadCSVAssetsTask: table " + key + " (" + path + ") does not parse: " + e.InnerException);
                return false;
            }

            return true;
        }
    }
}
