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
				SaveData.Data.setGoddess = 1;
				SaveData.Data.bEnable18 = true;
				SaveData.Save();
				battle.Start(1);
				// A snake of eighteen cells over the three bottom rows, all made red.
				(int x, int y)[] snake = Enumerable.Range(0, 7).Select(x => (x, 0))
					.Concat(Enumerable.Range(0, 7).Reverse().Select(x => (x, 1)))
					.Concat(Enumerable.Range(0, 4).Select(x => (x, 2))).ToArray();
				foreach ((int x, int y) c in snake)
				{
					battle.Gems.ChangeBlockElementOnly(c.x, c.y, ELEMENT.RED);
				}
				GameFieldGoddessManager goddess = SingletonMonoBehaviour<GameFieldGoddessManager>.Instance;

				battle.Link(snake);
				battle.WaitInput();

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
	}
}
