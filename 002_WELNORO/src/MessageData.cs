using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// 文字情報
/// Texts shown to the player, by category and key. A message file is an XML list of
/// &lt;message key="..."&gt;text&lt;/message&gt; elements; loading a file into a category adds its
/// texts to the category, replacing texts with the same key.
/// </summary>
public class MessageData : SingletonMonoBehaviour<MessageData>
{
	private Dictionary<string, Dictionary<string, string>> categories = new Dictionary<string, Dictionary<string, string>>();

	/// <summary>
	/// Loads fileName into category. With bDownload the copy got with the downloaded data is read
	/// when there is one; otherwise, or without it, the one in Resources.
	/// </summary>
	public void Load(string category, string fileName, bool bDownload, string ext)
	{
		string text = null;
		if (bDownload)
		{
			// ダウンロードデータ(暗号化済み)
			string path = ApplicationPath.PersistentPathPreferInternal("/dldata/" + ext + "_" + fileName + ".dat");
			if (File.Exists(path))
			{
				text = DCrypt.Decrypt(File.ReadAllText(path));
			}
		}
		if (text == null)
		{
			TextAsset asset = Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
			if (asset == null)
			{
				Debug.LogWarning("MessageData: no file " + fileName);
				return;
			}
			text = asset.text;
		}

		Dictionary<string, string> messages;
		if (!categories.TryGetValue(category, out messages))
		{
			messages = new Dictionary<string, string>();
			categories.Add(category, messages);
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(text);
		foreach (XmlNode node in doc.GetElementsByTagName("message"))
		{
			XmlAttribute key = node.Attributes["key"];
			if (key != null)
			{
				messages[key.Value] = node.InnerText;
			}
		}
	}

	/// <summary>
	/// The text; a key with no text gives the key itself, so the gap shows on screen.
	/// </summary>
	public string Get(string category, string key)
	{
		Dictionary<string, string> messages;
		string text;
		if (categories.TryGetValue(category, out messages) && messages.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}

	public void RemoveCategory(string category)
	{
		categories.Remove(category);
	}
}
