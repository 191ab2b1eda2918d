using System;
using System.Collections;
using UnityEngine;
using Gallerex.GALLANO;

namespace Gallerex.Impl
{
	/// <summary>
	/// SDKのHTTP通信（GET、FormがあればPOST）。runnerのコルーチンでWWWを待ち、結果をOnDone / OnFail / OnDisposedで返す。
	/// </summary>
	public class NetworkClient
	{
		/// <summary>
		/// 通信成功時
		/// </summary>
		public Action<WWW> OnDone;

		/// <summary>
		/// 通信失敗時（エラー文言）
		/// </summary>
		public Action<string> OnFail;

		/// <summary>
		/// Timeout秒以内に応答が無く、通信を破棄した時
		/// </summary>
		public Action OnDisposed;

		/// <summary>
		/// タイムアウト秒数。0以下ならタイムアウトしない。
		/// </summary>
		public float Timeout;

		/// <summary>
		/// 送信フォーム。nullならGET、あればPOST。
		/// </summary>
		public WWWForm Form;

		private MonoBehaviour runner;
		private string url;
		private bool debugMode;

		public NetworkClient(MonoBehaviour runner, string url)
		{
			this.runner = runner;
			this.url = url;
		}

		public void SetDebugMode(bool isDebug)
		{
			debugMode = isDebug;
		}

		/// <summary>
		/// 通信開始
		/// </summary>
		public void Request()
		{
			runner.StartCoroutine(Connect());
		}

		private IEnumerator Connect()
		{
			if (debugMode)
			{
				Debug.Log("[NetworkClient] " + (Form == null ? "GET " : "POST ") + url);
			}
			WWW www = Form == null ? new WWW(url) : new WWW(url, Form);
			float limit = Time.realtimeSinceStartup + Timeout;
			while (!www.isDone)
			{
				if (Timeout > 0f && Time.realtimeSinceStartup > limit)
				{
					www.Dispose();
					if (OnDisposed != null)
					{
						OnDisposed();
					}
					yield break;
				}
				yield return null;
			}
			if (debugMode)
			{
				Debug.Log("[NetworkClient] " + url + " -> " + (www.error ?? www.text));
			}
			if (string.IsNullOrEmpty(www.error))
			{
				if (OnDone != null)
				{
					OnDone(www);
				}
			}
			else if (OnFail != null)
			{
				OnFail(www.error);
			}
		}
	}
}
