using UnityEngine;
using System;

/// <summary>
/// Asks the Gallerex SDK about an app update instead of calling the game server; wwwAccessDummy
/// stays set until one of the SDK callbacks runs.
/// </summary>
public class SCAPI_VersionCheck : SCAPI_Base
{
	//商品管理API成功時にセットされる
	public static string				UpdateURL;
	private bool bDone = false;
	public static int					RESULT = 1;

	public override void Open ()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.wwwAccessDummy = true;

		bDone = false;

		int version = ServerClient.AppVersion;
		int gameId = sc.MPZ_GALLEREX_GAME_ID;
		Gallerex.GALLANO.ENV_TYPE environment = sc.gallerexEnvType;
		RuntimePlatform platform = sc.sdkPlatform;
		string userid = string.Empty;
		// A user id of 0 means no account yet, so the SDK is initialized with an empty user id.
		if (SaveData.Data.USER_ID != 0)
		{
			userid = sc.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID;
		}
		Gallerex.GALLANO.Settings.Initialize(gameId, userid, platform, environment);
		Gallerex.GALLANO.Settings.CurrentAppVersion = version;
		Gallerex.GALLANO.Settings.marketType = sc.marketType;

		Gallerex.GALLANO.Version.CheckUpdate(
			(int paramVersion) =>
			{
				//マーケットURL登録
				string marketURL = Gallerex.GALLANO.Version.GetMarketURL();
				SCAPI_VersionCheck.UpdateURL = marketURL;

				//リターンコードを登録
				switch(paramVersion)
				{
				// Codes 0 and 1 both let the app go on, and 2 means an update is required. Any
				// other code leaves RESULT at its earlier value.
				case 0:
					RESULT = 1;
					break;
				case 1:
					RESULT = 1;
					break;
				case 2:
					RESULT = -1;
					break;
				}

				//非リリース判定をセット
				sc.ReleasedVersion = Gallerex.GALLANO.Version.IsReleased();
				
				//処理を終了させる
				bDone = true;
				sc.wwwAccessDummy = false;
				// bDone is set before the one-shot callback runs, so Done already reports
				// completion when that callback looks at it.
				OnSuccessOneShot();
			},
			(long errorCode) =>
			{
				// -2 marks an SDK error, as opposed to -1 for a required update.
				RESULT = -2;

				//処理を終了させる
				bDone = true;
				sc.wwwAccessDummy = false;
				OnErrorOneShot();
			});
	}
	
	/// <summary>
	/// Done only reports whether an SDK callback has run; the response text is never read.
	/// </summary>
	public override bool Done( string res )
	{
		//アクセス後の後処理を行います
		return bDone;
	}
}
