using UnityEngine;

namespace EvtaFen.ClientSettings {
	/// <summary>
	/// 開発環境設定（SandBox）
	/// </summary>
	public class Env_SandBox {

        // APIサーバアドレス
        public static string      base_url = "https://g18s-api.backend.example";
  	    // メンテチェック用サーバアドレス
        public static string      maintenance_url = "https://g18s-api.backend.example";
  	    // 課金用サーバアドレス
        public static string 	  zero_url = "https://g18s-zero.backend.example";

	    // SDKデバッグオプション
        public static bool        sdkDebugMode = true;
	    // デバッグオプション
        public static bool        DebugOption = true;

	    // 夢喰いのダンジョン Gallerex game_id
        public static int MPZ_GALLEREX_GAME_ID = 4;   						
        // 夢喰いのダンジョン　Gallerex userId先頭文字
        public static string GALLEREX_USER_ID_PREFIX = "sand@";


    }
}
