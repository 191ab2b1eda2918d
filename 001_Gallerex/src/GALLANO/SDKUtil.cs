/*
 * Holds the SDK's global constants and static configuration. ENV keeps the currency type codes and
 * the REST path templates: their {0} slot takes the root returned by getBaseURL, and their other
 * slots take app and user values through string.Format. getBaseURL picks that root from
 * Settings.EnvType. Settings stores the app identity, environment, platform, market and
 * debug/network options as static properties. Initialize must run before any URL is built, since
 * it is the only shown place that sets EnvType, TargetPlatform and MarketID.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
//SDK_1.3.0 UnusedのみにSystem.DateTimeを抜く。
using Gallerex.Impl;
using UnityEngine;
using Random = System.Random;

//SDK_1.3.0 SendURL解析●
//グローバル
namespace Gallerex.GALLANO
{
	public class ENV
	{
		//通貨種別：無料
		public const int CURRENCY_FREE = 1;
		//通貨種別：iPhone課金
		public const int CURRENCY_IPHONE = 2;
		//通貨種別：Android課金
		public const int CURRENCY_ANDROID = 3;

		//URL定数（認証系）
		internal const string AUTH_SESSION= "{0}/auth/csessions";
		/// <summary>
		/// AUTH_USERS_VALUE begins with '&amp;', so it only fits after an existing query such as
		/// the pfid parameter; the {2} slot sits right after that parameter.
		/// </summary>
		internal const string AUTH_USERS = "{0}/auth/cusers?pfid={1}{2}";
		internal const string AUTH_USERS_VALUE = "&pfuids[]=";
		internal const string AUTH_FBAPP_USERS = "{0}/auth/fbappusers?fbappid={1}{2}";
		internal const string AUTH_FBAPP_USERS_VALUE = "&fbappuids[]=";
		
		/**
		 * 商品情報取得
		 */
		internal const string GET_PRODUCT = "{0}/currency/apps/{1}/currency_products";
		
		/**
		 * 商品情報取得（GroupIDから会員限定商品を引っ張ってくる）
		 */
		internal const string GET_TERM_PRODUCT =  "{0}/currency/apps/{1}/currency_product_terms?appuid={2}";
		
		/**
		 * 商品グループ有効性チェック
		 */
		internal const string GET_PRODUCT_GROUPS = "{0}/currency/apps/{1}/currency_product_group/{2}";
		
		/**
		 * 残高情報取得
		 */
		public const string GET_CURRENCY = "{0}/currency/apps/{1}/appusers/{2}";

		/**
		 * ユーザ月課金限度額管理情報取得
		 */
		public const string GET_MONTHLY_PURCHASE_LIMIT = "{0}/currency/apps/{1}/age_restrictions";

		/**
		 * ユーザ月課金限度額チェック
		 */
		public const string GET_CURRENCY_PRODUCT_CHECK = "{0}/currency/apps/{1}/appusers/{2}/currency_product_check?currency_product_id={3}&group_id={4}&market_id={5}";

		/**
		 * 課金管理登録API
		 */
		public const string CREATE_TRANSACTION_URL = "{0}/currency/apps/{1}/appusers/{2}/transactions";
		
		/**
		 * 支払処理API
		 */
		public const string PURCHASE_URL = "{0}/currency/apps/{1}/appusers/{2}/transactions/{3}";


		/**
		 * アップデートチェックAPI
		 */
		public const string GET_APP_VERSION_URL = "{0}/app_version/apps/{1}?market_id={2}";
		
		private static string SAND_URL = "https://sandbox-api.example";
		private static string BASE_URL = "https://api.example";
		private static string PROD_URL = "https://api.example";
		private ENV () {}

		/// <summary>
		/// 環境に応じてURLを返す。 TRIAL,SAND,EXPO,PRODUCTION
		/// </summary>
		/// <returns>The base URL.</returns>
		public static string getBaseURL()
		{
			// EXPO and PRODUCTION share the production root, and TRIAL uses BASE_URL. Any other
			// ENV_TYPE value falls through to null, which string.Format renders as an empty
			// string, leaving a URL with no host.
			switch(Settings.EnvType)
			{
			case ENV_TYPE.SAND:
				return SAND_URL;
			case ENV_TYPE.TRIAL:
				return BASE_URL;
			case ENV_TYPE.EXPO:
			case ENV_TYPE.PRODUCTION:
				return PROD_URL;
			}
			
			return null;
		}
		
	}
	
	/// <summary>
	/// アプリケーションデータ
	/// SDKからしか使わないクラス。
	/// Singleton(オートインスタンス)で実装
	/// </summary>
	public class Settings
	{
		public const int version=0;
		
		//課金種類(アイテム課金=ios or android課金=any)
		public static MARKET_TYPE marketType;

		//SDK1.3.0 Debugログ
		//デバッグ用ログを表示させる
		public static bool IsNetworkDebug = false;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		private Settings ()
		{
			// The constructor runs only through Instance or Initialize, so DebugLogColor defaults
			// to green only once one of them has been called; a color set beforehand is kept.
			if(DebugLogColor == null){
				DebugLogColor="green";
			}
		}
		
		public static int AppID {
			get;
			set;
		}
		
		public static string AppUID {
			get;
			set;
		}
		
		public static int CurrentAppVersion {
			get;
			set;
		}
		
		/// <summary>
		/// TRIALかEXPOかPRODUCTIONか
		/// </summary>
		public static ENV_TYPE EnvType {
			get;
			private set;
		}
		
		public static RuntimePlatform TargetPlatform {
			get;
			private set;
		}
		
		public static long MarketID {
			get;
			private set;
		}
		
		/// <summary>
		/// 購入フラグ
		/// </summary>
		public static bool DebugPurchase {
			get;
			set;
		}
		
		public static bool ShowDebugLog {
			get;
			set;
		}
		
		public static string DebugLogColor {
			get;
			set;
		}
		
		public static float NetworkTimeOut {
			get;
			set;
		}
		
		static Settings mInstance = null;
		
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static Settings Instance {
			get {
				if(mInstance == null)
				{
					mInstance = new Settings();
				}
				return mInstance;
			}
		}
		
		/// <summary>
		/// Initialize the specified appID, appUID, targetPlatform and env.
		/// </summary>
		/// <param name="appID">App I.</param>
		/// <param name="appUID">App U.</param>
		/// <param name="targetPlatform">Target platform.</param>
		/// <param name="env">Env.</param>
		public static void Initialize(int appID, string appUID, RuntimePlatform targetPlatform, ENV_TYPE env)
		{
			Logger.Log("Gallerex.GALLANO Initialized");

			if(mInstance == null)
			{
				mInstance = new Settings();
			}
			
			AppID = appID;
			AppUID = appUID;
			EnvType = env;
			TargetPlatform = targetPlatform;
			
			// MarketID is 1 for iOS and 2 for Android, the value ProductDTO matches against each
			// market_id. On any other platform it keeps its previous value, which is 0 if it was
			// never set.
			if(targetPlatform == RuntimePlatform.IPhonePlayer)
			{ // iOS Application
				MarketID = 1L;
			}else if(targetPlatform == RuntimePlatform.Android)
			{ // Android Application
				MarketID = 2L;
			}
		}
	}
}
