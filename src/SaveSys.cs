/*
 * The player's small saved settings and flags (volumes, tutorial hints, counters) as key/string
 * pairs. Every value is kept on the device (PlayerPrefs); a value set with Mode.LocalAndServer is
 * also sent to the game server, which keeps the player's values so that they follow the player to
 * another device. At start-up DownloadSaveSystemTask calls downloadFromServer: the server's values
 * replace the local ones and OnGetValuesFromServer is raised.
 *
 * Server routes (JSON, with the player's credentials): GET <server>/savesys answers the object of
 * all the player's values {"key":"value",...}; POST <server>/savesys with {"key":"value"} stores
 * one value.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Warlanders.Networking;

public class SaveSys : Singleton<SaveSys>
{
	public enum Mode
	{
		Local,
		LocalAndServer
	}

	public event Action OnGetValuesFromServer;

	// PlayerPrefs key holding the names of the saved keys (one a line), so deleteAll removes only
	// them
	private const string KEYS_PREF = "SaveSys.keys";
	private const string SERVER_ROUTE = "/savesys";

	private HashSet<string> keys;
	private bool valuesFromServer;

	public SaveSys() {
		keys = new HashSet<string>();
		string[] names = PlayerPrefs.GetString(KEYS_PREF, string.Empty).Split('\n');
		for (int i = 0; i < names.Length; i++) {
			if (names[i].Length > 0) {
				keys.Add(names[i]);
			}
		}
	}

	//---------------------------------------------------------------------------------------------

	public string getString(string key, string defaultValue, Mode mode = Mode.Local) {
		if (!keys.Contains(key)) {
			return defaultValue;
		}
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public void setString(string key, string value, Mode mode = Mode.Local, Action<bool> onSaved = null) {
		storeLocal(key, value);
		PlayerPrefs.Save();

		if (mode == Mode.LocalAndServer) {
			sendToServer(key, value, onSaved);
		} else if (onSaved != null) {
			onSaved(true);
		}
	}

	// Is a value kept for key, other than emptyValue?
	public bool existKey(string key, string emptyValue) {
		return keys.Contains(key) && PlayerPrefs.GetString(key, emptyValue) != emptyValue;
	}

	public bool isValueSettedFromServer() {
		return valuesFromServer;
	}

	// Forgets every value kept on the device (the server's copy stays).
	public void deleteAll() {
		foreach (string key in keys) {
			PlayerPrefs.DeleteKey(key);
		}
		keys.Clear();
		PlayerPrefs.DeleteKey(KEYS_PREF);
		PlayerPrefs.Save();
	}

	//---------------------------------------------------------------------------------------------
	// Server

	// Asks the server for the player's values; onComplete(true) once they are in.
	public void downloadFromServer(Action<bool> onComplete) {
		new GameClient().GET(URL.getServer() + SERVER_ROUTE, null, (Response response) => {
			bool ok = response != null && response.Succeeded;
			if (ok) {
				JSONNode values = string.IsNullOrEmpty(response.Result) ? null : JSONNode.Parse(response.Result);
				setValuesFromServer(values);
			} else {
				Debug.LogWarning("SaveSys: the values could not be downloaded");
			}
			if (onComplete != null) {
				onComplete(ok);
			}
		});
	}

	// Keeps the server's values (they win over the local ones) and tells the listeners.
	public void setValuesFromServer(JSONNode values) {
		JSONClass obj = values as JSONClass;
		if (obj != null) {
			foreach (KeyValuePair<string, JSONNode> pair in obj) {
				storeLocal(pair.Key, pair.Value.Value);
			}
			PlayerPrefs.Save();
		}
		valuesFromServer = true;
		if (OnGetValuesFromServer != null) {
			OnGetValuesFromServer();
		}
	}

	private void sendToServer(string key, string value, Action<bool> onSaved) {
		JSONClass body = new JSONClass();
		body[key] = value;
		new GameClient().POST(URL.getServer() + SERVER_ROUTE, null, body.ToString(), (Response response) => {
			bool ok = response != null && response.Succeeded;
			if (!ok) {
				Debug.LogWarning("SaveSys: " + key + " could not be sent to the server");
			}
			if (onSaved != null) {
				onSaved(ok);
			}
		});
	}

	private void storeLocal(string key, string value) {
		PlayerPrefs.SetString(key, value ?? string.Empty);
		if (keys.Add(key)) {
			PlayerPrefs.SetString(KEYS_PREF, string.Join("\n", new List<string>(keys).ToArray()));
		}
	}
}
