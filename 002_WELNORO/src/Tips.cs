using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// ヒント. The hints shown while data downloads and on the stage-clear screen, read from the
/// tips file in Resources: &lt;tip type="download|clear" title="..." image="..."&gt;text&lt;/tip&gt;.
/// </summary>
[System.Serializable]
public class Tips
{
	class Tip
	{
		public string title;
		public string text;
		public string image;
	}

	List<Tip> downloadTips = new List<Tip>();
	List<Tip> clearTips = new List<Tip>();

	public void LoadTips()
	{
		downloadTips.Clear();
		clearTips.Clear();

		TextAsset asset = Resources.Load("tips", typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			return;
		}
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(asset.text);
		foreach (XmlElement e in doc.GetElementsByTagName("tip"))
		{
			Tip tip = new Tip();
			tip.title = e.GetAttribute("title");
			tip.text = e.InnerText;
			tip.image = e.HasAttribute("image") ? e.GetAttribute("image") : null;
			if (e.GetAttribute("type") == "clear")
			{
				clearTips.Add(tip);
			}
			else
			{
				downloadTips.Add(tip);
			}
		}
	}

	/// <summary>
	/// index 番目のダウンロード中のヒント. 最後まで行ったら最初に戻る. 画像の無いヒントは image が null.
	/// </summary>
	public void GetTipsDownload(ref string title, ref string message, ref string image, int index)
	{
		if (downloadTips.Count <= 0)
		{
			return;
		}
		Tip tip = downloadTips[index % downloadTips.Count];
		title = tip.title;
		message = tip.text;
		image = tip.image;
	}

	/// <summary>
	/// クリア画面のヒントを１つ選ぶ.
	/// </summary>
	public void GetTipsGameClear(out string title, out string txt)
	{
		title = string.Empty;
		txt = string.Empty;
		if (clearTips.Count <= 0)
		{
			return;
		}
		Tip tip = clearTips[Random.Range(0, clearTips.Count)];
		title = tip.title;
		txt = tip.text;
	}
}
