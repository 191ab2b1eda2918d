using UnityEngine;

namespace EvtaFen.ClientSettings {
	/// <summary>
	/// ステージング環境設定
	/// </summary>
	public class Env_Staging {

        // APIサーバアドレス
        public static string      base_url = "https://g18e-api.backend.example";
  	    // メンテチェック用サーバアドレス
        public static string      maintenance_url = "https://g18e-api.backend.example";
  	    // 課金用サーバアドレス
        public static string 	  zero_url = "https://g18-zero.backend.example";

	    // SDKデバッグオプション
        public static bool        sdkDebugMode;
	    // デバッグオプション
        public static bool        DebugOption;

	    // 夢喰いのダンジョン Gallerex game_id
        public static int MPZ_GALLEREX_GAME_ID = 4;
        // 夢喰いのダンジョン　Gallerex userId先頭文字
        public static string GALLEREX_USER_ID_PREFIX = "expo@";
    }
}
