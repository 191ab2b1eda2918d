/*
 * Holds the settings shared by every environment as public static fields: three MD5 keys, an RSA
 * public key, and the currency codes for tracking tags and for purchases. The fields are static
 * and not readonly, so any code can reassign them at run time.
 */
using UnityEngine;

namespace EvtaFen.ClientSettings {
	/// <summary>
	/// 開発環境共通設定.
	/// </summary>
	public class Env_Global {

		public static  string md5Key_stage_score = "YOUR_STAGE_SCORE_KEY";
	    // 暗号化 md5キー
        public static string md5Key = "YOUR_MD5_KEY";
		// 暗号化 md5キー(バトル成績)
        public static string md5Key_game_result = "YOUR_GAME_RESULT_KEY";

        // 暗号化　公開鍵(RSA) 
        public static string publicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA2SqrreJfv9KclGarSeYY4fAAjLXCV/3JIC5+N7xkxrqiSOHwfOST1yz3fLjad7thKMSeuXm6lDGKlrMQlH7CddIgQjrZyy2qOhZ2fIAoRRx/yQlu/eQKn5qfSL7t7VMGbQUSL6oi1HquOkl2gsZi9eVmcA4Iwx94F4bw3C4o22th5F57ipI6yCmU4VnqV1VQl7kr9mnfS7sJ3/q+pzfWmINZ9qxfCOpb5Y730z8tqD1Hq+rsQ3Na+QI2kj4t6+3hlYI3IAbcthiODMs7x6ODXVP0EnYN/S/y3zU5HGd9LL4VVhIIqjF9R0/JLAIprsHIZFoGeyqcvoJUYV7RDZvliQIDAQAB";

        // タグ出力時の通貨コード 
        public static string TrackerCurrency = "TWD";
        // 購入時の通貨コード 
        public static string PurchaseCurrency = "NTD";
    }
}
