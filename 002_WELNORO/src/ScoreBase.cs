/*
 * Holds the score coefficients for one play and turns them into the multipliers applied to each
 * damage record. SetDatas loads the coefficients from the game-start reply. It uses the
 * ranking-stage coefficient block when the special stage type is ranking score, and the normal
 * client coefficient block otherwise. When the chosen block is null, the current field values
 * stay. SetPartyRarity writes the party rarity rate into the score info. The virtual hooks
 * CanAggregate, GetCalculateRate and GetOriginalRate give the per-damage and overall rates;
 * subclasses override these per ranking kind, and ScoreElement also extends SetDatas.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// スコア計算の係数 (通常ステージ). ゲーム開始で受け取った係数を持ち,
/// 1回分のダメージをスコアにする時の倍率を返す. ランキングの種類ごとに派生する.
/// </summary>
public class ScoreBase
{
	/// <summary>
	/// 1回分のダメージ (スコアになる前と後)
	/// </summary>
	public class ScorePointData
	{
		/// <summary>
		/// Score after conversion; damage holds the raw amount before conversion.
		/// </summary>
		public ObscuredLong score = 0;
		public ObscuredInt damage = 0;
		public ObscuredInt overDamage = 0;		// 倒した時の超過ダメージ
		public ObscuredInt maxHp = 0;			// 敵の最大HP
		public ELEMENT element = ELEMENT.NONE;
		public ATTACK_TYPE attackType = ATTACK_TYPE.UNKNOWN;
		public ObscuredBool isFixed = false;	// スコアに加算済み
		public ObscuredInt showCount = 0;		// 表示した回数
	}

	// 18コンボ中
	public ObscuredBool b18 = false;

	// オーバーキル補正: (超過ダメージ/最大HP)^pow, 上限 max
	public ObscuredFloat score_over_kill_pow = 0.2f;
	public ObscuredFloat score_over_kill_max = 2f;

	// ワンターンキル倍率
	public ObscuredFloat score_rate_1tkill = 1f;

	// 18コンボ倍率
	protected ObscuredFloat m_score_rate_18 = 1f;

	// パーティのレアリティ係数
	protected ObscuredDouble score_rarity_base = 1;
	/// <summary>
	/// With the exponent at 0 the rarity sum has no effect, because base × n^0 equals base.
	/// </summary>
	protected ObscuredDouble score_rarity_pow = 0;

	public ScoreBase()
	{
	}

	/// <summary>
	/// Virtual so a subclass can supply its own 18-combo rate; GetCalculateRate reads the rate
	/// through this property, not the field.
	/// </summary>
	public virtual ObscuredFloat score_rate_18
	{
		get { return m_score_rate_18; }
	}

	/// <summary>
	/// ゲーム開始で受け取った係数を読み込む (ランキングステージはランキングの係数)
	/// </summary>
	public virtual void SetDatas()
	{
		// The ranking branch returns early, so its coefficients never mix with the normal block.
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType == (int)SpecialStageType.RANKING_SCORE)
		{
			SCAPI_GameStartRanking._RANKING_STAGE_PLAY_COEFFICIENT rank = SCAPI_GameStartRanking.Data.RANKING_STAGE_PLAY_COEFFICIENT;
			if (rank == null)
			{
				// With no ranking block, every coefficient keeps its current value (the field
				// defaults on a fresh instance).
				return;
			}
			// The ranking values are cast to float here, while the normal block's values below are
			// assigned as they are.
			score_over_kill_pow = (float)rank.score_over_kill_pow;
			score_over_kill_max = (float)rank.score_over_kill_max;
			score_rate_1tkill = (float)rank.score_1turn_kill_bonus_rate;
			m_score_rate_18 = (float)rank.score_18_bonus_rate;
			score_rarity_base = rank.score_rarity_base;
			score_rarity_pow = rank.score_rarity_pow;
			return;
		}

		SCAPI_GameStart._CLIENT_COEFFICIENT coef = SCAPI_GameStart.Data.CLIENT_COEFFICIENT;
		if (coef == null)
		{
			return;
		}
		score_over_kill_pow = coef.score_over_kill_pow;
		score_over_kill_max = coef.score_over_kill_max;
		score_rate_1tkill = coef.score_1turn_kill_bonus_rate;
		score_rarity_base = coef.score_rarity_rate;
		// Normal stages have no rarity exponent, so PtRarityRate reduces to the flat
		// score_rarity_rate.
		score_rarity_pow = 0;
		// Only the first entry of the 18-combo list is used; a null or empty list keeps the
		// current m_score_rate_18.
		if (coef.score_18_bonus_rate_list != null && 0 < coef.score_18_bonus_rate_list.Count)
		{
			m_score_rate_18 = coef.score_18_bonus_rate_list[0];
		}
	}

	/// <summary>
	/// パーティのレアリティ係数: base × (レアリティ合計)^pow
	/// </summary>
	public void SetPartyRarity(PlayScore.SCORE_INFO info)
	{
		// Sums the master rarity of each party diver; a diver missing from the save data or the
		// master set adds nothing.
		int rarity = 0;
		foreach (int index in SingletonMonoBehaviour<GlobalParamObject>.Instance.divers)
		{
			SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex(index);
			if (diver == null)
			{
				continue;
			}
			DiversData.DiverData data;
			if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.TryGetValue(diver.DiverID, out data))
			{
				rarity += data.rarity;
			}
		}
		// The sum is clamped to at least 1, so an empty party gives base × 1^pow = base; for
		// example, base 1.0, pow 0.5 and a sum of 16 give 4.0.
		info.PtRarityRate = (double)score_rarity_base * System.Math.Pow(Mathf.Max(rarity, 1), (double)score_rarity_pow);
	}

	// このダメージをスコアに数えるか
	public virtual ObscuredBool CanAggregate(ScorePointData data = null)
	{
		// The base class counts every damage, and data may be null.
		return true;
	}

	// 全ダメージに掛かる倍率 (18コンボ中は18コンボ倍率)
	public virtual ObscuredFloat GetCalculateRate()
	{
		// For example, with b18 set and a rate of 1.5, every damage is multiplied by 1.5;
		// otherwise the rate is 1.
		return b18 ? score_rate_18 : (ObscuredFloat)1f;
	}

	// ダメージごとの倍率
	public virtual double GetOriginalRate(ScorePointData data)
	{
		return 1.0;
	}

	// スコア送信に付ける係数 (ランキング)
	public virtual object GetRankingDatas()
	{
		return SCAPI_GameStartRanking.Data.RANKING_STAGE_PLAY_COEFFICIENT;
	}

	// スコア送信に付ける係数 (通常)
	public virtual object GetNormalDatas()
	{
		return SCAPI_GameStart.Data.CLIENT_COEFFICIENT;
	}
}
