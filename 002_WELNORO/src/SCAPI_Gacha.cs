// ---------------------------------------------------------------------
// ガチャ実行
// ---------------------------------------------------------------------

using System.Collections.Generic;
using LitJson;
using System;

public class SCAPI_Gacha : SCAPI_Base
{
	// 受け取りデータクラス
	[System.Serializable]
	public class _GET_DIVER_INFOS
	{
		public int id;
		public int user_id;
		public int diver_id;
		public int diver_level;
		public int diver_skill_level;
		public int diver_overlap_reinforce_count;
		public int isNewDiver;
		public string img_chb;

		public int diver_life_promote;
		public int diver_attack_promote;
		public int diver_heal_promote;
	}

	[System.Serializable]
	public class GachaResult
	{
		/// <summary>
		/// Starts at 1, so the empty object Open assigns reads as RESULT 1 with no divers until
		/// Done replaces it with the parsed reply.
		/// </summary>
		public int 				RESULT = 1;
		public List<_GET_DIVER_INFOS> 		GET_DIVER_INFOS = new List<_GET_DIVER_INFOS>();

		public int 				GACHA_TICKET_AMOUNT;
		public int 				GEM_AMOUNT;			// プレイヤーの所持ジェム

		public string 			ACCESS_TOKEN_REGEN;
		public long 			CURRENT_TIME;

		public int 				MESSAGE_SPEAKER;
		public string 			MESSAGE;

		/// <summary>
		/// Done copies these onto the SCAPI_GachaList entry whose id equals playGachaId.
		/// </summary>
		public int 				step_max;		
		public int 				step_current;		
	}

	public static GachaResult Data;

	/// <summary>
	/// Must hold the id of the gacha being played before Done runs; otherwise the step values are
	/// not copied to any list entry.
	/// </summary>
	public static int playGachaId;

	public override void Open()
	{
		Data = new GachaResult ();
		sc = ServerClient.Instance;
		sc.createConnectPost_SID("/gacha/play/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}

	/// <summary>
	/// Reorders GET_DIVER_INFOS so that, where possible, no two neighbouring entries share a
	/// diver_id. Each pass scans the remaining entries circularly from a random start and takes the
	/// first whose diver_id differs from the previous pick. If every remaining entry matches, it
	/// takes the first one. For example, ids 5, 5, 7 come out as 5, 7, 5 or as 7, 5, 5.
	/// </summary>
	private	void	shuffle()
	{
		List<_GET_DIVER_INFOS> list = new List<_GET_DIVER_INFOS>();
		int a = Data.GET_DIVER_INFOS.Count;
		int lastDiverId = -1;
		// Runs once per original entry, and each pass removes exactly one object from the source.
		// Afterwards the source is empty and list holds every entry once.
		for (int i = 0; i < a; ++i) 
		{
			int all = Data.GET_DIVER_INFOS.Count;
			int begin = UnityEngine.Random.Range(0, all - 1);
			bool picked = false;
			for (int j = 0; j < Data.GET_DIVER_INFOS.Count; ++j) 
			{
				int index = (begin + j) % all;
				_GET_DIVER_INFOS picked_info = Data.GET_DIVER_INFOS[index];
				if (picked_info.diver_id != lastDiverId) 
				{
					lastDiverId = picked_info.diver_id;
					list.Add(picked_info);
					// The class does not override Equals, so Remove matches by reference and takes
					// out only this exact object, even if another entry holds the same values.
					Data.GET_DIVER_INFOS.Remove(picked_info);
					picked = true;
					break;
				}
			}
			if (false == picked) 
			{
				_GET_DIVER_INFOS picked_info = Data.GET_DIVER_INFOS[0];
				lastDiverId = picked_info.diver_id;
				list.Add(picked_info);
				Data.GET_DIVER_INFOS.Remove(picked_info);
			}
		}

		Data.GET_DIVER_INFOS.Clear();
		foreach (_GET_DIVER_INFOS result in list) 
		{
			Data.GET_DIVER_INFOS.Add(result);
		}
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<GachaResult>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		
		ResultCode(Data.RESULT);
		switch (Data.RESULT) 
		{
		case 1:
			// The null and empty checks apply only while ConnectActive is true; in that case an
			// empty draw makes Done return false.
			if (ServerClient.Instance.ConnectActive) 
			{
				if (null == Data.GET_DIVER_INFOS) {
					return false;
				}
				if (Data.GET_DIVER_INFOS.Count <= 0) {
					return false;
				}
			}

			if (Data.GET_DIVER_INFOS.Count > 1)
			{
				shuffle();
			}

			// Step progress is copied only when a gacha list has been loaded and contains
			// playGachaId. Otherwise it stays only in Data.
			if (null != SCAPI_GachaList.Data) {
				if (null != SCAPI_GachaList.Data.GACHA_LIST) {
					var gachaData = SCAPI_GachaList.Data.GACHA_LIST.Find (x => x.id == playGachaId);
					if (null != gachaData) {
						gachaData.step_current = Data.step_current;
						gachaData.step_max = Data.step_max;
					}
				}
			}

			return true;


		// This code returns true like a successful draw but skips the shuffle and the step update.
		case -4103: //デイリーガチャ回数オーバー
			if (ServerClient.Instance.ConnectActive) 
			{

			}
			return true;
		default:
			return false;
		}
	}
}
