using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 16: an attack kind named by the attack table, on the board.</summary>
	public class BattleEnemyAttackTests : GameTest
	{
		[Fact]
		public void TheStageFourBossBreathTurnsTwoGemsIntoBombs()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				battle.Server.PlayerOf(SCAPI_Session.Data.SESSION_DATA.user_id).StageClear = 3;
				battle.Start(4);
				while (battle.Enemies.EnemyWaveCount == 0)
				{
					foreach (EnemyObject enemy in battle.Enemies.enemy_list.Where(e => 0 < e.Hitpoint))
					{
						enemy.Hitpoint = 1;
					}
					battle.Link(battle.FindChain(ELEMENT.NONE));
					battle.WaitInput();
				}
				// The boss's "witch_breathe" is the attack kind fire_bomb: on its third turn it sets two
				// purple bombs that blow in 4 turns on the gems it aimed at.
				EnemyAttackManager attacks = battle.Field.enemy_atk_manager;
				EnemyAttackWitchBreathe breath = (EnemyAttackWitchBreathe)attacks.eatkLists[attacks.AttackID(SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks["witch_breathe"].prog_id)];
				for (int turn = 0; turn < 3 && breath.wbList.Count == 0; turn++)
				{
					battle.Enemies.enemy_list[0].Hitpoint = battle.Enemies.enemy_list[0].MaxHitpoint;
					// Three gems in a row turned red, none of them a purple one the boss aims at.
					(int x, int y)[] chain = Enumerable.Range(0, 8).SelectMany(y => Enumerable.Range(0, 5).Select(x => new[] { (x, y), (x + 1, y), (x + 2, y) }))
						.First(c => c.All(g => battle.Gems.fieldBlocks[g.Item1, g.Item2].IsNormal() && battle.Gems.fieldBlocks[g.Item1, g.Item2].getElement() != ELEMENT.PURPLE));
					foreach ((int x, int y) g in chain)
					{
						battle.Gems.ChangeBlockElementOnly(g.x, g.y, ELEMENT.RED);
					}
					battle.Link(chain);
					battle.WaitInput();
				}

				Assert.Equal(2, breath.wbList.Count);
				Assert.All(breath.wbList, b => Assert.Equal(ELEMENT.ENEMY_SP, battle.Gems.fieldBlocks[b.px, b.py].getElement()));
				Assert.All(breath.wbList, b => Assert.Equal(4, b.getBlastCount()));
				Assert.All(breath.wbList, b => Assert.Equal(ELEMENT.PURPLE, b.Element));
			}
		}

		[Fact]
		public void TheStageThreeBossCurseLocksTheBalanceDiverUntilItsCountRunsOut()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				battle.Server.PlayerOf(SCAPI_Session.Data.SESSION_DATA.user_id).StageClear = 2;
				battle.Start(3);
				// The boss charms, then casts "status_change" {"type":"balance"}: the plain diver
				// status change (the attacks are made again for each wave).
				EnemyAttackManager attacks = battle.Field.enemy_atk_manager;
				int curse = attacks.AttackID(SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks["status_change"].prog_id);
				for (int turn = 0; turn < 12 && ((EnemyAttackDiverStatusChange)attacks.eatkLists[curse]).badStatusList.Count == 0; turn++)
				{
					foreach (EnemyObject enemy in battle.Enemies.enemy_list.Where(e => 0 < e.Hitpoint))
					{
						enemy.Hitpoint = battle.Enemies.EnemyWaveCount < 2 ? 1 : enemy.MaxHitpoint;
					}
					battle.Link(battle.FindChain(ELEMENT.NONE));
					battle.WaitInput();
				}

				Assert.Equal(typeof(EnemyAttackDiverStatusChange), attacks.eatkLists[curse].GetType());
				EnemyAttackDiverStatusChange.BadStatusInfo locked = Assert.Single(((EnemyAttackDiverStatusChange)attacks.eatkLists[curse]).badStatusList);
				DiverObject diver = battle.Divers.Diver(locked.diver_index);
				Assert.Equal(DiverObject.DIVER_TYPE.BALANCE, diver.DiverType);
				Assert.Equal(DiverObject.STATUS.LOCK, diver.Status);
				// Counted down at each enemy turn's end from the attack's 2.
				Assert.Equal(1, locked.count);

				battle.Link(battle.FindChain(ELEMENT.NONE));
				battle.WaitInput();
				Assert.Empty(((EnemyAttackDiverStatusChange)attacks.eatkLists[curse]).badStatusList);
				Assert.Equal(DiverObject.STATUS.NORMAL, diver.Status);
			}
		}

		[Fact]
		public void TheStageFiveGuardShieldsTheEnemyUntilBrokenAndItsPowerUpRaisesTheHitOfItsExtraTurn()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				battle.Server.PlayerOf(SCAPI_Session.Data.SESSION_DATA.user_id).StageClear = 4;
				battle.Start(5);
				EnemyAttackManager attacks = battle.Field.enemy_atk_manager;
				EnemyObject enemy = battle.Enemies.enemy_list[0];
				enemy.Hitpoint = enemy.MaxHitpoint = 100000;

				// Its first turn: "guard" on the top gem.
				battle.Link(battle.FindChain(ELEMENT.NONE));
				battle.WaitInput();
				Assert.True(attacks.IsEnemyGuard(0));
				int hp = enemy.Hitpoint;

				// The divers' hit is guarded; then "power_up" (50%) on the two bottom gems.
				battle.Link(battle.FindChain(ELEMENT.NONE));
				battle.WaitInput();
				Assert.Equal(hp, enemy.Hitpoint);
				Assert.Equal(2f, attacks.GetPowerUpRate(0));

				// A link through the guard gem breaks it and the hit lands; then "break" gives the
				// enemy an extra turn at once, in which it attacks with the power-up.
				(int x, int y) guard = Enumerable.Range(0, 7).SelectMany(x => Enumerable.Range(0, 8).Select(y => (x, y)))
					.Single(c => battle.Gems.fieldBlocks[c.Item1, c.Item2].Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD));
				(int x, int y)[] chain = { guard, (guard.x, guard.y - 1), (guard.x, guard.y - 2) };
				foreach ((int x, int y) c in chain)
				{
					battle.Gems.ChangeBlockElementOnly(c.x, c.y, ELEMENT.RED);
				}
				int life = battle.Divers.Hitpoint;
				battle.Link(chain);
				battle.WaitInput();

				Assert.False(attacks.IsEnemyGuard(0));
				Assert.True(enemy.Hitpoint < hp);
				Assert.Equal(battle.Divers.Guard(enemy.BaseAttack * 2, enemy.Element), life - battle.Divers.Hitpoint);
			}
		}
	}
}
