using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 15: the gem field. Links traced by touch on scene MpStage.</summary>
	public class BattleFieldTests : GameTest
	{
		[Fact]
		public void ALinkOfThreeClearsTheGemsAndTheDiverOfThatElementHitsAnEnemyByElementAndTheLeadersSkill()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				battle.Start(1);
				// The leader, Red Diver, brings leader skill 1: red attack x1.5 (ELEMENT_N).
				DiverObject diver = battle.Divers.Diver(0);
				Assert.Equal(ELEMENT.RED, diver.Element);
				Assert.Equal(1f, RateUpSkill.AtkRate(ELEMENT.BLUE, diver.DiverType));
				(int x, int y)[] chain = { (0, 0), (1, 0), (2, 0) };
				foreach ((int x, int y) c in chain)
				{
					battle.Gems.ChangeBlockElementOnly(c.x, c.y, ELEMENT.RED);
				}
				int[] uids = chain.Select(c => battle.Gems.fieldBlocks[c.x, c.y].uid).ToArray();
				int[] hp = battle.Enemies.enemy_list.Select(e => e.Hitpoint).ToArray();

				battle.Link(chain);
				battle.WaitInput();

				// The linked gems are gone; new ones fell in.
				Assert.All(chain, c => Assert.DoesNotContain(battle.Gems.fieldBlocks[c.x, c.y].uid, uids));
				// One enemy took the diver's charge for three gems (+10% a gem after the first), by the
				// element rule: double against the element it beats, half against the one beating it.
				int hit = Enumerable.Range(0, hp.Length).Single(i => battle.Enemies.enemy_list[i].Hitpoint < hp[i]);
				EnemyObject enemy = battle.Enemies.enemy_list[hit];
				int charge = (int)(diver.AttackPower * (1 + 0.1f * 2) * 1.5f);
				float rate = new[] { 1f, 2f, 0.5f, 2f }[new[] { 0, 1, -1, 2 }.ToList().IndexOf(ElementUtil.Match(diver.Element, enemy.Element))];
				Assert.Equal((int)(charge * rate), hp[hit] - enemy.Hitpoint);
				Assert.Equal(1, battle.Enemies.EnemyTotalTurn);
			}
		}

		[Fact]
		public void ALinkOfTwoIsThrownAwayAndTheTurnDoesNotPass()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				battle.Start(1);
				(int x, int y)[] pair = battle.FindChain(ELEMENT.NONE, 2);
				int[] uids = pair.Select(c => battle.Gems.fieldBlocks[c.x, c.y].uid).ToArray();

				battle.Link(pair);
				Engine.Run(30);

				Assert.Equal(GameFieldObject.GAME_STATUS.INPUT, battle.Field.GameStatus);
				Assert.Empty(battle.Field.selList);
				Assert.Equal(uids, pair.Select(c => battle.Gems.fieldBlocks[c.x, c.y].uid));
				Assert.Equal(0, battle.Enemies.EnemyTotalTurn);
				Assert.All(pair, c => Assert.False(battle.Gems.fieldBlocks[c.x, c.y].Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT)));
			}
		}
	
		[Fact]
		public void ALinkOfEightLeavesAMultiGemThatLinksAnyColourAndHitsEveryEnemy()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				battle.Start(1);
				(int x, int y)[] snake = Enumerable.Range(0, 7).Select(x => (x, 0)).Concat(new[] { (6, 1) }).ToArray();
				foreach ((int x, int y) c in snake)
				{
					battle.Gems.ChangeBlockElementOnly(c.x, c.y, ELEMENT.GREEN);
				}
				battle.Link(snake);
				battle.WaitInput();
				Assert.Single(battle.Multi());

				// The multi gem joins a pair of any colour beside it; the attack then hits them all.
				(int x, int y) multi = battle.Multi().Single();
				(int x, int y)[] pair = Neighbours(multi).Where(c => battle.Gems.fieldBlocks[c.x, c.y].IsNormal()).Take(2).ToArray();
				foreach ((int x, int y) c in pair)
				{
					battle.Gems.ChangeBlockElementOnly(c.x, c.y, ELEMENT.BLUE);
				}
				foreach (EnemyObject enemy in battle.Enemies.enemy_list)
				{
					enemy.Hitpoint = enemy.MaxHitpoint;
				}
				battle.Link(pair[0], multi, pair[1]);
				battle.WaitInput();

				Assert.Empty(battle.Multi());
				Assert.All(battle.Enemies.enemy_list, e => Assert.True(e.Hitpoint < e.MaxHitpoint));
			}
		}

		[Fact]
		public void TheStageTwoCannonBreaksItsColumn()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				// Stage 2's cannon over column 3 fires every second turn, counting the wave's start.
				battle.Server.PlayerOf(SCAPI_Session.Data.SESSION_DATA.user_id).StageClear = 1;
				battle.Start(2);
				battle.Link(battle.FindChain(ELEMENT.NONE));
				Assert.True(Engine.RunUntil(() => battle.Field.GameStatus == GameFieldObject.GAME_STATUS.CANNON, 3000));
				int[] uids = Enumerable.Range(0, 8).Select(y => battle.Gems.fieldBlocks[3, y].uid).ToArray();

				battle.WaitInput();

				Assert.All(Enumerable.Range(0, 8), y => Assert.NotEqual(uids[y], battle.Gems.fieldBlocks[3, y].uid));
			}
		}

		static (int x, int y)[] Neighbours((int x, int y) c)
		{
			return Enumerable.Range(-1, 3).SelectMany(dy => Enumerable.Range(-1, 3).Select(dx => (c.x + dx, c.y + dy)))
				.Where(n => n != c && 0 <= n.Item1 && n.Item1 < 7 && 0 <= n.Item2 && n.Item2 < 8).ToArray();
		}
	}
}
