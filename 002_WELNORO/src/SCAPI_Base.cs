using System;
using UnityEngine;

/// <summary>
/// ゲームサーバAPIアクセスクラスの基底.
/// ServerClient がキューから取り出して Open で通信を作らせ、返信を Done に渡し、Next で続きの SEQ を聞く。
/// </summary>
public class SCAPI_Base
{
	/// <summary>
	/// 通信を行うクライアント (Open で設定する)
	/// </summary>
	public ServerClient sc;

	/// <summary>
	/// 成功時・失敗時の通知 (呼び出し側が設定し、各 API の Done が呼ぶ)
	/// </summary>
	public Action OnSuccess;
	public Action OnError;

	/// <summary>
	/// 通信開始 (sc.createConnect* で通信を作る。作らない API は Done がすぐ呼ばれる)
	/// </summary>
	public virtual void Open()
	{
	}

	/// <summary>
	/// 通信完了通知. true で完了、false でエラー
	/// </summary>
	/// <param name="res">通信先から返却されたデータ.</param>
	public virtual bool Done(string res)
	{
		return true;
	}

	/// <summary>
	/// 成功後に続けて行う SEQ (NONE で終了)
	/// </summary>
	public virtual ServerClient.SEQ Next()
	{
		return ServerClient.SEQ.NONE;
	}

	/// <summary>
	/// OnSuccess を一度だけ呼び、外す
	/// </summary>
	public void OnSuccessOneShot()
	{
		Action action = OnSuccess;
		OnSuccess = null;
		action.Exec();
	}

	/// <summary>
	/// OnError を一度だけ呼び、外す
	/// </summary>
	public void OnErrorOneShot()
	{
		Action action = OnError;
		OnError = null;
		action.Exec();
	}

	/// <summary>
	/// サーバ時刻の更新 (ミリ秒)
	/// </summary>
	public void UpdateTime(long time)
	{
		sc.UpdateServerTime(time);
	}

	/// <summary>
	/// アクセストークンの更新 (空なら今のトークンを使い続ける)
	/// </summary>
	public void UpdateToken(string token)
	{
		if (!string.IsNullOrEmpty(token))
		{
			sc.ACCESS_TOKEN = token;
		}
	}

	/// <summary>
	/// 返信の RESULT を記録
	/// </summary>
	public void ResultCode(int code)
	{
		sc.ErrorCode = code;
	}

	/// <summary>
	/// 端末種別 (1:iOS 2:Android)
	/// </summary>
	public int DeviceID()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer ? 1 : 2;
	}

	/// <summary>
	/// マーケット (1:App Store 2:Google Play)
	/// </summary>
	public int MarketID()
	{
		return (int)SingletonMonoBehaviour<ServerClient>.Instance.marketType;
	}

	/// <summary>
	/// 端末の言語
	/// </summary>
	public string LanguageID()
	{
		switch (Application.systemLanguage)
		{
		case SystemLanguage.Japanese:				return "ja";
		case SystemLanguage.ChineseTraditional:	return "tw";
		default:									return "en";
		}
	}

	/// <summary>
	/// 端末固有ID
	/// </summary>
	public string DeviceUUID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// プッシュ通知の登録ID (Logo がプッシュ登録で送るものと同じ)
	/// </summary>
	public string PushRegistrationID()
	{
		return "0000000000000000000000000000000000000000000000000000000000000000";
	}
}
