/*
 * Holds the scoring coefficients and turns hit damage and end-of-stage state into score parts,
 * each truncated to a long. CalcNormalScore and CalcOverKillScore give per-hit parts that
 * CalcDamageScore adds; the other Calc methods scale a base score by one coefficient, and several
 * of them read game singletons. Initialize loads the coefficients from game-start data,
 * OnRestoreData loads them from saved play data, OnWriteData saves them, and SetLeaderSkill sets
 * the normal-score multiplier. The end bonus methods also record clear turn, HP, chain average and
 * goddess total, and the matching properties read these values. Subclasses override CanAggregate
 * to limit which hits count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PuzzleScore
{
	public class Calculator
	{
		private bool isScoreOn;
		/// <summary>
		/// Multiplier for CalcNormalScore. It stays 1 until SetLeaderSkill runs, so damage passes
		/// through unchanged.
		/// </summary>
		private float leaderSkillRate = 1;
		private float score_over_kill_pow = 0.2f;
		/// <summary>
		/// Upper limit on the overkill ratio. With the default exponent 0.2, the excess damage must
		/// reach 32 times max HP before this cap of 2 applies.
		/// </summary>
		private float score_over_kill_max = 2;
		private float score_1turn_kill_bonus_rate = 2.5f;
		/// <summary>
		/// Indexed by the goddess manager's continuityCount in CalcEighteenScore. Every default
		/// entry is the same, so the rate depends on that count only after Initialize or
		/// OnRestoreData replaces the list.
		/// </summary>
		private List<float> score_18_bonus_rate_list = new List<float> { 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f, 2.7f };
		private float score_element_bonus_rate = 4;
		private float score_rarity_rate = 1;
		private float score_over_dive_rate = 1;
		/// <summary>
		/// Turn limit for CalcClearTurnBonus. Clearing on this turn or later earns no turn bonus.
		/// </summary>
		private int score_bonus_clear_turn = 18;
		private float score_bonus_clear_turn_rate = 1;
		private float score_bonus_hp_max_rate = 2;
		private float score_bonus_hp_rate = 1;
		private float score_bonus_chain_average_rate = 0.1f;
		private float score_bonus_chain_average_pow = 1.2f;
		private float score_bonus_18_pow = 1.2f;
		private float score_bonus_18_rate = 0.1f;
		private float score_bonus_set_effect_rate = 1;
		private bool isStageNewCoefficient = true;
		/// <summary>
		/// These four values are written only by the end bonus methods. The matching properties
		/// hold the defaults, or the last computed values, until those methods have run.
		/// </summary>
		private int clearTurn = 0;
		private int clearHP = 0;
		private float chainAverage = 0;
		private int goddessTotalCount = 0;

		public Calculator()
		{}

		public float ScoreElementBonusRate{	
			get{
				return score_element_bonus_rate;
			}
		}
		
		public float ScoreRarityRate{	
			get{
				return score_rarity_rate;
			}
		}

		public float ScoreOverDiveRate{	
			get{
				return score_over_dive_rate;
			}
		}

		public float ScoreBonusSetEffectRate	
		{
			get
			{
				return score_bonus_set_effect_rate;
			}
		}

		public bool IsStageNewCoefficient	
		{
			get
			{
				return isStageNewCoefficient;
			}
		}

		
		public bool IsScoreOn	
		{
			get
			{
				return isScoreOn;
			}
		}

		public int ClearTurn	
		{
			get
			{
				return clearTurn;
			}
		}

		public int ClearHP	
		{
			get
			{
				return clearHP;
			}
		}

		public float ChainAverage	
		{
			get
			{
				return chainAverage;
			}
		}
		
		public int GoddessTotalCount	
		{
			get
			{
				return goddessTotalCount;
			}
		}

		/// <summary>
		/// Replaces every coefficient with the values from the game-start data. leaderSkillRate and
		/// the recorded results are left unchanged.
		/// </summary>
		public void Initialize(SCAPI_GameStart._CLIENT_COEFFICIENT CLIENT_COEFFICIENT)
		{
            isStageNewCoefficient = CLIENT_COEFFICIENT.isStageNewCoefficient;
            isScoreOn = CLIENT_COEFFICIENT.isScoreOn;
            score_over_kill_pow = CLIENT_COEFFICIENT.score_over_kill_pow;
            score_over_kill_max = CLIENT_COEFFICIENT.score_over_kill_max;
            score_1turn_kill_bonus_rate = CLIENT_COEFFICIENT.score_1turn_kill_bonus_rate;
            score_18_bonus_rate_list = CLIENT_COEFFICIENT.score_18_bonus_rate_list;
            score_element_bonus_rate = CLIENT_COEFFICIENT.score_element_bonus_rate;
            score_bonus_clear_turn = CLIENT_COEFFICIENT.score_bonus_clear_turn;
            score_bonus_clear_turn_rate = CLIENT_COEFFICIENT.score_bonus_clear_turn_rate;
            score_bonus_hp_max_rate = CLIENT_COEFFICIENT.score_bonus_hp_max_rate;
            score_bonus_hp_rate = CLIENT_COEFFICIENT.score_bonus_hp_rate;
            score_bonus_chain_average_rate = CLIENT_COEFFICIENT.score_bonus_chain_average_rate;
            score_bonus_chain_average_pow = CLIENT_COEFFICIENT.score_bonus_chain_average_pow;
            score_bonus_18_pow = CLIENT_COEFFICIENT.score_bonus_18_pow;
            score_bonus_18_rate = CLIENT_COEFFICIENT.score_bonus_18_rate;
            score_rarity_rate = CLIENT_COEFFICIENT.score_rarity_rate;
			score_over_dive_rate = CLIENT_COEFFICIENT.score_over_dive_rate;
            score_bonus_set_effect_rate = CLIENT_COEFFICIENT.score_bonus_set_effect_rate;
		}

		public void SetLeaderSkill(LeaderSkill leaderSkill)
		{
            // The stored rate is used only by CalcNormalScore.
            leaderSkillRate = leaderSkill.InvokeGetRate<ScoreSpRate>(s => s.ScoreRate());
		}
		
		/// <summary>
		/// The base class lets every hit count. Ranking subclasses override this method to add a
		/// condition.
		/// </summary>
		public virtual bool CanAggregate()
		{
			return true;
		}

		public virtual bool CanAggregate(ELEMENT element)
		{
			return true;
		}

		public virtual long CalcNormalScore(int damage)
		{
			// Worked example: 1000 damage with a leader rate of 1.5 gives 1500. The cast to long
			// truncates any fraction.
			float calcBaseScore = 0f;
			
			calcBaseScore = damage * leaderSkillRate;
			
			OutputDebug( string.Format("通常スコア : {0} | ダメージ({1} * スコア上昇スキル({2})", calcBaseScore, damage, leaderSkillRate) );
			return (long)calcBaseScore;
		}

		public virtual long CalcOverKillScore(int damage, int enemyCurrentHp, int enemyMaxHp)
		{
			float calcBaseScore = 0f;
			// A negative value here means the hit went past the enemy's remaining HP. If the hit
			// does not kill, the method returns 0.
			int overKillDamage = enemyCurrentHp - damage;
			
			if( overKillDamage < 0 )
			{
				// オーバーダメージ算出
				int overDamage = Mathf.Abs(overKillDamage);
				// Example: current HP 500, damage 1500 and max HP 2000 give an excess of 1000.
				// Then 0.5 to the power 0.2 is about 0.87, so the score is about 1741. The low
				// exponent makes small overkills pay a large share of max HP.
				float killScoreRate = Mathf.Pow((float)overDamage / enemyMaxHp, score_over_kill_pow);
				killScoreRate = Mathf.Min (killScoreRate, score_over_kill_max);
				calcBaseScore = killScoreRate * enemyMaxHp;
				
				OutputDebug( string.Format("オーバーキルスコア : {0} | (超過ダメ({1}) / 最大HP({2}) ^ score_over_kill_pow({3})) * 最大HP({2})", calcBaseScore, overDamage, enemyMaxHp, score_over_kill_pow) );
			}
			
			return (long)calcBaseScore;
		}
		
		public virtual long CalcDamageScore(long normalScore, long overKillScore)
		{
			// The sum is the base score that the multiplier methods below expect.
			return normalScore + overKillScore;
		}


		public virtual long CalcRarityScore(long baseScore)
		{
			float rarityScore = (baseScore * score_rarity_rate);

			OutputDebug( string.Format("レアリティスコア : {2} | ダメージスコア({0}) * レアリティ係数({1})", baseScore, score_rarity_rate, rarityScore) );
			
			return (long)rarityScore;
		}

		public virtual long CalcOneTurnKillScore(long baseScore)
		{
			float oneTurnKillScore = 0;

			// Applies only when no enemy is left alive and the local wave count is 0, which the
			// code treats as a first-turn clear. Otherwise the method returns 0.
			if( ! SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_manager.CheckEnemyAlive() && 
			    SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_manager.EnemyWaveCountLocal == 0 )
			{
				// With the default rate 2.5, a base score of 1000 gives 2500.
				oneTurnKillScore = (baseScore * score_1turn_kill_bonus_rate);

				OutputDebug( string.Format("１ターンキルスコア : {2} | ダメージスコア({0}) * １ターンキル係数({1})", baseScore, score_1turn_kill_bonus_rate, oneTurnKillScore) );
			}

			return (long)oneTurnKillScore;
		}

		public virtual long CalcOverDiveScore(long baseScore)
		{
			float overDiveScore = (baseScore * score_over_dive_rate);

			OutputDebug( string.Format("オーバーダイブスコア : {2} | ダメージスコア({0}) * オーバーダイブ係数({1})", baseScore, score_over_dive_rate, overDiveScore) );

			return (long)overDiveScore;
		}

		public virtual long CalcEighteenScore(long baseScore)
		{
			float eighteenScore = 0f;

			GameFieldGoddessManager ggm = SingletonMonoBehaviour<GameFieldGoddessManager>.Instance;
			
			// Returns 0 unless a goddess is currently present.
			if( ggm.goddessExist )
			{
				eighteenScore = baseScore * score_18_bonus_rate_list[ggm.continuityCount];
				
				OutputDebug( string.Format("１８発動中スコア : {2} | ダメージスコア({0}) * １８発動中係数({1})", baseScore, score_18_bonus_rate_list[ggm.continuityCount], eighteenScore) );
			}
			
			return (long)eighteenScore;
		}

		public virtual long CalcElementScore(long baseScore)
		{
			float calcElementScore = (baseScore * score_element_bonus_rate);
			
			OutputDebug( string.Format("属性スコア : {2} | ダメージスコア({0}) * 属性スコア係数({1})", baseScore, score_element_bonus_rate, calcElementScore) );
			return (long)calcElementScore;
		}
		
		public virtual long CalcClearTurnBonus(long baseScore)
		{
			// The map's wave count is the fewest turns in which the stage can be cleared. It sets
			// the denominator of the rate below.
			int mapWaveCount = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets.Count();
			clearTurn = SingletonMonoBehaviour<GameFieldObject>.Instance.enemy_manager.EnemyTotalTurn;//現在ターン
			
			// Example: limit 18, 3 waves, cleared on turn 8 gives 10/15, about 0.67, so a base of
			// 9000 gives 6000. Clearing in as many turns as there are waves gives the full rate.
			float rate = score_bonus_clear_turn_rate * ((float)(score_bonus_clear_turn - clearTurn) / (float)(score_bonus_clear_turn - mapWaveCount));
			float calcScore = baseScore * rate;

			//ターン数が超過した場合、スコアがマイナスになるので対策
			if ( calcScore < 0 )
			{
				calcScore = 0 ;
			}

			return (long)calcScore;
		}
		
		public virtual long CalcHPBonus(long baseScore)
		{
			// The HP left at clear is also recorded for the ClearHP property.
			clearHP = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint;
			int diverMaxHitpoint = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint;
			
			// Full HP earns the separate max rate (default 2). Any missing HP switches to the
			// proportional rate, so the bonus jumps at exactly full HP.
			float rate = score_bonus_hp_max_rate;//体力最大ボーナスレート
			
			if( clearHP < diverMaxHitpoint )
			{
				// Example: 600 of 1000 HP with rate 1 gives 0.6.
				rate = ((float)clearHP / (float)diverMaxHitpoint) * score_bonus_hp_rate;
			}
			
			float calcScore = baseScore * rate;
			
			return (long)calcScore;
		}
		
		public virtual long CalcChainAverageBonus(long baseScore)
		{
			// With no recorded deletions the method returns 0 and leaves chainAverage at its
			// previous value.
			if( SingletonMonoBehaviour<GameFieldGemManager>.Instance.deleteGemCount.Count == 0 )
			{
				return 0;
			}

			chainAverage = (float)SingletonMonoBehaviour<GameFieldGemManager>.Instance.deleteGemCount.Select( s => s ).Average();
			
			// Example: an average of 4 with the defaults gives 0.1 times 4 to the power 1.2, about
			// 0.53. A base of 10000 then gives about 5278.
			float rate = score_bonus_chain_average_rate * Mathf.Pow(chainAverage, score_bonus_chain_average_pow);
			
			float calcScore = baseScore * rate;
			
			return (long)calcScore;
		}

		public virtual long CalcEighteenCountBonus(long baseScore)
		{
			goddessTotalCount = SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.totalCount;
			
			// With a count of 0 the power is 0, so the bonus is 0. A count of 10 gives 0.1 times
			// about 15.85, about 1.58.
			float rate = score_bonus_18_rate * Mathf.Pow(goddessTotalCount, score_bonus_18_pow);
			
			float calcScore = baseScore * rate;
			
			return (long)calcScore;
		}

		public virtual long CalcSetEffectBonus(long baseScore)
		{
			// The coefficient is a percentage, so the default 1 gives 1% (10000 becomes 100).
			float calcScore = baseScore * (score_bonus_set_effect_rate / 100f);

			return (long)calcScore;
		}

		/// <summary>
		/// Restores the same set of coefficients that Initialize sets. leaderSkillRate and the
		/// recorded results are not part of this record.
		/// </summary>
		public void OnRestoreData(PlayData._PUZZLE_SCORE_INFO PUZZLE_SCORE_INFO)
		{
			isStageNewCoefficient = PUZZLE_SCORE_INFO.isStageNewCoefficient;
			isScoreOn = PUZZLE_SCORE_INFO.isScoreOn;
			score_over_kill_pow = PUZZLE_SCORE_INFO.score_over_kill_pow;
			score_over_kill_max = PUZZLE_SCORE_INFO.score_over_kill_max;
			score_1turn_kill_bonus_rate = PUZZLE_SCORE_INFO.score_1turn_kill_bonus_rate;
			score_18_bonus_rate_list = PUZZLE_SCORE_INFO.score_18_bonus_rate_list;
			score_element_bonus_rate = PUZZLE_SCORE_INFO.score_element_bonus_rate;
			score_rarity_rate = PUZZLE_SCORE_INFO.score_rarity_rate;
			score_over_dive_rate = PUZZLE_SCORE_INFO.score_over_dive_rate;
			score_bonus_clear_turn = PUZZLE_SCORE_INFO.score_bonus_clear_turn;
			score_bonus_clear_turn_rate = PUZZLE_SCORE_INFO.score_bonus_clear_turn_rate;
			score_bonus_hp_max_rate = PUZZLE_SCORE_INFO.score_bonus_hp_max_rate;
			score_bonus_hp_rate = PUZZLE_SCORE_INFO.score_bonus_hp_rate;
			score_bonus_chain_average_rate = PUZZLE_SCORE_INFO.score_bonus_chain_average_rate;
			score_bonus_chain_average_pow = PUZZLE_SCORE_INFO.score_bonus_chain_average_pow;
			score_bonus_18_pow = PUZZLE_SCORE_INFO.score_bonus_18_pow;
			score_bonus_18_rate = PUZZLE_SCORE_INFO.score_bonus_18_rate;
			score_bonus_set_effect_rate = PUZZLE_SCORE_INFO.score_bonus_set_effect_rate;
		}
		
		/// <summary>
		/// Mirror of OnRestoreData. Keep the two field lists in step so a save and reload
		/// round-trips every coefficient.
		/// </summary>
		public void OnWriteData(PlayData._PUZZLE_SCORE_INFO PUZZLE_SCORE_INFO)
		{
			PUZZLE_SCORE_INFO.isStageNewCoefficient = isStageNewCoefficient;
			PUZZLE_SCORE_INFO.isScoreOn = isScoreOn;
			PUZZLE_SCORE_INFO.score_over_kill_pow = score_over_kill_pow;
			PUZZLE_SCORE_INFO.score_over_kill_max = score_over_kill_max;
			PUZZLE_SCORE_INFO.score_1turn_kill_bonus_rate = score_1turn_kill_bonus_rate;
			PUZZLE_SCORE_INFO.score_18_bonus_rate_list = score_18_bonus_rate_list;
			PUZZLE_SCORE_INFO.score_element_bonus_rate = score_element_bonus_rate;
			PUZZLE_SCORE_INFO.score_rarity_rate = score_rarity_rate;
			PUZZLE_SCORE_INFO.score_over_dive_rate = score_over_dive_rate;
			PUZZLE_SCORE_INFO.score_bonus_clear_turn = score_bonus_clear_turn;
			PUZZLE_SCORE_INFO.score_bonus_clear_turn_rate = score_bonus_clear_turn_rate;
			PUZZLE_SCORE_INFO.score_bonus_hp_max_rate = score_bonus_hp_max_rate;
			PUZZLE_SCORE_INFO.score_bonus_hp_rate = score_bonus_hp_rate;
			PUZZLE_SCORE_INFO.score_bonus_chain_average_rate = score_bonus_chain_average_rate;
			PUZZLE_SCORE_INFO.score_bonus_chain_average_pow =  score_bonus_chain_average_pow;
			PUZZLE_SCORE_INFO.score_bonus_18_pow = score_bonus_18_pow;
			PUZZLE_SCORE_INFO.score_bonus_18_rate = score_bonus_18_rate;
			PUZZLE_SCORE_INFO.score_bonus_set_effect_rate = score_bonus_set_effect_rate;
		}
		
		private void OutputDebug(string s)
		{}
	}
}
