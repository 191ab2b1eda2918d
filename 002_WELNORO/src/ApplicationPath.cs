using UnityEngine;

/// <summary>
/// Where the app may write its files. On this platform the internal files folder and the external
/// one are both the persistent data folder.
/// </summary>
public class ApplicationPath
{
	public static string persistentDataPath
	{
		get { return Application.persistentDataPath; }
	}

	// 内部ストレージ
	public static string filesDir
	{
		get { return Application.persistentDataPath; }
	}

	// 外部ストレージ
	public static string externalFilesDir
	{
		get { return Application.persistentDataPath; }
	}

	/// <summary>
	/// The path under the internal files folder, or under the persistent data folder when there is
	/// no internal one. The given path starts with "/", e.g. "/PlayData.dat".
	/// </summary>
	public static string PersistentPathPreferInternal(string path)
	{
		string dir = filesDir;
		if (string.IsNullOrEmpty(dir))
		{
			dir = persistentDataPath;
		}
		return dir + path;
	}
}
