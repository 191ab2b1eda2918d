using System.Collections.Generic;
using UnityEngine;
using LitJson;

#if ENABLE_PUZZLE_SCORE
public class ScoreLog
{
	#region 定数
	#endregion

	#region メンバ
	private List<TurnHistory> m_TurnHistory = new List<TurnHistory>();
	#endregion
	
	#region Serialize関連
	#region クラス
	public class TurnHistory
	{
		public int t;		// ターン
		public int e;		// 出現済み女神ID数
		public List<AttackHistory> dmg;		// 攻撃履歴
		public List<DamageHistory> dmga;	// ダメージ履歴(敵からのダメージ)
		public string c;	// その他ログ
	}
	public class AttackHistory
	{
		public string tp;	// 攻撃種類(Atk/Sup/Int)
		public int d;		// ダメージ値
		public int dov;		// オーバーダメージ値
		public long sc;		// 増分スコア
		public string ki; 	// 女神の属性相性の倍率を表す文字列
		public int eidx;    // 敵のインデックス（存在しない敵の場合は-1）
        public int didx;    // 女神のインデックス（存在しない女神の場合は-1）
	}
	public class DamageHistory
	{
		public string tp; 	// 類別(about_enemy)
		public int d;		// ダメージ値
        public int dov;     // オーバーダメージ値    
	}
	[System.Serializable]
	public class StageCoeff
	{
		public string ranking_type; // 難易度ランキング
		public string ranking_type_attribution;	// 攻撃属性別難易度　Multiplayer_diver.DiverAttribution
		public string score_element_bonus_rate;	// 属性相性評価ボーナス係数 x 1,2,3,…　Multiplayer_diver.Attack_elem.ToString()
		public string score_rarity_rate;	// 女神レアリティ倍率
		public string score_over_dive_rate;	// オーバーキル倍率
		public string clear_turn;			// クリアターン数
		public string clear_hp;				// クリア時残HP
		public string max_hp;
		public string chain_average;		// 平均チェイン数 鬼門だけどね
		public string goddess_total_count;	// 総ゴッデス数
		public string score_bonus_set_effect_rate;	//	SetEffectボーナス
		public string score_bonus_odskill_rate;		//	OverDriveSkillボーナス
		}
	#endregion
	#endregion
	
#region interface
	public ScoreLog()
	{
	}
	
	public List<TurnHistory> GetTurnHistory()
	{
		return m_TurnHistory;
	}

	public TurnHistory CheckTurn( int Turn )
	{
		var TurnData = m_TurnHistory.Find( x => x.t == Turn );
		if( TurnData == null )
		{
			TurnData = new TurnHistory();
			TurnData.t = Turn;
			TurnData.dmg = new List<AttackHistory>();
			TurnData.dmga = new List<DamageHistory>();
			TurnData.c = string.Empty;
			m_TurnHistory.Add( TurnData );
		}
		return TurnData;
	}

	//--- SupertoneのSerialize処理
	public void AddScoreLog( int Turn,int GoddessCount, ATTACK_TYPE AttackType, int Damage, long AddScore )
	{
		var TurnData = CheckTurn( Turn );
		if( TurnData == null )
		{
			Debug.LogError("failure create new turn.");
			return;
		}

		TurnData.e = GoddessCount;
		
		AttackHistory AtHistory = new AttackHistory();
		AtHistory.tp = AttackType.GetAlias();
		AtHistory.d = Damage;
		AtHistory.sc = AddScore;
		TurnData.dmg.Add( AtHistory );
	}

	//--- PuzzleのSerialize処理
	public void AddPuzzleScoreLog( int Turn, int GoddessCount, ATTACK_TYPE AttackType, EnemyManager.DamageInfo.EFFECT_KIND EffectKind, int Damage, int DamageOver, long AddScore
                                 , int targetEnemyIndex, int attackDiverIndex)
	{
		var TurnData = CheckTurn( Turn );
		if( TurnData == null )
		{
			Debug.LogError("failure create new turn.");
			return;
		}

		TurnData.e = GoddessCount;
		
		AttackHistory AtHistory = new AttackHistory();
		AtHistory.tp = AttackType.GetAlias();
		AtHistory.d = Damage;
		AtHistory.dov = DamageOver;
		AtHistory.sc = AddScore;
		AtHistory.ki = EffectKind.GetAlias();
        AtHistory.eidx = targetEnemyIndex + 1;
        AtHistory.didx = attackDiverIndex + 1;
        TurnData.dmg.Add(AtHistory);
	}

	//--- PuzzleのOneTurnKill
	public void AddPuzzleScoreOneTurnKillLog( int Turn, long AddScore )
	{
		var TurnData = CheckTurn( Turn );
		if( TurnData == null )
		{
			Debug.LogError("failure create new turn.");
			return;
		}

		AttackHistory AtHistory = new AttackHistory();
		AtHistory.tp = "OTK";
		AtHistory.sc = AddScore;
		TurnData.dmg.Add( AtHistory );
	}

	//--- Puzzleのダメージ情報
	public void AddDamageLog( int Turn, ATTACK_TYPE AttackType, int Damage, int DamageOver )
	{
		var TurnData = CheckTurn( Turn );
		if( TurnData == null )
		{
			Debug.LogError("failure create new turn.");
			return;
		}

		DamageHistory DmgHistory = new DamageHistory();
		DmgHistory.tp = AttackType.GetAlias();
		DmgHistory.d = Damage;
		DmgHistory.dov = DamageOver;
		TurnData.dmga.Add( DmgHistory );
	}

	public void AddLog( int Turn, string Message )
	{
		var TurnData = CheckTurn( Turn );
		if( TurnData == null )
		{
			Debug.LogError("failure create new turn.");
			return;
		}

		TurnData.c = TurnData.c + ( string.IsNullOrEmpty(TurnData.c) ? string.Empty :","  ) + Message;
	}

	//--- SerializeとDeserialize
	public string JsonSerialize()
	{
		return (m_TurnHistory != null ? JsonMapper.ToJson( m_TurnHistory ):string.Empty);
	}

	public void JsonDeserialize( string Texts )
	{
		m_TurnHistory = LitJson.JsonMapper.ToObject<List<TurnHistory>>( Texts );
		if( m_TurnHistory == null )
		{
			m_TurnHistory = new List<TurnHistory>();
		}
	}
#endregion

}

#endif
