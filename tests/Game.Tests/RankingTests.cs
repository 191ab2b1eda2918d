using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Score ranking, event quests and ranking stages against the game-server stand-in.</summary>
	public class RankingTests : ServerTest
	{
		readonly GameServer.Player player;

		public RankingTests()
		{
			player = Login();
		}

		[Fact]
		public void TheNationalRankingListsPlayersByScoreAPageAtATime()
		{
			// The others scored 60000 to 62000 on the ranking stage.
			player.Stages[6] = new GameServer.StageRecord { Stars = 3, PlayCount = 1, ClearCount = 1, HighScore = 61500 };
			client.Request(ServerClient.SEQ.RANKING_LIST);
			Run();
			SCAPI_RankingList._SCORE_RANKING_MASTER_DATA_LIST stage = SCAPI_RankingList.Data.SCORE_RANKING_MASTER_DATA_LIST.Single();
			Assert.Equal(6, stage.stageId);

			// The screen asks "id/first/last" for a page.
			client.Request(ServerClient.SEQ.RANKING, string.Format("{0}/{1}/{2}", stage.scoreRankingId, 1, 100));
			Run();
			Assert.Equal(new[] { 62000, 61500, 61000, 60000 }, SCAPI_Ranking.Data.TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST.Select(x => x.score));
			Assert.Equal(new[] { 1, 2, 3, 4 }, SCAPI_Ranking.Data.TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST.Select(x => x.ranking));
			Assert.Equal(2, SCAPI_Ranking.Data.GLOBAL_STAGE_SCORE_USER_RANKING.ranking);

			client.Request(ServerClient.SEQ.RANKING, string.Format("{0}/{1}/{2}", stage.scoreRankingId, 3, 100));
			Run();
			Assert.Equal(new[] { 3, 4 }, SCAPI_Ranking.Data.TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST.Select(x => x.ranking));
		}

		[Fact]
		public void TheWeeklyQuestIsNewUntilOpenedAndListsItsStages()
		{
			client.Request(ServerClient.SEQ.SPECIAL_TOP_ENTRANCE);
			Run();
			Assert.True(SCAPI_EventStageEntrance.IsUpdateEventWeekStage());
			SCAPI_EventStageEntrance.UpdateEventWeekStageList();
			Assert.False(SCAPI_EventStageEntrance.IsUpdateEventWeekStage());

			client.Request(ServerClient.SEQ.SPECIAL_WEEK_MASTER_GET);
			Run();
			SCAPI_WeekEventStageMaster._WEEK_EVENT_STAGE_MASTER_DATA week = SCAPI_WeekEventStageMaster.Data.WEEK_EVENT_STAGE_MASTER_LIST.Single();
			client.Request(ServerClient.SEQ.SPECIAL_WEEK_LEVEL_GET, week.id);
			Run();
			Assert.Equal(new[] { 201, 202 }, SCAPI_WeekEventStageGrade.Data.WEEK_EVENT_STAGE_GRADE_DATA.Select(x => x.stage_id));
		}

		[Fact]
		public void ARankingStagesRewardTableGivesThePrizeOfTheOwnRank()
		{
			// The others scored 50000 to 60000 on ranking stage 1.
			player.Stages[401] = new GameServer.StageRecord { Stars = 3, PlayCount = 1, ClearCount = 1, HighScore = 57000 };
			client.Request(ServerClient.SEQ.SPECIAL_RANKING_DETAIL, 1, 1, 0);
			client.Request(ServerClient.SEQ.SPECIAL_RANKING_REWARD, 1, 1, -1);
			Run();

			int rank = SCAPI_SpecialRankingStageDetail.Data.OWN_RANKING.ranking;
			Assert.Equal(2, rank);
			SCAPI_SpecialRankingStageDetail.StagePrizeList prize = SCAPI_SpecialRankingStageReward.Data.PRIZE_LIST_ALL.Single(x => x.ranking_start <= rank && rank <= x.ranking_end);
			Assert.Equal((int)SaveData.ITEM_CATEGORY.GEM, prize.reward_category);
			Assert.Equal(30, prize.reward_item_amount);
		}
	}
}
