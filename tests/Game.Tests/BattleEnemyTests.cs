using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 16: an enemy's attack on the board.</summary>
	public class BattleEnemyTests : GameTest
	{
		[Fact]
		public void TheBossOfStageOneLocksThreeRedGemsTwice()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				battle.Start(1);
				// Past the first wave at once.
				while (battle.Enemies.EnemyWaveCount == 0)
				{
					foreach (EnemyObject enemy in battle.Enemies.enemy_list.Where(e => 0 < e.Hitpoint))
					{
						enemy.Hitpoint = 1;
					}
					battle.Link(battle.FindChain(ELEMENT.RED) ?? battle.FindChain(ELEMENT.NONE));
					battle.WaitInput();
				}
				// The boss aims at red gems on one turn and locks them on the next (lock count 2).
				BlockObject[] locked = new BlockObject[0];
				for (int turn = 0; turn < 3 && locked.Length == 0; turn++)
				{
					battle.Enemies.enemy_list[0].Hitpoint = battle.Enemies.enemy_list[0].MaxHitpoint;
					battle.Link(battle.FindChain(ELEMENT.BLUE) ?? battle.FindChain(ELEMENT.GREEN) ?? battle.FindChain(ELEMENT.WHITE));
					battle.WaitInput();
					locked = battle.Gems.fieldBlocks.Cast<BlockObject>().Where(b => b.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK)).ToArray();
				}

				Assert.Equal(3, locked.Length);
				Assert.All(locked, b => Assert.Equal(ELEMENT.RED, b.getElement()));
				Assert.All(locked, b => Assert.Equal(2, b.hit_count));
				Assert.All(locked, b => Assert.NotNull(b.GetEffect(battle.Field.enemy_atk_manager.eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.LOCK])));
			}
		}
	}
}
