using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Gallerex.Sdk.Util;
using UnityEngine;

/// <summary>
/// Loads game textures and assets by name and keeps loaded textures until they are released.
/// Textures load over a frame; the callback of LoadTexture runs once the texture is there.
/// </summary>
public class GameResourceManager : UnitySingleton<GameResourceManager>
{
	private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
	private Dictionary<string, List<Action>> loading = new Dictionary<string, List<Action>>();

	public bool IsLoaded(string name)
	{
		return textures.ContainsKey(name);
	}

	public bool IsLoading(string name)
	{
		return loading.ContainsKey(name);
	}

	/// <summary>
	/// Loads the texture unless it is loaded already; onLoaded runs when it is (at once if it was).
	/// </summary>
	public void LoadTexture(string name, Action onLoaded)
	{
		if (IsLoaded(name))
		{
			if (onLoaded != null)
			{
				onLoaded();
			}
			return;
		}
		List<Action> callbacks;
		if (!loading.TryGetValue(name, out callbacks))
		{
			callbacks = new List<Action>();
			loading.Add(name, callbacks);
			StartCoroutine(LoadTextureAsync(name));
		}
		if (onLoaded != null)
		{
			callbacks.Add(onLoaded);
		}
	}

	private IEnumerator LoadTextureAsync(string name)
	{
		yield return null;

		Texture texture = Resources.Load(name, typeof(Texture)) as Texture;
		if (texture == null)
		{
			Debug.LogWarning("GameResourceManager: no texture " + name);
		}
		textures[name] = texture;
		List<Action> callbacks = loading[name];
		loading.Remove(name);
		foreach (Action callback in callbacks)
		{
			callback();
		}
	}

	/// <summary>
	/// The loaded texture, or null when it is not loaded.
	/// </summary>
	public Texture Texture(string name)
	{
		Texture texture;
		return textures.TryGetValue(name, out texture) ? texture : null;
	}

	/// <summary>
	/// Puts the loaded texture on the UITexture of obj, or of its child at path tag.
	/// </summary>
	public void Texture(GameObject obj, string tag, string name)
	{
		if (obj == null)
		{
			return;
		}
		UITexture tex = null;
		if (tag != null)
		{
			Transform child = obj.transform.Find(tag);
			if (child != null)
			{
				tex = child.GetComponent<UITexture>();
			}
		}
		else
		{
			tex = obj.GetComponent<UITexture>();
		}
		if (tex != null)
		{
			tex.mainTexture = Texture(name);
		}
	}

	public void Release(string name)
	{
		Texture texture;
		if (textures.TryGetValue(name, out texture))
		{
			textures.Remove(name);
			if (texture != null)
			{
				Resources.UnloadAsset(texture);
			}
		}
	}

	public T LoadAsset<T>(string name) where T : UnityEngine.Object
	{
		return Resources.Load(name, typeof(T)) as T;
	}

	/// <summary>
	/// The text of a data table: the copy got with the downloaded data (encrypted, as
	/// AssetFileManager.LoadXML reads it) when there is one, otherwise xml/NAME in Resources.
	/// </summary>
	public string LoadXML(string name)
	{
		string path = ApplicationPath.PersistentPathPreferInternal("/dldata/xml_" + name + ".dat");
		if (File.Exists(path))
		{
			return DCrypt.Decrypt(File.ReadAllText(path));
		}
		TextAsset asset = Resources.Load("xml/" + name, typeof(TextAsset)) as TextAsset;
		return (asset != null) ? asset.text : null;
	}
}
