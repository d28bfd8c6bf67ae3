using System;
using System.IO;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


// It is not safe to copy streaming assets folder to external area on the flight vs writing files during the flight.

public class InputOutputString : MonoBehaviour
{
	public static void init()
	{
		EDITOR_PATH = "file://"+Application.streamingAssetsPath;
		ANDROID_PATH = "jar:file://" + Application.dataPath + "!/assets";
		IOS_PATH = "file://" + Application.dataPath +  "/Raw";

		if(Application.platform == RuntimePlatform.WindowsEditor ||
		   Application.platform == RuntimePlatform.OSXEditor ||
		   Application.platform == RuntimePlatform.WindowsPlayer ||
		   Application.platform == RuntimePlatform.OSXPlayer)
		{
			_currentPath = EDITOR_PATH;
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			//No need to do external streaming asset on Android
			_currentPath = ANDROID_PATH;
		}
		else
		{
			// No need to copy it externally. They are already readable by Application.streamingAssetsPath
			_currentPath = IOS_PATH;
		}
		
		initialized = true;
	}
	
	private static string EDITOR_PATH = null;
	private static string ANDROID_PATH;
	private static string IOS_PATH;

	private static bool initialized = false;
	
	private static String _currentPath;

	public static String readFile(String fileName)
	{
		if(!initialized)
		{
			init();
		}

		String resultPath = _currentPath + "/" + fileName;
		WWW result = new WWW (resultPath);
		while (!result.isDone) { }
		
		return result.text;
	}

	public static String getConcatPath(String fileName)
	{
		if(!initialized)
		{
			init();
		}

		String theFilePath = _currentPath + "/" + fileName;
		
		return theFilePath;
	}
	
	public static bool deleteFile(String fileName)
	{
		return false;
	}
	
	public static void saveFile(String fileName, String data)
	{
		if(!initialized)
		{
			init();
		}
		String theFilePath = Application.streamingAssetsPath + "/" + fileName;
		var sr = new StreamWriter(theFilePath);

		sr.WriteLine (data);
		sr.Flush();
		sr.Dispose();
		sr.Close();
	}

	public static void saveFileFromServer(String data){
	}

	public static void loadFileFromServer()
	{
	}
	
	public static FileInfo[] getDirFiles(String dirFile){
		var info = new DirectoryInfo(dirFile);
		FileInfo[] fileInfo = info.GetFiles("*.*");
		
		return fileInfo;
		
	}

}
