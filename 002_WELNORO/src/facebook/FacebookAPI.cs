/*
 * Defines LitJson models for Facebook Graph API responses and a wrapper for sending app requests.
 * FacebookScene deserializes friend lists into FBFriendApiResult and its own profile into
 * FBUserData, then reads each user's id, name and picture.data.url. FacebookManager checks message
 * and title lengths before it calls FB.AppRequest.
 */
using System.Collections; using System.Collections.Generic; using System.Reflection;using UnityEngine;
using Facebook.Unity;
using LitJson;

namespace facebook{

	
	//--------------------------------------------------------
	//	フレンド一覧APIのレスポンスモデル
	// 	FriendApiメソッドの戻り値でリストが使われているので、同様にリストで作る
	//--------------------------------------------------------
	// https://developers.facebook.com/docs/graph-api/advanced/#reading
	//--------------------------------------------------------
	public class FBFriendApiResult {
		/// <summary>
		/// Each entry is one user; FacebookScene iterates this list and reads Count, so a null list
		/// would make those reads throw.
		/// </summary>
		public List<facebook.FBUserData> data { get; set; }					// 友達リスト
		public facebook.FBPasing pasing { get; set; }						// 上下のデータ
		public facebook.FBSummary summary { get; set; }						// 詳細
	}


	//--------------------------------------------------------
	//	pasingモデル
	//--------------------------------------------------------
	public class FBPasing {
		public string next { get; set; }
		public string previous { get; set; }
	}
	
	//--------------------------------------------------------
	//	summaryモデル
	//--------------------------------------------------------
	public class FBSummary {
		public int total_count { get; set; }
	}

	
	//--------------------------------------------------------
	//	pictureモデル
	//--------------------------------------------------------
	public class FBPicture {
		public facebook.FBPictureData data { get; set; }
	}
	//--------------------------------------------------------
	//	データモデル
	//--------------------------------------------------------
	public class FBPictureData {
		public bool is_silhouette { get; set; }
		public string url { get; set; }
	}


	//--------------------------------------------------------
	//	友達一覧のメンバー
	//--------------------------------------------------------
	public class FBUserData {
		public string id;
		public string name;
		/// <summary>
		/// The picture URL sits two levels down, at picture.data.url, which FacebookScene downloads
		/// into a texture.
		/// </summary>
		public FBPicture picture;
	}
	


	//--------------------------------------------------------
	//
	//	Facebook連携　機能クラス
	//	FaceBookのジェネリックAPIを当プロジェクト用にカスタマイズ
	//
	//--------------------------------------------------------
	internal class FacebookManager {

		//--------------------------------------------------------
		//	フレンド招待メソッド
		//--------------------------------------------------------
		public static void CallAppRequestAsFriendSelector (string title, string message, FacebookDelegate<IAppRequestResult> callback, string[] ids=null)
		{
			// The message must have 1 to 60 characters and the title 1 to 16; otherwise the method
			// returns without sending and without calling callback, so a 17-character title sends
			// nothing.
			if(string.IsNullOrEmpty(message) || message.Length > 60 ){ 
				return; 
			}
			if(string.IsNullOrEmpty(title) || title.Length > 16){
				return;
			}
			// Named arguments select the overload; filters, excludeIds and maxRecipients are left
			// null, and data is empty.
			FB.AppRequest (
				 message: 							message                                        		// MAX length 60.
				,to: 								ids
				,filters: 							null
				,excludeIds: 						null
				,maxRecipients: 					null
				,data: 								string.Empty
				,title: 							title															// MAX length 16.
				,callback: 							callback
			);
		}
	}
}
