using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The quest tab's event screens as the host opens them, against the game server's open events:
	/// the event quests up to the briefing, the score rankings and the ranking stages.
	/// </summary>
	public class EventTests : LaunchTest
	{
		GameServer.Player player;

		void ToMenu()
		{
			player = Servers.ReturningPlayer();
			LaunchToMenu();
		}

		/// <summary>The map, then its special button: the event quests' top.</summary>
		void ToSpecialTop()
		{
			ToMenu();
			Assert.True(Scenes.Call("FooterRoot.OnClickTabQuest"));
			Settle("m_specialButton");
			Tap("m_specialButton");
			Settle("menu_special_top(Clone)");
		}

		/// <summary>Waits until the object is up and the menu and the server are idle.</summary>
		static void Settle(string name)
		{
			Assert.True(Engine.RunUntil(() => GameObject.Find(name) != null && !Menu.MenuSubRoot.IsMoveMenu() && !Client.IsBusy(), 900), "no " + name);
			Engine.Run(30);
		}

		static string Label(string path)
		{
			return GameObject.Find(path).GetComponent<UILabel>().text;
		}

		static string Message(string key, params object[] args)
		{
			return string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", key), args);
		}

		static GlobalParamObject Global
		{
			get { return SingletonMonoBehaviour<GlobalParamObject>.Instance; }
		}

		/// <summary>The level screen of the quest kind that the top's button opens (the first master).</summary>
		void ToLevels(string questButton)
		{
			ToSpecialTop();
			Assert.True(Scenes.Call("MenuSpecialTop." + questButton));
			Settle("special_list_top(Clone)");
			Tap("special_list_top(Clone)");
			Settle("special_list_difficulty(Clone)");
		}

		/// <summary>The player names of the ranking detail's list, in its order.</summary>
		static string[] RankingNames()
		{
			return Object.FindObjectsOfType<MenuSpecialRanking.RankingDetailListItem>()
				.Select(r => r.transform.Find("userName").GetComponent<UILabel>().text).ToArray();
		}

		/// <summary>From the briefing: the first helper and the party check's OK start the battle, up to its first input.</summary>
		static BattleBoard StartFromBriefing()
		{
			Tap("friend_list_item(Clone)/base");
			Settle("briefing_party_check(Clone)");
			Tap("btn_ok");
			RunTo("MpStage");
			BattleBoard board = new BattleBoard();
			board.WaitInput();
			return board;
		}

		/// <summary>From the briefing: the battle started, won and its result's answer in.</summary>
		static void PlayFromBriefing()
		{
			StartFromBriefing().PlayToWin();
			Tap("GameClear(Clone)");
			RunTo("MpResult", 300);
			// the result is sent as the scene changes; its answer comes in on a later frame
			Assert.True(Engine.RunUntil(() => !Client.IsBusy(), 600));
		}

		/// <summary>The stage was handed to the briefing: its screen is up with the stage's kind and ids set.</summary>
		static void AtBriefing(StageType kind, int masterId, int stageId)
		{
			Settle("menu_briefing_root(Clone)");
			Assert.Equal((int)SUB_MENU.BRIEFING_FRIEND_SELECT, Menu.MenuSubRoot.Tab);
			Assert.Equal((int)kind, Global.SpecialStageType);
			Assert.Equal(masterId, Global.EventMasterID);
			Assert.Equal(stageId, Global.EventStageID);
			Assert.Equal("ai_" + (kind == StageType.Ranking ? 400 + stageId : stageId), Global.EventStageName);
		}

		[Fact]
		public void AWeeklyStageChosenFromTheMapIsPlayedThroughTheWeeklyStartAndResult()
		{
			ToLevels("QuestToWeek");
			// hardest first: stage 202 stays locked until the easier 201 is cleared
			Tap("special_list_difficulty(Clone)#1");
			Engine.Run(60);
			Assert.Equal((int)SUB_MENU.MENU_SPECIAL_LEVEL, Menu.MenuSubRoot.Tab);
			Tap("special_list_difficulty(Clone)#2");
			AtBriefing(StageType.Week, 1, 201);

			// the briefing starts it through the weekly start, and the won battle's result goes back through the weekly result
			PlayFromBriefing();
			Assert.Contains(Servers.Game.Requests, r => r.Path.StartsWith("/game/weekstage/start/"));
			Assert.Contains(Servers.Game.Requests, r => r.Path.StartsWith("/game/weekstage/result/"));
			Assert.Equal(1, SCAPI_GameResult.Data.RESULT);
			// the week's coin campaign doubles the stage's 1000
			Assert.Equal(2000, SCAPI_GameResult.Data.GET_COIN);
		}

		[Fact]
		public void TheRecommendedTermStageAndASideStoryHandTheirIdsToTheBriefing()
		{
			// the top's banner goes straight to the term's levels, the way back from a result goes
			ToSpecialTop();
			Assert.True(Scenes.Call("MenuSpecialTop.QuestToRecommend"));
			Settle("special_list_difficulty(Clone)");
			Tap("special_list_difficulty(Clone)#2");
			AtBriefing(StageType.Term, 1, 101);
			Assert.Equal(1, Global.ScheduleMasterID);
			Assert.Equal(TermStageType.Normal, Global.TermStageType);

			Assert.True(Scenes.Call("FooterRoot.OnClickTabQuest"));
			Settle("m_specialButton");
			Tap("m_specialButton");
			Settle("menu_special_top(Clone)");
			Assert.True(Scenes.Call("MenuSpecialTop.QuestToSubstory"));
			Settle("substory_root(Clone)");
			Settle("special_list_top(Clone)");
			Tap("special_list_top(Clone)");
			Settle("substory_level_root(Clone)");
			Tap("special_list_difficulty(Clone)#2");
			AtBriefing(StageType.Substory, 1, 301);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AStageCostingMoreStaminaThanLeftShowsThePopupAndStartsNothing()
		{
			ToLevels("QuestToChallenge");
			Assert.Equal("AP 10", Label("special_list_difficulty(Clone)/ap/ap_txt"));
			Tap("special_list_difficulty(Clone)");
			Settle("common_popup_2btn(Clone)");
			Assert.Equal(Message("ss_error_short_ap_title"), Label("common_popup_2btn(Clone)/pos/title_txt"));
			Tap("common_popup_2btn(Clone)/pos/btn_no");
			Engine.Run(60);

			Assert.Equal((int)SUB_MENU.MENU_SPECIAL_LEVEL, Menu.MenuSubRoot.Tab);
			Assert.Equal(7, player.Ap);
			Assert.DoesNotContain(Servers.Game.Requests, r => r.Path.Contains("/start/"));
			// back on the challenge's levels: its ranking is the challenge stage's
			Tap("m_pointRankingButton");
			Settle("ranking_base(Clone)");
			Assert.Equal("Challenge Stage", Label("_challengeListItem/m_stageNameLabel"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheTermsPointRewardsAndPointRankingFollowThePlayersPoints()
		{
			ToMenu();
			player.SpecialPoints = 150;
			Assert.True(Scenes.Call("FooterRoot.OnClickTabQuest"));
			Settle("m_specialButton");
			Tap("m_specialButton");
			Settle("menu_special_top(Clone)");
			Assert.True(Scenes.Call("MenuSpecialTop.QuestToTerm"));
			Settle("special_list_top(Clone)");
			Tap("special_list_top(Clone)");
			Settle("special_list_difficulty(Clone)");

			Tap("m_pointRewardButton");
			Settle("point_reward_item(Clone)");
			Assert.Equal("150 pt", Label("m_point"));
			// reached: the first reward's mask
			Assert.Equal(new[] { "100 pt True", "300 pt False" }, Object.FindObjectsOfType<PointRewardItem>()
				.Select(r => r.transform.Find("_msgPoint").GetComponent<UILabel>().text + " " + r.transform.Find("_maskComplete").gameObject.activeSelf).OrderBy(x => x));

			Tap("_backButtonObj");
			Settle("special_list_difficulty(Clone)");
			Tap("m_pointRankingButton");
			Settle("ranking_detail_list_item(Clone)");
			Assert.Equal(new[] { "Cyan", "Brio", "Diver", "Aster" }, RankingNames());
			Assert.Equal(Message("rank_rank", 3), Label("m_rankvalue"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheHomesNationalButtonListsTheScoreRankingWithTheOwnPlaceAndThePastOne()
		{
			ToMenu();
			Tap("btn_national");
			Settle("national_stage_select_list(Clone)");
			Tap("national_stage_select_list(Clone)");
			Settle("national_list(Clone)");
			Assert.Equal(Message("rank_now_my_rank", 4), Label("national_header(Clone)/upper_tab/pos/player_ranking/rank_value"));
			Assert.Equal(new[] { "32,000", "31,000", "30,000", "3,000" }, Object.FindObjectsOfType<Transform>().Where(t => t.name == "score_value").Select(t => t.GetComponent<UILabel>().text));

			Tap("national_header(Clone)/btn_back");
			Settle("btn_past_ranking");
			Tap("btn_past_ranking");
			Settle("national_stage_select_pastranking(Clone)");
			Settle("national_stage_select_list(Clone)");
			Tap("national_stage_select_list(Clone)");
			Settle("national_header_pastranking(Clone)");
			Assert.Equal(Message("rank_old_my_rank", 4), Label("national_header_pastranking(Clone)/upper_tab/pos/player_ranking/rank_value"));
			Assert.EndsWith("2", Label("national_header_pastranking(Clone)/title/title_bg/info/ranking_stage"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheMapsRankingStageOpensItsRankingFromTheStageInfo()
		{
			ToMenu();
			Assert.True(Scenes.Call("FooterRoot.OnClickTabQuest"));
			Settle("national_rank_marker(Clone)");
			Assert.Equal("pos_03", Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "national_rank_marker(Clone)").parent.name);
			Tap("pos_03/m_largeStageButton(Clone)/m_button");
			Settle("m_nationalButton");
			Tap("m_nationalButton");
			Settle("national_list(Clone)");
			Assert.Null(GameObject.Find("national_stage_select(Clone)"));
			Assert.EndsWith("3", Label("national_header(Clone)/title/title_bg/info/ranking_stage"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ARankingStagesDetailShowsItsRankingAndRewardsAndHandsTheStageToTheBriefing()
		{
			ToSpecialTop();
			Assert.True(Scenes.Call("MenuSpecialTop.QuestToDreamMasters"));
			Settle("ranking_stage_banner(Clone)");
			Assert.Equal(new[] { "AP 6", "AP 4" }, Object.FindObjectsOfType<Transform>().Where(t => t.name == "apCost").Select(t => t.GetComponent<UILabel>().text));
			Tap("ranking_stage_banner(Clone)");
			Settle("ranking_detail_list_item(Clone)");
			Assert.Equal(new[] { "Cyan", "Brio", "Aster" }, RankingNames());
			// its tab tapped again keeps the overall list
			Assert.True(Scenes.Call("MenuSpecialRanking.RankingDetailPanel.OnClick_Overall"));
			Settle("ranking_detail_list_item(Clone)");
			Assert.Equal(new[] { "Cyan", "Brio", "Aster" }, RankingNames());

			Tap("buttonReward");
			Settle("prefabListItem0(Clone)");
			Assert.Equal(new[] { "30 gems", "3000 coins" }, Object.FindObjectsOfType<Transform>().Where(t => t.name == "txt" && t.parent.name == "get_01").Select(t => t.GetComponent<UILabel>().text));
			Tap("buttonBack");
			Settle("ranking_detail_list_item(Clone)");
			Tap("banner_area/ranking_stage_banner(Clone)");
			AtBriefing(StageType.Ranking, 1, 1);

			// its battle (ranking type 1: the wave's label is the scene's) is played to the ranking stage's result
			PlayFromBriefing();
			Assert.Contains(Servers.Game.Requests, r => r.Path.StartsWith("/rankingstage/result/"));
			Assert.Equal(1, SCAPI_GameResult.Data.RESULT);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheMinorRankingStageScoresOnlyTheAttacksOfItsAttribute()
		{
			ToSpecialTop();
			Assert.True(Scenes.Call("MenuSpecialTop.QuestToDreamMasters"));
			Settle("ranking_stage_banner(Clone)");
			Tap("ranking_stage_banner(Clone)#2");
			Settle("banner_area/ranking_stage_banner(Clone)");
			Tap("banner_area/ranking_stage_banner(Clone)");
			AtBriefing(StageType.Ranking, 1, 2);
			BattleBoard board = StartFromBriefing();

			// the ranking of the stage's blue: a red link's attacks score nothing, a blue one's do
			GameFieldPuzzleScoreManager score = SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance;
			foreach (ELEMENT element in new[] { ELEMENT.RED, ELEMENT.BLUE })
			{
				(int x, int y)[] chain = { (0, 0), (1, 0), (2, 0) };
				foreach ((int x, int y) c in chain)
				{
					board.Gems.ChangeBlockElementOnly(c.x, c.y, element);
				}
				board.Link(chain);
				board.WaitInput();
				Assert.NotEmpty(score.scoreLog.GetTurnHistory().SelectMany(t => t.dmg));
				Assert.Equal(element == ELEMENT.BLUE, 0 < score.GetTotalScore());
			}
		}

		[Fact]
		public void APastRankingsDetailOffersNoPlay()
		{
			ToSpecialTop();
			Assert.True(Scenes.Call("MenuSpecialTop.QuestToDreamMasters"));
			Settle("buttonPastRanking");
			Tap("buttonPastRanking");
			Settle("past_ranking_list_item(Clone)");
			Tap("pos/mat");
			Settle("ranking_detail_list_item(Clone)");
			Assert.Equal(Message("title_score"), Label("ranking_detail_panel(Clone)/title"));
			Assert.Null(GameObject.Find("buttonPlay"));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
