using System;
using System.Collections.Generic;
using UnityEngine;
using Gallerex.Impl;

namespace Gallerex.GALLANO
{
	/// <summary>
	/// 認証系。プラットフォーム（Facebook等）の使用者とアプリ使用者（Settings.AppUID）の紐付けと、その検索。
	/// Settings.Initialize()の後に使う。
	/// </summary>
	public class Auth
	{
		private Auth() {}

		/// <summary>
		/// プラットフォームのアクセストークンで認証し、Settings.AppUIDと紐付ける。
		/// </summary>
		/// <param name="success">Success callback. 応答のJSON。</param>
		/// <param name="failed">Failed callback.</param>
		public static void Authenticate(PlatformID platformID, string token, Action<string> success, Action<long> failed)
		{
			//URL作成 "{0}/auth/csessions"
			string URL = string.Format(ENV.AUTH_SESSION, ENV.getBaseURL());
			WWWForm form = new WWWForm();
			form.AddField("pfid", ((int)platformID).ToString());
			form.AddField("token", token);
			form.AddField("appid", Settings.AppID.ToString());
			form.AddField("appuid", Settings.AppUID);
			Bank.Request(URL, form, ErrorCode.CONNECTION_ERROR, delegate(string json) {
				BaseDTO dto = new BaseDTO();
				dto.Update(json);
				if (dto.isOK())
				{
					success(json);
				}
				else
				{
					failed(dto.error.InCode);
				}
			}, failed);
		}

		/// <summary>
		/// FacebookのユーザIDからプラットフォーム使用者IDを引く。
		/// </summary>
		public static void FacebookIdToPlatformUserIds(string fbAppID, List<string> fbUserIDs, Action<List<FBUsers>> success, Action<long> failed)
		{
			//URL作成 "{0}/auth/fbappusers?fbappid={1}{2}"
			string URL = string.Format(ENV.AUTH_FBAPP_USERS, ENV.getBaseURL(), fbAppID, Values(ENV.AUTH_FBAPP_USERS_VALUE, fbUserIDs));
			Bank.Request(URL, null, ErrorCode.CONNECTION_ERROR, delegate(string json) {
				AuthFBUsers dto = new AuthFBUsers();
				dto.Update(json);
				if (dto.isOK())
				{
					success(dto.pfuids);
				}
				else
				{
					failed(dto.error.InCode);
				}
			}, failed);
		}

		/// <summary>
		/// プラットフォーム使用者IDから、このアプリ（Settings.AppID）の使用者IDを引く。
		/// </summary>
		public static void PlatformUidToAppUid(PlatformID platformID, List<string> pfuids, Action<List<PlatformUsers>> success, Action<long> failed)
		{
			//URL作成 "{0}/auth/cusers?pfid={1}{2}"
			string URL = string.Format(ENV.AUTH_USERS, ENV.getBaseURL(), (int)platformID, Values(ENV.AUTH_USERS_VALUE, pfuids));
			Bank.Request(URL, null, ErrorCode.CONNECTION_ERROR, delegate(string json) {
				AuthPlatformUsers dto = new AuthPlatformUsers();
				dto.Update(json);
				if (dto.isOK())
				{
					success(dto.platformUsers);
				}
				else
				{
					failed(dto.error.InCode);
				}
			}, failed);
		}

		// "&pfuids[]=a&pfuids[]=b"
		static string Values(string name, List<string> values)
		{
			string query = string.Empty;
			foreach (string value in values)
			{
				query += name + WWW.EscapeURL(value);
			}
			return query;
		}
	}
}
