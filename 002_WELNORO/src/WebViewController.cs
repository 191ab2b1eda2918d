using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ポップアップ内の Web ビュー. ここにブラウザは無いので, 開くように言われた URL と
/// ヘッダー, 表示状態を持つだけで, ページ側の操作は UrlSchemeAction から来る.
/// </summary>
public class WebViewController : MonoBehaviour
{
	/// <summary>
	/// ページからの指示 (msg, 画面番号, パラメータ). 画面番号 -1 は閉じるだけ.
	/// </summary>
	public delegate void callBackWebView(string msg, int id, int param);

	public callBackWebView callback;

	/// <summary>
	/// ページから閉じるように言われた時に呼ぶ.
	/// </summary>
	public Func<bool> OnClose;

	/// <summary>
	/// UniWebView で開く (WEBVIEW ポップアップの 13 番).
	/// </summary>
	[HideInInspector]
	public bool useUniWebview = false;

	private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
	private string url = null;
	private bool visible = false;

	public void AddHeader(string key, string value)
	{
		headers[key] = value;
	}

	public void ClearHeader()
	{
		headers.Clear();
	}

	/// <summary>
	/// url を開いて表示する.
	/// </summary>
	public void LoadUrl(string url)
	{
		this.url = url;
		visible = true;
		Debug.Log("WebView: " + url);
	}

	public void SetVisibility(bool visible)
	{
		this.visible = visible;
	}

	/// <summary>
	/// URL スキームのアクション. action は画面番号で, 表示中の Web ビューの callback に param と一緒に渡す.
	/// callback が無い時の -1 (閉じる) は OnClose を呼ぶ.
	/// </summary>
	public static void UrlSchemeAction(string action, string param)
	{
		int id;
		int value;
		if (!int.TryParse(action, out id))
		{
			return;
		}
		int.TryParse(param, out value);
		foreach (WebViewController webview in UnityEngine.Object.FindObjectsOfType<WebViewController>())
		{
			if (!webview.visible)
			{
				continue;
			}
			if (webview.callback != null)
			{
				webview.callback(action, id, value);
			}
			else if (id == -1 && webview.OnClose != null)
			{
				webview.OnClose();
			}
			return;
		}
	}
}
