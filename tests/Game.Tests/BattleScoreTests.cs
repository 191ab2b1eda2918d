/*
 * Plays one red link of three against enemies left with one life each. It then rebuilds every
 * puzzle score part and every bonus from the CLIENT_COEFFICIENT values that GAME_START returned.
 * Each rebuilt figure is compared with what GameFieldPuzzleScoreManager recorded, down to the
 * total score.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using SCORE = GameFieldPuzzleScoreManager.SCORE_TYPE;
using BONUS = GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE;

namespace Game.Tests
{
	/// <summary>Job 20: the puzzle score of a hit, by the coefficients GAME_START sent.</summary>
	public class BattleScoreTests : GameTest
	{
		[Fact]
		public void AnOverkillingHitScoresItsPartsAndTheBonusesFollowTheTotal()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				battle.Start(1);
				// Read after Start, since GAME_START is what fills these coefficients.
				SCAPI_GameStart._CLIENT_COEFFICIENT k = SCAPI_GameStart.Data.CLIENT_COEFFICIENT;
				foreach (EnemyObject enemy in battle.Enemies.enemy_list)
				{
					enemy.Hitpoint = 1;
				}
				(int x, int y)[] chain = { (0, 0), (1, 0), (2, 0) };
				foreach ((int x, int y) c in chain)
				{
					battle.Gems.ChangeBlockElementOnly(c.x, c.y, ELEMENT.RED);
				}
				battle.Link(chain);
				battle.WaitInput();

				// One red hit felled one enemy of two; the rest of its damage is overkill.
				GameFieldPuzzleScoreManager score = SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance;
				ScoreLog.AttackHistory hit = score.scoreLog.GetTurnHistory().SelectMany(t => t.dmg).Single();
				int max = battle.Enemies.enemy_list[hit.eidx].MaxHitpoint;
				// The felled enemy had one life left, so all but one point of the hit's damage d
				// counts as overkill dov.
				Assert.Equal(hit.d - 1, hit.dov);
				// One point for the life taken, plus the overkill share of max life raised to the
				// power and capped. Example: dov 50, max 100, pow 1, cap 0.3 gives min(0.5, 0.3) *
				// 100 = 30, so 31.
				long damage = 1 + (long)(Mathf.Min(Mathf.Pow((float)hit.dov / max, k.score_over_kill_pow), k.score_over_kill_max) * max);
				Assert.Equal(damage, score.GetPuzzleScore[SCORE.DAMAGE]);
				Assert.Equal((long)(damage * k.score_rarity_rate), score.GetPuzzleScore[SCORE.RARITY]);
				Assert.Equal((long)(damage * k.score_over_dive_rate), score.GetPuzzleScore[SCORE.OVER_DIVE]);
				Assert.Equal((long)(damage * k.score_element_bonus_rate), score.GetPuzzleScore[SCORE.ELEMENT]);
				// A single link of three neither clears in one turn nor makes a link of eighteen,
				// so both parts stay zero.
				Assert.Equal(0, score.GetPuzzleScore[SCORE.ONE_TURN_KILL]);
				Assert.Equal(0, score.GetPuzzleScore[SCORE.EIGHTEEN]);

				// Bonuses of the total: one turn of two waves, full life, links of three on average.
				long total = score.GetPuzzleScore.Values.Sum();
				// For a clear in one turn the bonus is rate × (n−1)/(n−2), with n =
				// score_bonus_clear_turn. Example: n = 5 gives 4/3 of the rate.
				Assert.Equal((long)(total * (k.score_bonus_clear_turn_rate * ((float)(k.score_bonus_clear_turn - 1) / (k.score_bonus_clear_turn - 2)))), score.GetPuzzleScoreBonus[BONUS.CLEAR_TURN_BONUS]);
				Assert.Equal((long)(total * k.score_bonus_hp_max_rate), score.GetPuzzleScoreBonus[BONUS.HP_BONUS]);
				// The only link had three gems, so the average is 3, raised to the chain power.
				Assert.Equal((long)(total * (k.score_bonus_chain_average_rate * Mathf.Pow(3, k.score_bonus_chain_average_pow))), score.GetPuzzleScoreBonus[BONUS.CHAIN_AVERAGE_BONUS]);
				// The total score is the parts plus all bonuses.
				Assert.Equal(total + score.GetPuzzleScoreBonus.Values.Sum(), score.GetTotalScore());
			}
		}
	}
}
