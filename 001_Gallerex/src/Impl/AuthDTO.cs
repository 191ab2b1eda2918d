/*
 * Parses authentication lookup replies into lists of platform users and Facebook-app users,
 * clearing the list on every Update so that a non-ok reply leaves it empty.
 */
using System.Collections.Generic;
using System.Collections;
using Gallerex.GALLANO;

namespace Gallerex.Impl
{
	internal class AuthPlatformUsers : BaseDTO
	{
		internal List<PlatformUsers> platformUsers = new List<PlatformUsers>();
		
		//更新。
		internal AuthPlatformUsers()
		{}
		/// <summary>
		/// Like the other DTOs, this checks isOK, so an error reply returns before it reads
		/// "cusers".
		/// </summary>
		internal void Update(string json)
		{
			// This Update hides rather than overrides BaseDTO.Update, so it runs only when called
			// through an AuthPlatformUsers reference.
			platformUsers.Clear();
			
			base.Update(json);
			if(isOK() == false)
			{
				return;
			}

			IList cusers = (IList)deserializedData["cusers"];

			//cuserの結果を回す
			foreach (IDictionary cuser in cusers)
			{
				//各cuserのpfs（ここにFBIDがある）をDictionaryにしまう
				Dictionary<long, string> pfuids = new Dictionary<long, string>();
				// A pfid repeated within one cuser makes Dictionary.Add throw ArgumentException.
				foreach (IDictionary pf in (IList)cuser["pfs"])
				{
					long pfid = (long)pf["pfid"];
					string pfuid = (string)pf["pfuid"];
					
					//Dicに入れる
					pfuids.Add(pfid, pfuid);
				}
			
				//各アプリケーションをループ
				foreach (IDictionary app in (IList)cuser["apps"])
				{
					//戻ってきたユーザのアプリケーションIDが自分の
					if((long)app["appid"] == Settings.AppID)
					{
						//認証したユーザが持つアプリケーションホルダの中の
						//自分が認証したアプリケーションIDの、UIDを結果に保存
						string appuid = (string)app["appuid"];
							
						//ユーザを結果にしまう
						PlatformUsers user;
						user = new PlatformUsers();
						user.cuid = (long)cuser["cuid"];
						user.appuid = appuid;
						user.pfuids = pfuids;
						platformUsers.Add(user);
							// Only the first app entry matching Settings.AppID is kept, so each
							// cuser adds at most one user, and a cuser without that app adds none.
							break;
					}
				}
			}
		}
	}

	internal class AuthFBUsers : BaseDTO
	{
		internal List<FBUsers> pfuids = new List<FBUsers>();
		
		internal AuthFBUsers()
		{}

		//更新。
		internal void Update(string json)
		{
			base.Update(json);
			
			// Clearing after base.Update still leaves the list empty for an error reply, since the
			// return comes afterwards.
			pfuids.Clear();
			if(isOK() == false)
			{
				return;
			}
				
			foreach (IDictionary fbuser in (IList)deserializedData["fbusers"])
			{
				FBUsers user;
				user = new FBUsers();
				user.pfuid = (string)fbuser["pfuid"];
				user.fbappuid = (string)fbuser["fbappuid"];
				pfuids.Add(user);
			}
		}
	}
}
