/*
 * Fetches the stored high-score party for one ranking stage and turns it into five
 * SaveData.DiverInfo entries in SaveData.friendPartySets. Open empties that list and posts a
 * request whose path carries the session id, '@', the access token, '/' and
 * ServerClient.currentStringParam. Done parses the JSON reply into the static Data, applies the
 * time and result code (no token update here), then fills the list. Each of the five party slots
 * is read through getDiverInfoFromIndex and copied by setInfo, which also derives bonus stats
 * against a looked-up base record.
 */
using System;
using LitJson;

public class SCAPI_SpecialRankingHighScore : SCAPI_Base
{
	public static SCAPI_SpecialRankingHighScore.SpecialRankingHighScore Data;

	public SCAPI_SpecialRankingHighScore()
	{
	}

	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// Cleared before the request so that Done appends exactly five fresh entries for this
		// reply instead of adding to an earlier party.
		SaveData.friendPartySets.Clear();
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectPost_SID(string.Concat("/rankingstage/detail/get/highscore/", this.sc.SESSION_ID, "@", this.sc.ACCESS_TOKEN, "/", this.sc.currentStringParam), null);
	}

	private void setInfo(SaveData.DiverInfo info, SCAPI_SpecialRankingHighScore.diver_info di)
	{
		if (di == null)
		{
			return;
		}
		SaveData.DiverInfo diverInfo = new SaveData.DiverInfo();
		diverInfo.DiverID = di.diverId;
		diverInfo.Level = di.diverLevel;
		SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(diverInfo);
		info.DiverID = di.diverId;
		info.Level = di.diverLevel;
		info.Exp = 0;
		info.SkillLevel = di.diverSkillLevel;
		info.hp = di.diverLife;
		info.atk = di.diverAttack;
		info.heal = di.diverHeal;
		// Promote values are the reply's stat minus the stat left in the temporary record after
		// GetDiverInfo has run. For example, diverAttack 1200 against a looked-up atk of 1000
		// gives diver_attack_promote 200.
		info.diver_attack_promote = di.diverAttack - diverInfo.atk;
		info.diver_heal_promote = di.diverHeal - diverInfo.heal;
		info.diver_life_promote = di.diverLife - diverInfo.hp;
		info.overlap_count = di.diverOverdiveCount;
	}

	public override bool Done(string res)
	{
		SCAPI_SpecialRankingHighScore.Data = JsonMapper.ToObject<SCAPI_SpecialRankingHighScore.SpecialRankingHighScore>(res);
		this.UpdateTime(SCAPI_SpecialRankingHighScore.Data.CURRENT_TIME);
		this.ResultCode(SCAPI_SpecialRankingHighScore.Data.RESULT);
		if (SCAPI_SpecialRankingHighScore.Data.RESULT == 1)
		{
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
				for (int i = 0; i < 5; i++)
				{
					SaveData.DiverInfo diverInfo = new SaveData.DiverInfo();
					// The entry is added before setInfo runs, so an empty slot still leaves a
					// default DiverInfo in its position, and list indexes 0 to 4 stay aligned with
					// diver1 to diver5.
					SaveData.friendPartySets.Add(diverInfo);
					this.setInfo(diverInfo, SCAPI_SpecialRankingHighScore.Data.HIGH_SCORE_INFO.party_info.getDiverInfoFromIndex(i));
				}
			}
			return true;
		}
		return true;
	}

	[Serializable]
	public class diver_info
	{
		public int diverId;

		public int diverLevel;

		public int diverLife;

		public int diverAttack;

		public int diverHeal;

		public int diverSkillLevel;

		public int diverOverdiveCount;

		public diver_info()
		{
		}
	}

	[Serializable]
	public class _party_info
	{
		public SCAPI_SpecialRankingHighScore.diver_info diver1;

		public SCAPI_SpecialRankingHighScore.diver_info diver2;

		public SCAPI_SpecialRankingHighScore.diver_info diver3;

		public SCAPI_SpecialRankingHighScore.diver_info diver4;

		public SCAPI_SpecialRankingHighScore.diver_info diver5;

		public _party_info()
		{
		}

		public SCAPI_SpecialRankingHighScore.diver_info getDiverInfoFromIndex(int idx)
		{
			// Index 0 to 4 maps to diver1 to diver5; any other index gives null, which setInfo
			// treats as an empty slot.
			switch (idx)
			{
				case 0:
				{
					return this.diver1;
				}
				case 1:
				{
					return this.diver2;
				}
				case 2:
				{
					return this.diver3;
				}
				case 3:
				{
					return this.diver4;
				}
				case 4:
				{
					return this.diver5;
				}
			}
			return null;
		}
	}

	[Serializable]
	public class _HIGH_SCORE_INFO
	{
		public int goddess_id;

		public SCAPI_SpecialRankingHighScore._party_info party_info = new SCAPI_SpecialRankingHighScore._party_info();

		public _HIGH_SCORE_INFO()
		{
		}
	}

	[Serializable]
	public class SpecialRankingHighScore
	{
		public int RESULT;

		public SCAPI_SpecialRankingHighScore._HIGH_SCORE_INFO HIGH_SCORE_INFO;

		public long CURRENT_TIME;

		public SpecialRankingHighScore()
		{
		}
	}
}
