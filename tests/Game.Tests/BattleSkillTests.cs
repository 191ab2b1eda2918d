using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 18: a diver's over-dive skill, from the shipped skill tables (the leader's skill: BattleFieldTests).</summary>
	public class BattleSkillTests : GameTest
	{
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
