// Stand-in for the engine's Application: the program's folders (streaming assets next to the program, persistent data in a
// folder that GAME_DATA_DIR or persistentDataPath's setter can move), platform, version, Quit, OpenURL (logged),
// logMessageReceived (raised by Debug), and the old additive level load.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        static string persistent;

        static string ProgramDir { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static string dataPath { get { return ProgramDir; } }
        public static string streamingAssetsPath { get { return Path.Combine(ProgramDir, "StreamingAssets"); } }
        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    persistent = string.IsNullOrEmpty(env) ? Path.Combine(ProgramDir, "PersistentData") : env;
                }
                Directory.CreateDirectory(persistent);
                return persistent;
            }
            set { persistent = value; }
        }

        public static bool isPlaying { get { return true; } }
        // The stand-in plays the desktop player the game knows (its desktop branches name only Windows and OS X); settable for tests.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static string version { get; set; } = "1.0";

        /// <summary>Sends OnApplicationQuit to every behaviour and marks the loop as quitting; the start program then stops.</summary>
        public static void Quit()
        {
            if (EngineLoop.isQuitting) return;
            EngineLoop.isQuitting = true;
            EngineLoop.SendToAll("OnApplicationQuit");
        }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void LoadLevelAdditive(string name) { SceneManager.LoadScene(name, LoadSceneMode.Additive); }

        // Called by Debug for every message.
        internal static void raiseLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
