using System.Collections.Generic;
using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The main-quest map (stage select) against the game-server stand-in.</summary>
	public class StageSelectTests : ServerTest
	{
		[Fact]
		public void AClearedStageOpensTheNextAndTheMapMarksTheScoreRankingStage()
		{
			GameServer.Player player = Login();
			player.StageClear = 4;
			player.Stages[4] = new GameServer.StageRecord { Stars = 2, PlayCount = 1, ClearCount = 1, HighScore = 5000 };
			client.Request(ServerClient.SEQ.USER_PROFILE);
			client.Request(ServerClient.SEQ.STAGE_INFO);
			Run();

			Assert.True(SaveData.IsClearStage(4));
			Assert.True(SaveData.IsOpenStage(5));
			Assert.False(SaveData.IsOpenStage(6));
			Assert.Equal(2, SaveData.Stage(4).StarNum);

			// The map's markers: the running score ranking is on stage 6, not on the others.
			Dictionary<int, GameObject> posList = Enumerable.Range(1, 6).ToDictionary(i => i, i => new GameObject("pos_" + i));
			StageScoreRankingManager ranking = new StageScoreRankingManager(posList);
			Assert.True(Engine.RunUntil(() => { ranking.Update(); return !ranking.IsBusy(); }, 600));
			Assert.True(ranking.IsScoreRankingStage(6));
			Assert.False(ranking.IsScoreRankingStage(5));
		}
	}
}
