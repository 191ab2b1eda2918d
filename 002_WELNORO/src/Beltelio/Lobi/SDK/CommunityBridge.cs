/*
 * Builds an app deep link and a web link for a community or group page, both carrying the same
 * return scheme, and passes them to an Android-only opener. The opener uses Unity's Java bridge to
 * ask the current activity's package manager for a launch intent of one package. If there is none,
 * it opens the web link with Application.OpenURL; otherwise it starts a VIEW intent whose data is
 * the app link.
 */
using System;
using UnityEngine;

namespace Beltelio.Lobi.SDK
{
	/// <summary>
	/// Lobi コミュニティページを開くブリッジ
	/// </summary>
	public class CommunityBridge
	{
		private const string LobiGameID = "YOUR_LOBI_GAME_ID";
		/// <summary>
		/// Appended as the backScheme query value to every app and web link built here.
		/// </summary>
		private const string BackScheme = "gallano-mpz://";

		/// <summary>
		/// コミュニティページを開く
		/// デバイスに Lobi がインストールされていればアプリ、なければWebで開く
		/// </summary>
		public static void OpenCommunityPage()
		{
			string appScheme = string.Format("lobi://game_community?gameId={0}&backScheme={1}", LobiGameID, BackScheme);
			string webScheme = string.Format("https://web.lobi.co/game/{0}?backScheme={1}", LobiGameID, BackScheme);
			OpenOfficialCommunity_android(appScheme, webScheme);
		}

		/// <summary>
		/// コミュニティページを開く（グループページ）
		/// デバイスに Lobi がインストールされていればアプリ、なければWebで開く
		/// </summary>
		/// <param name="groupId">グループID</param>
		public static void OpenGroupPage(string groupId)
		{
			string appScheme = string.Format("lobi://group/{0}?backScheme={1}", groupId, BackScheme);
			// The web link nests the group under the game ID, while the app link uses only the
			// group ID.
			string webScheme = string.Format("https://web.lobi.co/game/{0}/group/{1}?backScheme={2}", LobiGameID, groupId, BackScheme);
			OpenOfficialCommunity_android(appScheme, webScheme);
		}

		private static void OpenOfficialCommunity_android(string appScheme, string webScheme)
		{
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity")) {
					using (AndroidJavaObject packageManager = activity.Call<AndroidJavaObject> ("getPackageManager")) {

						AndroidJavaObject nakamap = null;
						// Any exception from the lookup is swallowed and leaves nakamap null, so a
						// failed lookup falls back to the web link just as a missing app does.
						try {
							nakamap = packageManager.Call<AndroidJavaObject> ("getLaunchIntentForPackage", "com.beltelio.nakamap");
						} catch (Exception) {}

						if (nakamap == null) {
							// アプリがインストールされていない場合はlobi.co/gameを開く。
							Application.OpenURL(webScheme);
						} else {
							// The launch intent only serves as an install check, so it is disposed
							// and a separate VIEW intent is built instead.
							nakamap.Dispose ();
							using (AndroidJavaObject i = new AndroidJavaObject ("android.content.Intent")) {
								using (AndroidJavaClass c = new AndroidJavaClass ("android.net.Uri")) {
									i.Call<AndroidJavaObject> ("setAction", "android.intent.action.VIEW");
									i.Call<AndroidJavaObject> ("setData", c.CallStatic<AndroidJavaObject> ("parse", appScheme));
									activity.Call ("startActivity", i);
								}
							}
						}
					}
				}
			}
		}
	}
}
