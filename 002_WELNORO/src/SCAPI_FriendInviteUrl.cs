/*
 * Collects one share URL per Space value by sending the same request once for each space. The
 * constructor puts an enumerator on the first value, and Open sends that value's number as
 * space_id. Done stores the returned invite_url in the matching field of the static Data. Next
 * then asks for FRIEND_INVITE_URL again, or, after the last value, rewinds and defers to the base
 * sequence.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SCAPI_FriendInviteUrl : SCAPI_Base
{
	[Serializable]
	public class Response
	{
		public string 	status;
		public string 	invite_url;
		public string 	rid;
		public int 		time;
	}

	public class InviteUrls
	{
		public string Line;
		public string Facebook;
		public string Twitter;
		public string Other;
	}

	private Response response;
	private IEnumerator<Space> spaces;
	/// <summary>
	/// Enum.GetValues yields these in ascending value order, so one round sends space_id 1, 2, 3
	/// and then 6.
	/// </summary>
	enum Space
	{
		Line = 1 ,
		Facebook  ,
		Twitter  ,
		Other = 6  ,
	}

	public SCAPI_FriendInviteUrl ()
		: base ()
	{
		//各SNSの共有URLを取得する為に回す
		spaces = (Enum.GetValues (typeof(Space)) as IEnumerable<Space>).GetEnumerator();
		spaces.MoveNext();
	}
	
	public static InviteUrls Data = new InviteUrls ();

	public override bool Done(string res)
	{
		response = JsonMapper.ToObject<Response>(res);

		// On a status other than "ok", the current space's field in Data keeps whatever URL it
		// held before.
		if (response.status != "ok")
			return false;
		
		switch (spaces.Current) {
		case Space.Line:
			Data.Line = response.invite_url;
			break;
		case Space.Facebook:
			Data.Facebook = response.invite_url;
			break;
		case Space.Twitter:
			Data.Twitter = response.invite_url;
			break;
		case Space.Other:
			Data.Other = response.invite_url;
			break;
		default:
			break;
		}
		
		return true;
	}

	public override ServerClient.SEQ Next()
	{
		if (spaces.MoveNext()) {
			return ServerClient.SEQ.FRIEND_INVITE_URL;
		} else {
			// Reset followed by MoveNext puts Current back on Line, so the next round on this
			// instance again starts from space_id 1.
			spaces.Reset();
			spaces.MoveNext();
			return base.Next ();
		}
	}

	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectGet_Zero(string.Format("/invite/apps/{0}/appusers/{1}/invite_url?space_id={2}&invite_code={3}",
			sc.MPZ_GALLEREX_GAME_ID , sc.GALLEREX_USER_ID_PREFIX + "" + SaveData.Data.USER_ID , (int)spaces.Current , SaveData.Data.INVITE_CODE));
	}
}
