using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs 17 and 18: the leader's skill and a diver's over-dive skill, from the shipped skill tables.</summary>
	public class BattleSkillTests : GameTest
	{
		[Fact]
		public void TheRedLeadersSkillRaisesTheRedDiversHitByHalf()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				battle.Start(1);
				// The leader, Red Diver, brings leader skill 1: red attack x1.5 (ELEMENT_N).
				DiverObject red = battle.Divers.Diver(0);
				Assert.Equal(ELEMENT.RED, red.Element);
				Assert.Equal(1.5f, RateUpSkill.AtkRate(ELEMENT.RED, red.DiverType));
				Assert.Equal(1f, RateUpSkill.AtkRate(ELEMENT.BLUE, red.DiverType));

				(int x, int y)[] chain = { (0, 0), (1, 0), (2, 0) };
				foreach ((int x, int y) c in chain)
				{
					battle.Gems.ChangeBlockElementOnly(c.x, c.y, ELEMENT.RED);
				}
				int[] hp = battle.Enemies.enemy_list.Select(e => e.Hitpoint).ToArray();
				battle.Link(chain);
				battle.WaitInput();

				int hit = Enumerable.Range(0, hp.Length).Single(i => battle.Enemies.enemy_list[i].Hitpoint < hp[i]);
				EnemyObject enemy = battle.Enemies.enemy_list[hit];
				float rate = new[] { 1f, 2f, 0.5f, 2f }[new[] { 0, 1, -1, 2 }.ToList().IndexOf(ElementUtil.Match(ELEMENT.RED, enemy.Element))];
				Assert.Equal((int)((int)(red.AttackPower * (1 + 0.1f * 2) * 1.5f) * rate), hp[hit] - enemy.Hitpoint);
			}
		}

		[Fact]
		public void ARegenOverDiveSkillHealsAtTheStartOfTheNextTurn()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				// The leader has released over-dive skill 4: heals 5% of life at each turn's start.
				SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(0, 0)).overDiveSkill.Add(new DiversData.JSON_OverDiveSkill { skill_id = 4, skill_released = true });
				SaveData.Save();
				battle.Start(1);
				Heal_PercentageValue regen = SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.overDiveSkillList.OfType<Heal_PercentageValue>().Single();
				Assert.Equal(OverDiveSkillTiming.TurnStart, regen.skill_action);

				battle.Divers.Hitpoint = battle.Divers.MaxHitpoint / 2;
				battle.Link(battle.FindChain(ELEMENT.NONE));
				Assert.True(Engine.RunUntil(() => battle.Field.GameStatus == GameFieldObject.GAME_STATUS.INPUT_PRE, 3000));
				int before = battle.Divers.Hitpoint;
				Assert.True(before <= battle.Divers.MaxHitpoint / 2);
				battle.WaitInput();
				Engine.Run(60);

				Assert.Equal(before + battle.Divers.MaxHitpoint * 5 / 100, battle.Divers.Hitpoint);
			}
		}

		[Fact]
		public void ACounterSkillReturnsAnEnemyHit()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				// Blue Diver+ in the second place brings skill 10: counters 100% of the damage taken
				// for two enemy turns.
				SaveData.AddDiver(4);
				SaveData.SetPartySetsIndex(0, 1, SaveData.Data.diverList.Count - 1);
				SaveData.Save();
				battle.Start(1);
				DiverObject guardian = battle.Divers.Diver(1);
				guardian.skill.SkillGauge = guardian.skill.SkillGaugeMax;
				guardian.FaceIcon.TouchClick();
				Assert.True(Engine.RunUntil(() => 0 < battle.Divers.counterTurn, 600));
				battle.WaitInput();
				EnemyObject enemy = battle.Enemies.enemy_list.First(e => 0 < e.Hitpoint);
				enemy.Hitpoint = enemy.MaxHitpoint = 100000;

				enemy.SetDirectAttack();
				Assert.True(Engine.RunUntil(() => enemy.Hitpoint < 100000, 600));

				Assert.Equal(1, battle.Divers.counterTurn);
			}
		}
	}
}
