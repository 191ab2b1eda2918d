using System;
using System.Collections.Generic;
using System.Collections;

namespace Gallerex.Impl
{
	/// <summary>
	/// API DTO for AppVersion.
	/// </summary>
	public class AppVersionDTO : BaseDTO
	{
		/// <summary>
		/// Instance copy used by the current CheckUpdate path.
		/// </summary>
		private AppVersion appVersion;
		/// <summary>
		/// Static copy used only by the obsolete setAppVersionStruct and getAppVersionStruct pair.
		/// </summary>
		private static AppVersion appver;

		/// <summary>
		/// 更新。
		/// </summary>
		/// <param name="json">Json.</param>
		public override void Update(string json)
		{

			base.Update(json);

			if(isOK() == false)
			{
				return;
			}

			IList versions= (IList)deserializedData["versions"];

			// Each entry overwrites the previous one, so only the last element of "versions" is
			// kept; an empty list leaves the earlier value untouched.
			foreach (IDictionary version in versions)
			{
				//最新バージョン、最低バージョンの情報をObjectに入れる。
				// SDK_1.3.0 JSON対応, 1, 2 → latest, must
				appVersion = default(AppVersion);
				appVersion.latest = Convert.ToInt32(version["latest"]);
				appVersion.must = Convert.ToInt32(version["must"]);
				appVersion.marketURL = (string)version["market_url"];

				// Zero or a negative value stores null, which IsReleased treats as released. A
				// value outside the Int32 range makes this conversion throw, as the value
				// itself is stored as Int32.
				if(Convert.ToInt32(version["examination"]) > 0)
				{
                    appVersion.examination = Convert.ToInt32(version["examination"]);
				}
				else
				{
                    appVersion.examination = null;
				}

			}

		}


		//================================================================
		//	最新or必須 アップデート情報を構造体で格納
		//================================================================
		[Obsolete]
		public static void setAppVersionStruct(string json)
		{
			// Unlike Update, this does not check the reply status before reading "versions".
			IDictionary dict = (IDictionary)Gallerex.Impl.Json.Deserialize(json);
			IList versions= (IList)dict["versions"];
			foreach (IDictionary version in versions)
			{
				//最新バージョン、最低バージョンの情報をObjectに入れる。
				// SDK_1.3.0 JSON対応, 1, 2 → latest, must
				appver = default(AppVersion);
				appver.latest = Convert.ToInt32(version["latest"]);
				appver.must = Convert.ToInt32(version["must"]);
				appver.marketURL = (string)version["market_url"];

                if (Convert.ToInt32(version["examination"]) > 0)
				{
                    appver.examination = Convert.ToInt32(version["examination"]);
				}
				else
				{
                    appver.examination = null;
				}
			}
		}
		
		/// <summary>
		/// Gets the app version struct.
		/// </summary>
		/// <returns>The app version struct.</returns>
		public static AppVersion getAppVersionStruct () 
		{
			return appver;
		}

        /// <summary>
        /// Gets the app version.
        /// </summary>
        /// <returns>The app version.</returns>
        public AppVersion getAppVersion()
        {
            return appVersion;
        }

	}
}
