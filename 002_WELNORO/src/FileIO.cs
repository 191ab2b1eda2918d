using System;
using System.IO;
using UnityEngine;

/// <summary>
/// One data object of type T kept as a JSON file. is_internal picks the internal files folder
/// (true) or the external one (false).
/// </summary>
public class FileIO<T> where T : class
{
	private string dataName;
	private string fileName;

	public FileIO(string dataName, string fileName)
	{
		this.dataName = dataName;
		this.fileName = fileName;
	}

	private string GetPath(bool is_internal)
	{
		if (is_internal)
		{
			return ApplicationPath.PersistentPathPreferInternal("/" + fileName);
		}
		string dir = ApplicationPath.externalFilesDir;
		if (string.IsNullOrEmpty(dir))
		{
			dir = ApplicationPath.persistentDataPath;
		}
		return dir + "/" + fileName;
	}

	public bool CheckFile(bool is_internal)
	{
		return File.Exists(GetPath(is_internal));
	}

	public void SaveDataToFile(T data, bool is_internal)
	{
		string path = GetPath(is_internal);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, LitJson.JsonMapper.ToJson(data));
	}

	/// <summary>
	/// The stored object, or null when there is no file or it cannot be read.
	/// </summary>
	public T LoadDataFromFile(bool is_internal)
	{
		string path = GetPath(is_internal);
		if (!File.Exists(path))
		{
			return null;
		}
		try
		{
			return LitJson.JsonMapper.ToObject<T>(File.ReadAllText(path));
		}
		catch (Exception e)
		{
			Debug.LogError(dataName + ": " + e.Message);
			return null;
		}
	}

	public void DeleteFile(bool is_internal)
	{
		string path = GetPath(is_internal);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}
}
