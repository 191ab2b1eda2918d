/*
 * Fetches the user's five party sets and copies them into save data. On RESULT 1 with an active
 * connection, Done writes the first entry of each of the lists party0 to party4 into partySets
 * slots 0 to 4. It then rebuilds GlobalParamObject.divers from party set 0.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_PartyList : SCAPI_Base
{
	[System.Serializable]
	public class _USER_PARTY
	{
		public int			party_id;
		public int			party_no;
		public string		party_name;
		public int			diver_inven_id_0;
		public int			diver_inven_id_1;
		public int			diver_inven_id_2;
		public int			diver_inven_id_3;		
		public int			party_play_count;
		public long			created_at;
	}
	
	[System.Serializable]
	public class _USER_PARTY_LIST
	{
		public List<_USER_PARTY> party0 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party1 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party2 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party3 = new List<_USER_PARTY>();
		public List<_USER_PARTY> party4 = new List<_USER_PARTY>();
	}
	
	[System.Serializable]
	public class UserPartyList
	{
		public int			RESULT;
		public _USER_PARTY_LIST	USER_PARTY_LIST;
		
		public string 		ACCESS_TOKEN_REGEN;
		public long			CURRENT_TIME;
	}
	
	public static SCAPI_PartyList.UserPartyList Data;

	public SCAPI_PartyList ()
	{

	}

	public override void Open ()
	{
		sc = ServerClient.Instance;
		sc.createConnectGet_SID ("/user/party/list/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN);
	}
	
	/// <summary>
	/// Grows partySets with empty PartyInfo entries until index pid exists, and replaces a null
	/// slot. It then stores party_id and the four diver inventory IDs, converted to indices by
	/// DiverInventoryIDToIndex. For example, pid 4 on an empty list adds five entries.
	/// </summary>
	void setInfo (int pid, _USER_PARTY up)
	{
		SaveData.GameData gd = SaveData.Data;
		while (gd.partySets.Count <= pid) {
			gd.partySets.Add(new SaveData.PartyInfo());
		}
		if (gd.partySets[pid] == null) {
			gd.partySets[pid] = new SaveData.PartyInfo();
		}

		gd.partySets[pid].party_id = up.party_id;
		gd.partySets[pid].partys[0] = SaveData.DiverInventoryIDToIndex(up.diver_inven_id_0);
		gd.partySets[pid].partys[1] = SaveData.DiverInventoryIDToIndex(up.diver_inven_id_1);
		gd.partySets[pid].partys[2] = SaveData.DiverInventoryIDToIndex(up.diver_inven_id_2);
		gd.partySets[pid].partys[3] = SaveData.DiverInventoryIDToIndex(up.diver_inven_id_3);
	}

	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<SCAPI_PartyList.UserPartyList> (res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		
		if (Data.RESULT == 1) {
			if (ServerClient.Instance.ConnectActive) {

				setInfo(0, Data.USER_PARTY_LIST.party0[0]);
				setInfo(1, Data.USER_PARTY_LIST.party1[0]);
				setInfo(2, Data.USER_PARTY_LIST.party2[0]);
				setInfo(3, Data.USER_PARTY_LIST.party3[0]);
				setInfo(4, Data.USER_PARTY_LIST.party4[0]);

				GlobalParamObject gpo = GlobalParamObject.Instance;
				gpo.divers.Clear ();
				// Only values above zero from party set 0 are added. Empty slots are skipped, so
				// divers may end with fewer than four entries.
				for (int index = 0; index < 4; ++index) {
					if( 0 < SaveData.GetPartySetsIndex(0, index) ){
						gpo.divers.Add (SaveData.GetPartySetsIndex(0, index));
					}
				}
			}
			return true;
		}
		return false;
	}
}
