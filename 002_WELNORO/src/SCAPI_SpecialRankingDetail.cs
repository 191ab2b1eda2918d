/*
 * Posts the special stage detail request with the session id, access token and current parameter,
 * and resets the RESULT in SCAPI_SpecialRankingDetail_Base's static Data to 0.
 */
using UnityEngine;
using System.Security.Cryptography;

/// <summary>全プレイヤで共通して取得できるデータ</summary>
public class SCAPI_SpecialRankingDetail : SCAPI_SpecialRankingDetail_Base
{
	/// <summary>キャッシュを利用しないのでAPIをOpenにして通信を行う</summary>
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/specialstage/detail/get/" + sc.SESSION_ID+"@"+sc.ACCESS_TOKEN + "/"+sc.currentStringParam, null);
		SCAPI_SpecialRankingDetail_Base.Data.RESULT = 0;
	}
}
