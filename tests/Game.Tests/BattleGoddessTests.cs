using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 19: the goddess summoned by a link of eighteen gems.</summary>
	public class BattleGoddessTests : GameTest
	{
		[Fact]
		public void ALinkOfEighteenSummonsTheGoddessOverTheBottomRowForThreeTurns()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				GameFieldGoddessManager goddess = Summon(battle, 1);

				Assert.True(goddess.InGameGoddess());
				Assert.Equal(1, goddess.totalCount);
				Assert.Equal(1, battle.Field.GetValidBottomIndex());
				Assert.All(Enumerable.Range(0, 7), x => Assert.True(battle.Gems.fieldBlocks[x, 0].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK)));
				// A first summon raises the damage of the goddess's element by 10%.
				Assert.Equal(1100, goddess.GetEighteenPowerUpDamage(1000));

				// She stays three turns, counted down after the divers' attack of each turn once she
				// is on the field (the summoning turn too when she lands before its attack ends).
				int left = battle.Field.GetGoddessTurnCount();
				Assert.InRange(left, 2, 3);
				while (0 < left)
				{
					foreach (EnemyObject enemy in battle.Enemies.enemy_list)
					{
						enemy.Hitpoint = enemy.MaxHitpoint;
					}
					battle.Link(battle.FindChain(ELEMENT.NONE));
					battle.WaitInput();
					Assert.Equal(--left, battle.Field.GetGoddessTurnCount());
				}
				Assert.True(Engine.RunUntil(() => !goddess.goddessExist, 90));
				Assert.Equal(0, battle.Field.GetValidBottomIndex());
				Assert.All(Enumerable.Range(0, 7), x => Assert.False(battle.Gems.fieldBlocks[x, 0].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK)));
			}
		}

		[Fact]
		public void TheDamageCutGoddessHalvesAnEnemyHit()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				// Goddess 1's skill is the damage cut at 0.5.
				Summon(battle, 1);
				EnemyObject enemy = battle.Enemies.enemy_list.First(e => 0 < e.Hitpoint);
				int before = battle.Divers.Hitpoint;

				enemy.SetDirectAttack();
				Assert.True(Engine.RunUntil(() => battle.Divers.Hitpoint < before, 600));

				Assert.Equal(battle.Divers.Guard(enemy.BaseAttack, enemy.Element) / 2, before - battle.Divers.Hitpoint);
			}
		}

		[Fact]
		public void TheFollowUpGoddessHitsEveryLivingEnemyAfterTheDivers()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				// Goddess 2's skill is the follow-up attack of 300 on every enemy.
				Summon(battle, 2);
				EnemyObject[] living = battle.Enemies.enemy_list.Where(e => 0 < e.Hitpoint).ToArray();
				foreach (EnemyObject enemy in living)
				{
					enemy.Hitpoint = enemy.MaxHitpoint = 100000;
				}
				battle.Link(battle.FindChain(ELEMENT.NONE));
				Assert.True(Engine.RunUntil(() => battle.Field.GameStatus == GameFieldObject.GAME_STATUS.GODDESS_ATK_DIVER_AFTER_WAIT, 3000));
				int[] hp = living.Select(e => e.Hitpoint).ToArray();

				battle.WaitInput();

				Assert.All(Enumerable.Range(0, living.Length), i => Assert.True(living[i].Hitpoint < hp[i]));
			}
		}

		/// <summary>
		/// Starts stage 1 with goddess goddessId set and summons her with a snake of eighteen red
		/// gems over the three bottom rows.
		/// </summary>
		static GameFieldGoddessManager Summon(BattleFixture battle, int goddessId)
		{
			SaveData.Data.setGoddess = goddessId;
			SaveData.Data.bEnable18 = true;
			SaveData.Save();
			battle.Start(1);
			(int x, int y)[] snake = Enumerable.Range(0, 7).Select(x => (x, 0))
				.Concat(Enumerable.Range(0, 7).Reverse().Select(x => (x, 1)))
				.Concat(Enumerable.Range(0, 4).Select(x => (x, 2))).ToArray();
			foreach ((int x, int y) c in snake)
			{
				battle.Gems.ChangeBlockElementOnly(c.x, c.y, ELEMENT.RED);
			}
			battle.Link(snake);
			battle.WaitInput();
			return SingletonMonoBehaviour<GameFieldGoddessManager>.Instance;
		}
	}
}
