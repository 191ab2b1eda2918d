/*
 * Parses a query string stored in PlayerPrefs under the UrlSchemeQuery key at Start and on every
 * resume from pause, and copies each recognised parameter into its own PlayerPrefs key. Each
 * stored value is read only once, because the WithClear helpers return it and reset it, so callers
 * such as CheckSerialCode and the connect parameter getters consume what they read. After parsing,
 * CheckAction passes any stored action and param to WebViewController. The last processed query
 * string is kept in a static field so that an identical string is skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UrlSchemeを処理
/// </summary>
public class UrlSchemeManager : SingletonMonoBehaviour<UrlSchemeManager>
{
	/// <summary>
	/// シリアルコードIDのキー名
	/// </summary>
	public const string PrefsKeySerialCodeId = "UrlSchemeQuery_SerialCodeId";
	/// <summary>
	/// シリアルコードのキー名
	/// </summary>
	public const string PrefsKeySerialCode = "UrlSchemeQuery_SerialCode";
	/// <summary>
	/// 招待コードのキー名
	/// </summary>
	public const string PrefsKeyInviteCode = "UrlSchemeQuery_InviteCode";
	/// <summary>
	/// 認証後のアクセストークンのキー名
	/// </summary>
	public const string PrefsKeyAccessToken = "UrlSchemeQuery_AccessToken";
	/// <summary>
	/// gallerex connect 紐付け用パラメータのキー
	/// </summary>
	public const string PrefsKeyGallerexConnectMapping = "UrlSchemeQuery_GallerexConnectMapping";
	/// <summary>
	/// gallerex connect 引き継ぎ用パラメータのキー
	/// </summary>
	public const string PrefsKeyGallerexConnectTransfer = "UrlSchemeQuery_GallerexConnectTransfer";
	/// <summary>
	/// アクションのキー名
	/// </summary>
	public const string PrefsKeyAction = "UrlSchemeQuery_Action";
	/// <summary>
	/// アクションパラメータのキー名
	/// </summary>
	public const string PrefsKeyActionParam = "UrlSchemeQuery_ActionParam";
	/// <summary>
	/// URLスキーマのキー名
	/// </summary>
	public const string PrefsKeyScheme = "UrlSchemeQuery";

	/// <summary>
	/// 直前まで開いていたスキーマを保存しておく変数
	/// </summary>
	/// <remarks>
	/// 直前と同じスキーマだった場合は無視するために使用
	/// </remarks>
	private static string lastScheme = string.Empty;

	/// <summary>
	/// パラメータと紐づくキー名（数値系）
	/// </summary>
	private static readonly Dictionary<string, string> intPrefsNames = new Dictionary<string, string>
	{
		{ "si", PrefsKeySerialCodeId },
	};

	/// <summary>
	/// パラメータと紐づくキー名（文字列系）
	/// </summary>
	private static readonly Dictionary<string, string> strPrefsNames = new Dictionary<string, string>
	{
		{ "sc", PrefsKeySerialCode },
		{ "ic", PrefsKeyInviteCode },
		{ "a", PrefsKeyAccessToken },
		{ "mp", PrefsKeyGallerexConnectMapping },
		{ "tr", PrefsKeyGallerexConnectTransfer },
		{ "action", PrefsKeyAction },
		{ "param", PrefsKeyActionParam }
	};

	/// <summary>
	/// スタート
	/// </summary>
	private void Start()
	{
		CheckUrlSchemes();
	}

	/// <summary>
	/// ポーズ状態の切り替え
	/// </summary>
	/// <param name="isPaused">ポーズならtrue、再開ならfalse</param>
	private void OnApplicationPause(bool isPaused)
	{
		if (isPaused == false)
		{
			// ポーズから再開（復帰）した時に送られてきたスキーマをチェック
			CheckUrlSchemes();
		}
	}

	/// <summary>
	/// 終了時（強制で落とした時は通らない）
	/// </summary>
	private void OnApplicationQuit()
	{
		// 次回起動したときにスキーマが残っていてしまわないようにクリアしておく
		GetStringWithClear(PrefsKeyScheme);
	}

	/// <summary>
	/// 指定したキー名の文字列情報を取得し、クリアする
	/// </summary>
	/// <param name="prefsKey">取得したキー名</param>
	/// <returns>保存されていた文字列</returns>
	public static string GetStringWithClear(string prefsKey)
	{
		// Clearing writes an empty string rather than deleting the key, so later reads get empty
		// text and treat the value as absent.
		var str = PlayerPrefs.GetString(prefsKey, string.Empty);
		PlayerPrefs.SetString(prefsKey, string.Empty);

		return str;
	}

	/// <summary>
	/// 指定したキー名の数値情報を取得し、クリアする
	/// </summary>
	/// <param name="prefsKey">取得したキー名</param>
	/// <returns>保存されていた数値</returns>
	public static int GetIntWithClear(string prefsKey)
	{
		// Zero doubles as "nothing stored", so a stored value of 0 cannot be told apart from no
		// value.
		var val = PlayerPrefs.GetInt(prefsKey, 0);
		PlayerPrefs.SetInt(prefsKey, 0);

		return val;
	}

	/// <summary>
	/// URLスキーマを解析してSharedPreferencesへ保存する
	/// </summary>
	private static void CheckUrlSchemes()
	{
		// 保存されたスキーマがあるかどうか
		var scheme = GetStringWithClear(PrefsKeyScheme);
		// The scheme key is already cleared before this test, so a repeated string is consumed but
		// ignored, e.g. the same query found on two resumes is processed once for the life of the
		// process.
		if (scheme == string.Empty || scheme == lastScheme)
		{
			return;
		}

		// パラメータが複数あった場合、&区切りで送られてくるのでここで区切って取得
		foreach (var queryString in scheme.Split('&'))
		{
			try
			{
				// ['キー名', '値'] の配列にして
				var values = new List<string>(queryString.Split('='));
				// A pair with no '=' such as "flag" splits into one element and is skipped; "a="
				// splits into ["a", ""] and stores an empty value.
				if (values.Count < 2)
				{
					continue;
				}

				// Everything after the first '=' is joined back together, so "a=x=y" stores key
				// "a" with the value "x=y".
				var key = values[0];
				values.RemoveAt(0);
				var value = string.Join("=", values.ToArray());

				// それぞれの値をSharedPreferencesへ保存しておきます
				if (strPrefsNames.ContainsKey(key))
				{
					PlayerPrefs.SetString(strPrefsNames[key], value);
				}
				if (intPrefsNames.ContainsKey(key))
				{
					// Every '=' is removed before parsing, so "si=12=" gives 12. Non-numeric text
					// throws, the catch logs it, and the remaining pairs are still processed.
					PlayerPrefs.SetInt(intPrefsNames[key], int.Parse(value.Replace("=", string.Empty)));
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Debug.LogError("URL Scheme Parse Error!" + queryString);
			}
		}

		// 直前と同じスキーマだった場合は無視するために保存
		lastScheme = scheme;

		// アクションの有無を確認
		CheckAction();
	}

	/// <summary>
	/// シリアルコードが送られてきていないか確認する
	/// </summary>
	public static void CheckSerialCode()
	{
		var serialCode = GetStringWithClear(PrefsKeySerialCode);
		var serialCodeId = GetIntWithClear(PrefsKeySerialCodeId);

		// Both keys are cleared whether or not a request is sent, so an ID without a code, or a
		// code without an ID, is dropped.
		if (serialCodeId != 0 && serialCode != string.Empty)
		{
			// The code goes through ServerClient.RequestString and is URL-escaped, then sent with
			// the ID as an EVENT_REGIST request.
			var requestString = WWW.EscapeURL(ServerClient.RequestString(serialCode));
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EVENT_REGIST, serialCodeId, requestString);
		}
	}

	/// <summary>
	/// gallerex connect 紐付け用のパラメータを取得する
	/// </summary>
	/// <returns>gallerex connectから送られてきた紐付け用のパラメータ</returns>
	public static string CheckGallerexConnectMappingParam()
	{
		// Removes every occurrence of "response_param:" from the stored value; returns an empty
		// string when nothing was stored.
		return GetStringWithClear(PrefsKeyGallerexConnectMapping).Replace("response_param:", string.Empty);
	}

	/// <summary>
	/// gallerex connect 引き継ぎ用のパラメータを取得する
	/// </summary>
	/// <returns>gallerex connectから送られてきた引き継ぎ用のパラメータ</returns>
	public static string CheckGallerexConnectTransferParam()
	{
		return GetStringWithClear(PrefsKeyGallerexConnectTransfer).Replace("response_param:", string.Empty);
	}

	/// <summary>
	/// urlスキーマから送られてきたパラメータをもとにアクションを実行する
	/// </summary>
	public static void CheckAction()
	{
		// Both keys are cleared even when no action is stored, so a param that arrives without an
		// action is discarded.
		var action = GetStringWithClear(PrefsKeyAction);
		var param = GetStringWithClear(PrefsKeyActionParam);

		if (action != string.Empty)
		{
			WebViewController.UrlSchemeAction(action, param);
		}
	}
}
