/*
 * Asks the server for the app's version thresholds and classifies the running build against them.
 * CheckUpdate builds the app_version URL from Settings and sends it through a NetworkClient bound
 * to the GallerexEventManager component. On reply it parses the JSON into a static AppVersion that
 * IsReleased and GetMarketURL read afterwards, so those two reflect only the latest completed
 * CheckUpdate. The parameterless CheckUpdate reports through GallerexEventManager's checkUpdate
 * events, while the obsolete overload uses the callbacks passed in. Both require the event manager
 * GameObject to exist in the scene.
 */
using System;
using UnityEngine;
using Gallerex.Impl;

namespace Gallerex.GALLANO
{
	/// <summary>
	/// バージョン周りのクラス
	/// </summary>
	public class Version
	{
		/// <summary>
		///  バージョン情報
		/// </summary>
		static AppVersion appVersion;

		/// <summary>
		/// GallerexEventManagerオブジェクト
		/// </summary>
		/// <value>The event manager.</value>
		public static GameObject EventManager{
			// Looks the object up by the full type name, which only matches because
			// GallerexEventManager.Awake renames its GameObject to that same string; returns null
			// if no manager exists in the scene.
			get{
				return GameObject.Find(typeof(GallerexEventManager).ToString ());
			}
		}
		
		/// <summary>
		/// GallerexEventManagerコンポーネント
		/// </summary>
		/// <value>The gallerex event manager.</value>
		public static GallerexEventManager gallerexEventManager {
			get{
				// GameObject.Find returns null when no manager exists, and the GetComponent call
				// then throws; both CheckUpdate overloads reach this before sending.
				return GameObject.Find (typeof(GallerexEventManager).ToString ()).GetComponent<GallerexEventManager> ();
			}
		}

		/// <summary>
		/// アップデートタイプの種類
		/// </summary>
		public enum UpdateType
		{
			nothing,
			latest,
			must
		}

		/// <summary>
		/// バージョンが古いかどうかをチェックする。
		/// [OBSOLETE-1.3.0]CheckUpdate()を使用して下さい。
		/// </summary>
		/// <param name="success">Success callback. String has Result parameters.</param>
		/// <param name="failed">Failed callback.</param>
		[Obsolete("This is deprecated, please use CheckUpdate() instead.")]
		public static void CheckUpdate(Action<int> success, Action<long> failed)
		{
			//URL作成 "{0}/app_version/apps/{1}?market_id={2}"
			string URL = string.Format(ENV.GET_APP_VERSION_URL,ENV.getBaseURL(), Settings.AppID, (int)Settings.marketType);
			Logger.Log(URL);

			//バージョン取得ネットワーク通信
			NetworkClient networkClient = new NetworkClient(Version.gallerexEventManager, URL);
			networkClient.OnDone = delegate(WWW www){
				Logger.Log(www.text);
				
				//通信成功
				//バージョン情報を取った結果をセットする
				AppVersionDTO.setAppVersionStruct(www.text);
				appVersion=AppVersionDTO.getAppVersionStruct();
				
				success(checkVersionType(appVersion));
			};
			networkClient.OnFail = delegate(string error) {
				Logger.Log(error);
				failed(ErrorCode.NETWORK_ERROR);
			};
			// In this overload a disposal, logged as a timeout, is reported with the same
			// NETWORK_ERROR code as a failed request.
			networkClient.OnDisposed=()=>{
				Logger.Log("[zero]Version.cs# CheckUpdate(): Message= NETWORK TIMEOUT");
			failed(ErrorCode.NETWORK_ERROR);
			};


			networkClient.SetDebugMode(Settings.IsNetworkDebug);
			networkClient.Timeout = Settings.NetworkTimeOut;
			networkClient.Request ();
		}

		/// <summary>
		/// バージョンが古いかどうかをチェックする。
		/// </summary>
		public static void CheckUpdate()
		{
			//URL作成 "{0}/app_version/apps/{1}?market_id={2}"
			string URL = string.Format(ENV.GET_APP_VERSION_URL,ENV.getBaseURL(), Settings.AppID, (int)Settings.marketType);
			Logger.Log(URL);
			
			NetworkClient networkClient = new NetworkClient(Version.gallerexEventManager, URL);
			//バージョン取得ネットワーク通信
			
			networkClient.OnDone=delegate(WWW www){
				Logger.Log(www.text);

				AppVersionDTO AVdto= new AppVersionDTO();
				AVdto.Update(www.text);
				// Assigned before the isOK check, so an error reply also replaces the stored
				// version with the DTO's unset one.
				appVersion = AVdto.getAppVersion();

				if (AVdto.isOK())
				{
					if (GallerexEventManager.checkUpdateSuccessEvent != null)
					{
						GallerexEventManager.checkUpdateSuccessEvent(checkVersionType(appVersion));
					}
				}
				else
				{
					Logger.Log("[zero]Version.cs# CheckUpdate(): errorCode= " + AVdto.error.Message);
					if (GallerexEventManager.checkUpdateErrorEvent != null)
					{
						// Error replies from the server and failed requests both map to
						// CONNECTION_ERROR; only a disposal raises TIMEOUT_ERROR.
						GallerexEventManager.checkUpdateErrorEvent(ErrorCode.CONNECTION_ERROR);
					}
				}
			};
			networkClient.OnFail=delegate(string errorMessage){
				
				Logger.Log("[zero]Version.cs# CheckUpdate(): Message= " + errorMessage);
			if (GallerexEventManager.checkUpdateErrorEvent != null)
			{
				GallerexEventManager.checkUpdateErrorEvent(ErrorCode.CONNECTION_ERROR);
				}
			};
			networkClient.OnDisposed=()=>{
				
				Logger.Log("[zero]Version.cs# CheckUpdate(): Message= " + ErrorCode.GetErrorMessage(ErrorCode.TIMEOUT_ERROR));
			if (GallerexEventManager.checkUpdateErrorEvent != null)
			{
				GallerexEventManager.checkUpdateErrorEvent(ErrorCode.TIMEOUT_ERROR);
				}
			};

			networkClient.SetDebugMode(Settings.IsNetworkDebug);
			networkClient.Timeout = Settings.NetworkTimeOut;
			networkClient.Request ();
		}
		
		private static int checkVersionType(AppVersion _AppVersion)
		{
			int versionType = (int)UpdateType.nothing;

			// Example: with must 6 and latest 8, build 5 gives must (2), builds 6 and 7 give
			// latest (1), and build 8 and up give nothing (0). must wins whenever the build is
			// below it, even if must exceeds latest.
			if (Settings.CurrentAppVersion < _AppVersion.must)
			{
				versionType = (int)UpdateType.must;
			} 
			else if(_AppVersion.must <= Settings.CurrentAppVersion && Settings.CurrentAppVersion < _AppVersion.latest)
			{
				versionType = (int)UpdateType.latest;
			}
			return versionType;
	}

        public static bool IsReleased()
        {
            // A null examination, which is also what AppVersionDTO stores for zero or negative
            // values, counts as released. Otherwise the build counts as released only while it is
            // below that version: build 4 with examination 5 gives true, and build 5 gives false.
            if (appVersion.examination == null)
            {
                return true;
            }

            if (appVersion.examination != null)
            {
                return (Settings.CurrentAppVersion < (int)appVersion.examination);
            }

            return false;
        }


		//================================================================
		//	遷移URL
		//================================================================
		/// <summary>
		/// マーケット遷移URLを返す。CheckUpdate()を実行しておく必要あり。
		/// </summary>
		/// <returns>The market URL.</returns>
		public static string GetMarketURL()
		{
			// marketURL stays null until a CheckUpdate reply has been parsed, so callers get an
			// empty string rather than null.
			if(appVersion.marketURL == null)
			{
                Debug.LogWarning("[zero]Version.cs# GetMarketURL(): CheckUpdate()を先に実行しておく必要があります。");
				return string.Empty;
			}
			return appVersion.marketURL;
		}
	}
}
