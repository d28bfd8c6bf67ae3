/*
 * Records each message Unity reports through Application.logMessageReceived while enabled, and
 * ConsoleWindow lists them in a scroll view tinted by log type, with Clear and Collapse controls.
 * The toggle key flips show, an on-screen button opens the DebugConsole overlay, and Start
 * attaches a newly written save file to that overlay's full-log email.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Opencoding.Console;
using Opencoding.Shared.Utils;

public class Console : MonoBehaviour {
	const int margin = 20;

	/// <summary>
	/// Screen.width is read once, when the component is created, so the 100-pixel-wide button sits
	/// flush with the right edge at that moment.
	/// </summary>
	Rect consoleRect =  new Rect(Screen.width - 100, 50, 100, 30);
	/// <summary>
	/// The very wide rectangle makes the top 20 pixels of the whole window a drag handle.
	/// </summary>
	Rect titleBarRect = new Rect(0, 0, 10000, 20);
	GUIContent clearLabel = new GUIContent("\n Clear \n", "Clear the contents of the console.");
	GUIContent collapseLabel = new GUIContent("Collapse", "Hide repeated messages.");

	Vector2 scrollPosition;

	public bool show;
	public bool collapse;

	// Visual element of the console.
	private static readonly Dictionary<LogType, Color> logTypeColors = new Dictionary<LogType, Color>
 {
  { LogType.Assert, Color.white },
  { LogType.Error, Color.red },
  { LogType.Exception, Color.red },
  { LogType.Log, Color.white },
  { LogType.Warning, Color.yellow },
 };

 public KeyCode toggleKey = KeyCode.BackQuote;

 List<Log> logs = new List<Log>();

	struct Log
	{
	 public string message;
	 public string stackTrace;
	 public LogType type;
	}

	void Start()
	{
		// Each time the full-log email is prepared, this handler writes a small file under
		// persistentDataPath, attaches it, appends a note to the body, replaces the recipient and
		// then returns true.
		DebugConsole.CompleteLogEmailPreprocessor += email =>
		{
			File.WriteAllText(Application.persistentDataPath + "/save.dat", "Imaginary Save File");
			// Alter the email
			email.Attachments.Add(new Email.Attachment(Application.persistentDataPath + "/save.dat", "application/octet-stream"));
			email.Message += "\n\nYour imaginary save file is attached!";
			email.ToAddress = "qa.reports@studio.example";
			return true;
		};
	}

 void OnEnable() {
  Application.logMessageReceived += HandleLog;
 }

 void OnDisable() {
  Application.logMessageReceived -= HandleLog;
 }

 void Update() {
  if (Input.GetKeyDown(toggleKey)) {
   show = !show;
  }
 }

	void OnGUI()
	{
		if (GUI.Button(consoleRect, "console"))
		{
			show = true;

			if (show)
			{
				DebugConsole.Instance.ShowConsoleInstantly();
			}
		}
	}

 void ConsoleWindow(int windowID) {
  scrollPosition = GUILayout.BeginScrollView(scrollPosition);

  // Iterate through the recorded logs.
  for (var i = 0; i < logs.Count; i++) {
   var log = logs[i];

			// Combine identical messages if collapse option is chosen.
			if (collapse) {
    // A message is skipped only when its text matches the entry just before it, so A, A, B, A is
    // shown as A, B, A.
    var sameMessage = i > 0 && log.message == logs[i - 1].message;
    if (sameMessage) {
     continue;
    }
   }

   // Change the text color according to the log type.
   GUI.contentColor = logTypeColors[log.type];

   // Display the log message.
   GUILayout.Label(log.message + " - " + log.stackTrace);
  }
  GUILayout.EndScrollView();

  // Ensure GUI color is reset before drawing other components.
  GUI.contentColor = Color.white;

  // Hide options.
  GUILayout.BeginHorizontal();
  if (GUILayout.Button(clearLabel)) {
   logs.Clear();
  }
  collapse = GUILayout.Toggle(collapse, collapseLabel, GUILayout.ExpandWidth(false));
  GUILayout.EndHorizontal();

			// Allow the window to be dragged by its title bar.
		 GUI.DragWindow(titleBarRect);
	}

 void HandleLog(string message, string stackTrace, LogType type) {
  logs.Add(new Log {
   message = message,
   stackTrace = stackTrace,
   type = type,
  });
 }
}
