using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Images from the web (banners, diver images, Facebook profile pictures). Each is downloaded
/// once and kept as a file under the data folder, one folder per TYPE; later requests read the
/// file.
/// </summary>
public class WebFileManager : SingletonMonoBehaviour<WebFileManager>
{
	public enum TYPE
	{
		BANNER,
		DIVER,
		FACEBOOK,
	}

	private class Request
	{
		public GameObject	obj;
		public string		tag;
		public string		name;
		public string		url;
		public TYPE			type;
	}

	private const string ROOT_PATH = "/webfile";

	private List<Request> requests = new List<Request>();
	private bool downloading = false;

	public bool IsDownloading
	{
		get { return downloading || requests.Count > 0; }
	}

	void Awake()
	{
		if (this != SingletonMonoBehaviour<WebFileManager>.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		if (!downloading && requests.Count > 0)
		{
			StartCoroutine(Download());
		}
	}

	/// <summary>
	/// The file name an image from url is kept under: the last part of its path.
	/// </summary>
	public string UrlToName(string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			return string.Empty;
		}
		string path = url;
		int query = path.IndexOfAny(new char[] { '?', '#' });
		if (query >= 0)
		{
			path = path.Substring(0, query);
		}
		return path.Substring(path.LastIndexOf('/') + 1);
	}

	private string GetPath(string name, TYPE type)
	{
		return ApplicationPath.PersistentPathPreferInternal(ROOT_PATH + "/" + type.ToString().ToLower() + "/" + name);
	}

	/// <summary>
	/// Puts the image at url on the UITexture of obj (or of its child at path tag), downloading it
	/// first when it is not kept yet. With obj null the image is only downloaded.
	/// </summary>
	public void Texture(GameObject obj, string tag, string url, TYPE type)
	{
		Texture(obj, tag, UrlToName(url), url, type);
	}

	/// <summary>
	/// As above, with the image kept under the file name given.
	/// </summary>
	public void Texture(GameObject obj, string tag, string name, string url, TYPE type)
	{
		if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(url))
		{
			return;
		}
		Request request = new Request();
		request.obj = obj;
		request.tag = tag;
		request.name = name;
		request.url = url;
		request.type = type;
		if (File.Exists(GetPath(name, type)))
		{
			SetTexture(request);
		}
		else
		{
			requests.Add(request);
		}
	}

	/// <summary>
	/// The kept image, or null when it has not been downloaded.
	/// </summary>
	public Texture2D LoadTexture(string name, TYPE type)
	{
		string path = GetPath(name, type);
		if (!File.Exists(path))
		{
			return null;
		}
		Texture2D texture = new Texture2D(2, 2);
		texture.LoadImage(File.ReadAllBytes(path));
		texture.name = name;
		return texture;
	}

	// 保存した画像をすべて削除
	public void DeleteData()
	{
		string path = ApplicationPath.PersistentPathPreferInternal(ROOT_PATH);
		if (Directory.Exists(path))
		{
			Directory.Delete(path, true);
		}
	}

	private IEnumerator Download()
	{
		downloading = true;
		while (requests.Count > 0)
		{
			Request request = requests[0];
			requests.RemoveAt(0);

			string path = GetPath(request.name, request.type);
			if (!File.Exists(path))
			{
				WWW www = new WWW(request.url);
				yield return www;
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogWarning("WebFileManager: " + request.url + " " + www.error);
					www.Dispose();
					continue;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, www.bytes);
				www.Dispose();
			}
			SetTexture(request);
		}
		downloading = false;
	}

	private void SetTexture(Request request)
	{
		if (request.obj == null)
		{
			return;
		}
		UITexture tex = null;
		if (request.tag != null)
		{
			Transform child = request.obj.transform.Find(request.tag);
			if (child != null)
			{
				tex = child.GetComponent<UITexture>();
			}
		}
		else
		{
			tex = request.obj.GetComponent<UITexture>();
		}
		if (tex != null)
		{
			tex.mainTexture = LoadTexture(request.name, request.type);
		}
	}
}
