// ---------------------------------------------------------------------
// フレンド処理一括処理
// ---------------------------------------------------------------------

using System.Collections.Generic;
using LitJson;

/// <summary>
/// フレンド一括処理。
/// </summary>
public class SCAPI_FriendBulkAcceptDecline : SCAPI_Base
{
	/// <summary>
	/// 受け取りデータクラス
	/// </summary>
	[System.Serializable]
	public class ResultOK
	{
		/// <summary>
		/// One entry of the accept_ok or decline_ok lists in _RESULT_DETAIL.
		/// </summary>
		public int			user_id;
		public int			friend_list_id;
	}
	
	[System.Serializable]
	public class ResultNG
	{
		/// <summary>
		/// One entry of accept_ng or decline_ng. This class stores error_code as the server sent it
		/// and does not interpret it.
		/// </summary>
		public int			error_code;
		public int			friend_list_id;
	}
	
	[System.Serializable]
	public class _RESULT_DETAIL
	{
		public List<ResultOK>		accept_ok;
		public List<ResultNG>		accept_ng;
		public List<ResultOK>		decline_ok;
		public List<ResultNG>		decline_ng;
	}
	
	[System.Serializable]
	public class FriendList 
	{
		public int													RESULT;
		/// <summary>
		/// The three lists reuse SCAPI_FriendList._FRIEND_LIST, so FRIEND_LIST_RECEIVED has the row
		/// type SCAPI_FriendList.UpdateNoticeList accepts. Done itself copies none of them into
		/// SaveData.
		/// </summary>
		public List<SCAPI_FriendList._FRIEND_LIST>					FRIEND_LIST_ACCEPTED = new List<SCAPI_FriendList._FRIEND_LIST>();
		public List<SCAPI_FriendList._FRIEND_LIST>					FRIEND_LIST_APPLICATE= new List<SCAPI_FriendList._FRIEND_LIST>();
		public List<SCAPI_FriendList._FRIEND_LIST>					FRIEND_LIST_RECEIVED = new List<SCAPI_FriendList._FRIEND_LIST>();
		public _RESULT_DETAIL										RESULT_DETAIL;
		public int													FRIEND_COUNT;
		public int													FRIEND_COUNT_RECEIVED;
		public int													FRIEND_LIMIT_COUNT;
		public string												ACCESS_TOKEN_REGEN;
		
		public long													CURRENT_TIME;
	}
	public static FriendList Data;

	public override void Open()
	{
		sc = ServerClient.Instance;
		// The session id and access token are joined by '@' and followed by sc.currentStringParam,
		// which must be set before Open. The post body is null.
		sc.createConnectPost_SID("/friend/request/bulkacceptdecline/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<FriendList>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);

		// ResultCode, UpdateTime and UpdateToken run before the result is checked, so they also
		// see failed responses. Done returns true only for RESULT 1.
		ResultCode(Data.RESULT);
		switch (Data.RESULT) 
		{
		case 1:	//内容更新
			return true;
		}
		return false;
	}

}
