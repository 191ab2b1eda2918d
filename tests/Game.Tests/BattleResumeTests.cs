using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 8: the battle is saved at each turn's input and taken up again from that save.</summary>
	public class BattleResumeTests : GameTest
	{
		[Fact]
		public void ABattleLeftAtInputComesBackOnTheSameStageTurnBoardAndEnemyLife()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				battle.Start(1);
				battle.Link(battle.FindChain(ELEMENT.NONE));
				battle.WaitInput();
				Engine.Step();
				int turn = battle.Enemies.EnemyTotalTurn;
				Assert.Equal(1, turn);
				int[] hp = battle.Enemies.enemy_list.Select(e => e.Hitpoint).ToArray();
				ELEMENT[] board = Board(battle);
				Assert.True(SingletonMonoBehaviour<GameSystem>.Instance.playData.IsExistData(true));

				// The app closes and comes back to the stage.
				SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo = 3;
				Engine.LoadScene("MpStage");
				Engine.Step();
				battle.WaitInput();

				Assert.Equal(1, SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo);
				Assert.Equal(turn, battle.Enemies.EnemyTotalTurn);
				Assert.Equal(hp, battle.Enemies.enemy_list.Select(e => e.Hitpoint));
				Assert.Equal(board, Board(battle));
			}
		}

		static ELEMENT[] Board(BattleFixture battle)
		{
			return Enumerable.Range(0, 8).SelectMany(y => Enumerable.Range(0, 7).Select(x => battle.Gems.fieldBlocks[x, y].getElement())).ToArray();
		}
	}
}
