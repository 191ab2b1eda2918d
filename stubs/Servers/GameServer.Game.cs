// The game-server stand-in's play paths: stage state, stage start and result, the special stages
// (term, key-locked, challenge, week, substory, ranking stages) and the rankings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Servers
{
	public partial class GameServer
	{
		// Stage kinds of a play.
		const int KindMain = 0, KindTerm = 1, KindWeek = 2, KindSubstory = 3, KindRanking = 4;

		sealed class PlayLog
		{
			public long Id;
			public int Kind, StageId;
			public Player Player;
			public bool Finished;
		}
		readonly List<PlayLog> m_plays = new List<PlayLog>();

		// Special stage masters: term schedule 1 holds term master 1 (stages 101, 102), key-locked master 2 (111) and
		// challenge master 3 (121); week master 1 (201, 202); substory master 1 (301, 302); ranking masters 1 and 2 (401, 402),
		// and ranking master 3, the ended last round of ranking 1 (PastRankingMaster, on 401 too, with the standings it ended with).
		static readonly Dictionary<int, int[]> TermStages = new Dictionary<int, int[]> { { 1, new[] { 101, 102 } }, { 2, new[] { 111 } }, { 3, new[] { 121 } } };
		static readonly int[] WeekStages = { 201, 202 }, SubstoryStages = { 301, 302 };
		static readonly Dictionary<int, int> RankingStages = new Dictionary<int, int> { { 1, 401 }, { 2, 402 }, { 3, 401 } };
		const int PastRankingMaster = 3;
		// The term's point rewards (given into the present box when the points reach them): points, category, item id, amount.
		static readonly int[][] PointRewards = { new[] { 100, CatGem, 0, 10 }, new[] { 300, CatDiver, 7, 1 } };
		// The week stages' coin campaign: the coins of a clear times this.
		const int WeekCoinRate = 2;
		// Ranking stages open from rank RankingUnlockRank (CONFIG's rankingStageUnlockUesrRank).
		const int ScheduleId = 1, ScoreRankingId = 1, PastScoreRankingId = 2, ScoreRankingStage = 3, KeyItemId = 5, RankingUnlockRank = 1;

		void AddGameRoutes()
		{
			Get("/game/stage/get/friend/", c => Ok(c, "FRIEND_STAGE_DATA", FriendsOf(c.P).Select(o => UserCard(o, LinkBetween(c.P, o))).ToList()));
			// /game/stage/get/ranking/{sid@tok}/{stageId}: the account and its friends by high score on that stage.
			Get("/game/stage/get/ranking/", c => Ok(c, "FRIEND_SCORE_RANKING_LIST", J("stage_id", c.Int(0), "ranking",
				Ranked(FriendsOf(c.P).Concat(new[] { c.P }), c.Int(0)).Select((o, i) =>
				{
					StageRecord r = o.Stages[c.Int(0)];
					return J("user_id", o.UserId, "stage_id", c.Int(0), "play_count", r.PlayCount, "no_continue_clear_count", r.ClearCount, "continue_clear_count", 0,
						"high_score", r.HighScore, "min_clear_turn", 5, "total_clear_turn", 5 * r.ClearCount, "stars", r.Stars, "ranking", i + 1, "party_info", RankPartyInfo(o));
				}).ToList())));
			Get("/game/stage/get/", c => Ok(c, "USER_STAGE_CLEAR", c.P.StageClear,
				"USER_STATE_TREASUREBOX_LIST", c.P.Stages.Where(x => x.Key <= 6).Select(x => J("stage_id", x.Key, "drop_complete", x.Value.Boxes.All(b => b) ? 1 : 0,
					"treasure_box1_drop_flag", x.Value.Boxes[0] ? 1 : 0, "treasure_box2_drop_flag", x.Value.Boxes[1] ? 1 : 0,
					"treasure_box3_drop_flag", x.Value.Boxes[2] ? 1 : 0, "treasure_box4_drop_flag", x.Value.Boxes[3] ? 1 : 0)).ToList(),
				"GAME_FRIEND_STAGE_DATA", FriendsOf(c.P).Select(o => UserCard(o, LinkBetween(c.P, o))).ToList(),
				"USER_STATE_SCORE_LIST", c.P.Stages.Where(x => x.Key <= 6).Select(x => J("stage_id", x.Key, "high_score", x.Value.HighScore, "stars", x.Value.Stars)).ToList(),
				"FRIEND_HIGH_SCORE_RANKING_DATA", c.P.Stages.Where(x => x.Key <= 6).Select(x => J("stage_id", x.Key,
					"ranking", Ranked(FriendsOf(c.P).Concat(new[] { c.P }), x.Key).IndexOf(c.P) + 1)).ToList(),
				"SUBSTORY_STAGE_LIST", new[] { J("stage_master_id", 1, "stage_name", "Side Story", "cond_main_stage_id", 3, "banner_url", Image("banner/substory_1.png"),
					"playCount", SubstoryStages.Sum(s => Rec(c.P, s).PlayCount), "stageUnlockConditionStatus", UnlockStatus(c.P), "isStageUnlock", c.P.StageClear >= 3,
					"character_name", DiverMasters[2].Name) }));

			// Stage start: /game/start/{sid@tok}/{stageId}/..., /game/specialstage/start/{sid@tok}/{scheduleId}/{masterId}/{stageId}/...,
			// /game/weekstage/start/{sid@tok}/{masterId}/{stageId}/..., /game/substory/start/{sid@tok}/{masterId}/{stageId}/...,
			// /rankingstage/start/{sid@tok}/{rankingMasterId}/... ; body ebp {"STAGE_SCORE":{"a":helperDiverId,"b":level,"c":skillLevel,"d":[...]}}.
			Post("/game/start/", c => Start(c, KindMain, c.Int(0)));
			// an event stage starts only under the schedule and master that hold it
			Post("/game/specialstage/start/", c => c.Int(0) == ScheduleId && TermStages.ContainsKey(c.Int(1)) && TermStages[c.Int(1)].Contains(c.Int(2))
				? Start(c, KindTerm, c.Int(2)) : Err(c, ResultError, "ERROR_MESSAGE", "stage not available"));
			Post("/game/weekstage/start/", c => c.Int(0) == 1 ? Start(c, KindWeek, c.Int(1)) : Err(c, ResultError, "ERROR_MESSAGE", "stage not available"));
			Post("/game/substory/start/", c => c.Int(0) == 1 ? Start(c, KindSubstory, c.Int(1)) : Err(c, ResultError, "ERROR_MESSAGE", "stage not available"));
			Post("/rankingstage/start/", c =>
			{
				int stage;
				return RankingStages.TryGetValue(c.Int(0), out stage) && c.Int(0) != PastRankingMaster ? Start(c, KindRanking, stage) : Err(c, ResultError);
			});
			// Stage result: .../{sid@tok}/{playLogId}/{clear 0|1}/{continueCount}; body ebp {"STAGE_SCORE":{"STAGE_SCORE":{"a":score,"b":turns,...}},"cs2":...}.
			Post("/game/result/", c => Result(c, KindMain, false));
			Post("/game/specialstage/result/", c => Result(c, KindTerm, false));
			Post("/game/weekstage/result/", c => Result(c, KindWeek, true));
			Post("/game/substory/result/", c => Result(c, KindSubstory, false));
			Post("/rankingstage/result/", c => Result(c, KindRanking, false));

			// ---- special stages ----
			Post("/game/eventstage/entrance/", c => Ok(c, "SP_STAGE_NORMAL_LIST", new[] { 1 }, "SP_STAGE_KEYLOCKED_LIST", new[] { 2 }, "SP_STAGE_CHALLENGE_LIST", new[] { 3 },
				"WEEK_STAGE_LIST", new[] { 1 }, "SUBSTORY_STAGE_LIST", new[] { 1 },
				"STAGE_ENTRANCE_BANNER_LIST", new[] { J("banner_type", 1, "banner_image", Image("banner/term_1.png"), "banner_link_type", 0, "banner_link_url", "", "stage_type", 2,
					"stage_master_id", 1, "enabled_at", Now - Day, "disabled_at", Now + Day * 30) },
				"WEEK_STAGE_INFO", WeekMaster(c.P)));
			// /game/specialstage/list/get/master/{sid@tok}/{termType 0 normal|1 key-locked|2 challenge}
			Post("/game/specialstage/list/get/master/", c => Ok(c, "TERM_EVENT_STAGE_MASTER_NO_RANKING_DATA", new[] { TermMaster(c.P, c.Int(0) + 1) },
				"TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_ENABLED_DATA", None, "TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_CLOSED_DATA", None));
			// /game/specialstage/list/get/grade/{sid@tok}/{scheduleId}/{masterId}: the hardest grade first, as the list shows them.
			Post("/game/specialstage/list/get/grade/", c =>
			{
				int[] stages;
				if (!TermStages.TryGetValue(c.Int(1), out stages))
				{
					return Err(c, ResultError);
				}
				int[] next = PointRewards.FirstOrDefault(x => x[0] > c.P.SpecialPoints) ?? PointRewards.Last();
				return Ok(c, "TERM_EVENT_STAGE_GRADE_DATA", stages.Select((s, i) => GradeJson(c.P, s, c.Int(1), i + 1)).Reverse().ToList(), "WEEK_EVENT_STAGE_GRADE_DATA", None,
					"ACCU_POINT_REWARD_DATA", J("accu_point", c.P.SpecialPoints, "accu_point_reward_complete", c.P.SpecialPoints >= next[0],
						"accu_point_next_reward_remain_point", Math.Max(0, next[0] - c.P.SpecialPoints), "accu_point_next_reward", J("reward_category", next[1],
							"reward_item_icon", next[1] == CatDiver ? next[2] : next[1], "reward_item_id", next[2], "item_info", ItemMasterJson(1), "diver_info", DiverMasterJson(next[1] == CatDiver ? next[2] : 7))),
					"SCORE_OWN_RANKING", J("ranking", m_players.Where(x => stages.Any(s => Rec(x, s).ClearCount > 0))
						.OrderByDescending(x => stages.Max(s => Rec(x, s).HighScore)).ToList().IndexOf(c.P) + 1, "score", (int)Math.Min(int.MaxValue, stages.Max(s => Rec(c.P, s).HighScore)), "accu_point", c.P.SpecialPoints),
					"POINT_OWN_RANKING", J("ranking", PointRanked().IndexOf(c.P) + 1, "score", 0, "accu_point", c.P.SpecialPoints),
					"TERM_EVENT_SCENARIO_OPENING", false, "TERM_EVENT_SCENARIO_VIEW", true);
			});
			Post("/game/weekstage/list/get/master/", c => Ok(c, "WEEK_EVENT_STAGE_MASTER_LIST", new[] { WeekMaster(c.P) }));
			// /game/weekstage/list/get/grade/{sid@tok}/{masterId} (GET and POST): the hardest grade first, as the list shows them.
			Any("/game/weekstage/list/get/grade/", c => c.Int(0) != 1 ? Err(c, ResultError) : Ok(c, "WEEK_EVENT_STAGE_GRADE_DATA", WeekStages.Select((s, i) => GradeJson(c.P, s, 1, i + 1)).Reverse().ToList(),
				"TERM_EVENT_STAGE_GRADE_DATA", None, "TERM_EVENT_SCENARIO_OPENING", false, "TERM_EVENT_SCENARIO_VIEW", true));
			Post("/game/substory/list/master/", c => Ok(c, "SUBSTORY_STAGE_MASTER_LIST_DATA", new[] { J("stage_master_id", 1, "stage_name", "Side Story",
				"cond_main_stage_id", 3, "cond_get_diver_id", 0, "cond_lv_max_diver_id", 0, "cond_overdive_diver_id", 0, "cond_overdive_count", 0,
				"banner_url", Image("banner/substory_1.png"), "banner_info_enable", 0, "banner_info_url", "", "banner_info_link_url", "", "start_at", Now - Day,
				"end_at", Now + Day * 30, "ip_flag", 0, "order_no", 1, "stageUnlockConditionStatus", UnlockStatus(c.P), "isStageUnlock", c.P.StageClear >= 3,
				"isAllStageClear", SubstoryStages.All(s => Rec(c.P, s).ClearCount > 0), "playCountTotal", SubstoryStages.Sum(s => Rec(c.P, s).PlayCount),
				"chapter_title", "Side Story", "sp_auto_skill_diver_ids", new int[0]) }));
			// /game/substory/list/grade/{sid@tok}/{masterId}
			Post("/game/substory/list/grade/", c => Ok(c, "SUBSTORY_STAGE_GRADE_LIST_DATA", SubstoryStages.Select((s, i) =>
			{
				Dictionary<string, object> g = GradeJson(c.P, s, 1, i + 1);
				foreach (string n in new[] { "event_drop_rate", "event_drop_rate_mid", "event_drop_rate_big", "event_reward_rate", "event_treasurebox_drop_rate" })
				{
					g[n] = EventData();
				}
				g["play_condition_id"] = 0;
				g["start_at"] = Now - Day;
				g["end_at"] = Now + Day * 30;
				g["stage_name_sub"] = SM(s).Name;
				g["comment"] = "";
				g["client_bg_file_name"] = "";
				g["clear_max"] = 0;
				g["clear_max_disp_flag"] = 0;
				g["playConditionData"] = J("cond_clear_before_grade_stage", i == 0 ? 0 : SubstoryStages[i - 1], "cond_get_diver_id", 0, "cond_leader_diver_id", 0,
					"cond_leader_diver_ids", new int[0], "cond_lv_max_diver_id", 0, "cond_overdive_diver_id", 0, "cond_overdive_count", 0);
				g["stageUnlockConditionStatus"] = UnlockStatus(c.P);
				g["isStageUnlock"] = c.P.StageClear >= 3 && (i == 0 || Rec(c.P, SubstoryStages[i - 1]).ClearCount > 0);
				return g;
			}).ToList(), "SUBSTORY_STAGE_SCENARIO_OPENING", false, "SUBSTORY_STAGE_SCENARIO_VIEW", true));

			// ---- term rankings (special stage detail, search, rewards) ----
			// /game/specialstage/detail/get/{sid@tok}/{scheduleId}/{masterId}/{kind}; challengestage likewise with the stage id last.
			Post("/game/specialstage/detail/get/", c => TermDetail(c, false));
			Post("/game/challengestage/detail/get/", c => TermDetail(c, true));
			// .../detail/search/{sid@tok}/{scheduleId}/{masterId}/{kind or stageId}/{userId}
			Post("/game/specialstage/detail/search/", c =>
			{
				Player o = PlayerOf(c.Int(3));
				return o == null ? Err(c, -9011) : Ok(c, "USER_DATA", UserData(o), "USER_ATTRIBUTE_LEADER", Leaders(o), "HIGH_SCORE_PARTY_DIVER_INFO", RankParty(o),
					"HIGH_ACCU_POINT_PARTY_DIVER_INFO", RankParty(o), "IS_FRIEND_POSSIBLE", FriendPossible(c.P, o));
			});
			Post("/game/challengestage/detail/search/", c =>
			{
				Player o = PlayerOf(c.Int(3));
				return o == null ? Err(c, -9011) : Ok(c, "USER_DATA", UserData(o), "USER_ATTRIBUTE_LEADER", Leaders(o), "PARTY_DIVER_INFO", RankParty(o),
					"IS_FRIEND_POSSIBLE", FriendPossible(c.P, o));
			});
			Post("/game/specialstage/reward/ranking/", c => Ok(c, "PRIZE_LIST", Prizes(101)));
			// /game/specialstage/reward/challenge/{sid@tok}/{scheduleId}/{masterId}/{stageId}
			Post("/game/specialstage/reward/challenge/", c => Ok(c, "PRIZE_LIST", Prizes(c.Int(2))));
			// /game/specialstage/reward/point/{sid@tok}/{scheduleId}/{masterId}
			Post("/game/specialstage/reward/point/", c => Ok(c, "CURRENT_POINT", (long)c.P.SpecialPoints, "POINT_REWARD_LIST", PointRewards.Select((x, i) => J("id", i + 1,
				"stage_master_id", (long)c.Int(1), "target_point", (long)x[0], "reward_category", x[1], "reward_item_icon", x[1] == CatDiver ? x[2] : x[1],
				"reward_item_id", x[2], "reward_item_level", 1, "reward_item_amount", x[3], "diver_overdive", 0, "diver_skill_level", 1,
				"diver_param_promote_atk", 0, "diver_param_promote_life", 0, "diver_param_promote_heal", 0, "present_expired_day", 30,
				"reward_description1", "Reward " + (i + 1), "reward_description2", x[1] == CatDiver ? DM(x[2]).Name : x[3] + " gems", "complete_flag", c.P.SpecialPoints >= x[0],
				"item_info", ItemMasterJson(1), "diver_info", DiverMasterJson(x[1] == CatDiver ? x[2] : 7))).ToList()));

			// ---- ranking stages ----
			Post("/rankingstage/list/get/open/", c => Ok(c, "ERROR_MESSAGE", "", "RANKING_STAGE_MASTERS_LIST_DATA", new[] { RankingMaster(c.P, 1) },
				"RANKING_STAGE_MINOR_LIST_DATA", new[] { RankingMaster(c.P, 2) },
				"RANKING_STAGE_CATEGORY_BANNER", J("MASTERS", J("banner_url", Image("banner/masters.png"), "banner_link_url", ""), "MINOR", J("banner_url", Image("banner/minor.png"), "banner_link_url", ""))));
			// /rankingstage/list/get/past/{sid@tok}/{rankingMasterId}: the ended rounds of that ranking.
			Post("/rankingstage/list/get/past/", c => Ok(c, "ERROR_MESSAGE", "", "RANKING_STAGE_PAST_MASTERS_LIST_DATA", c.Int(0) == 1 ? new[] { RankingMaster(c.P, PastRankingMaster) } : None));
			// /rankingstage/detail/get/{sid@tok}/{rankingMasterId}[/...]
			Post("/rankingstage/detail/get/", c =>
			{
				int stage;
				if (!RankingStages.TryGetValue(c.Int(0), out stage))
				{
					return Err(c, ResultError, "ERROR_MESSAGE", "unknown ranking stage");
				}
				// the ended round keeps the standings it ended with: the seeded players' scores, played before it ended
				List<KeyValuePair<Player, long>> ranked = (c.Int(0) == PastRankingMaster ? Enumerable.Range(0, 3).Select(i => new KeyValuePair<Player, long>(Other(i), SeededRankingScore(i)))
					: Ranked(m_players, stage).Select(o => new KeyValuePair<Player, long>(o, Rec(o, stage).HighScore))).OrderByDescending(x => x.Value).ToList();
				int own = ranked.FindIndex(x => x.Key == c.P) + 1;
				return Ok(c, "ERROR_MESSAGE", "", "IS_OPEN", c.Int(0) != PastRankingMaster, "STATUS_CODE", 0, "RANKING_STAGE_DATA", RankingStageData(c.P, c.Int(0), stage),
					"OWN_RANKING", J("ranking", own, "score", own > 0 ? ranked[own - 1].Value : 0),
					"USER_DATA", RankUser(c.P), "STAGE_PLAY_CONDITION", PlayCondition(),
					"TOP_RANKING_LIST", ranked.Select((x, i) => TopEntry(x.Key, i + 1, x.Value)).ToList(), "STAGE_PRIZE_LIST", Prizes(stage),
					"IS_GROUP_RANK_UNLOCKED", false, "IS_GROUP_ENTRY", false, "GROUP_INFO", J("groupId", 0, "groupName", "", "entryCount", 0));
			});
			// /rankingstage/detail/get/highscore/{sid@tok}/{rankingMasterId}/{rank}/{userId}: that player's best party on the stage.
			Post("/rankingstage/detail/get/highscore/", c =>
			{
				Player o = PlayerOf(c.Int(2));
				return o == null ? Err(c, -9011) : Ok(c, "USER_DATA", UserData(o), "USER_ATTRIBUTE_LEADER", Leaders(o), "HIGH_SCORE_INFO", RankParty(o),
					"IS_FRIEND_POSSIBLE", FriendPossible(c.P, o));
			});
			Post("/rankingstage/detail/get/reward/", c =>
			{
				int stage;
				RankingStages.TryGetValue(c.Int(0), out stage);
				return Ok(c, "ERROR_MESSAGE", "", "PRIZE_LIST_ALL", Prizes(stage), "PRIZE_LIST_GROUP", None);
			});

			// ---- score ranking ----
			// The running score ranking (ScoreRankingId, on ScoreRankingStage) and an ended one (PastScoreRankingId, on stage 2).
			Get("/game/ranking/list/get/", c => Ok(c, "SCORE_RANKING_MASTER_DATA_LIST", new[] { ScoreRankingId, PastScoreRankingId }.Select(id => J("scoreRankingId", (long)id,
				"stageId", ScoreRankingStageOf(id), "rankinStartAt", id == ScoreRankingId ? Now - Day : Now - Day * 14, "rankinEndAt", id == ScoreRankingId ? Now + Day * 7 : Now - Day,
				"bannerUrl", Image("banner/score_ranking_" + id + ".png"),
				"rewardList", new[] { J("rankingStart", 1, "rankingEnd", 3, "rewardCategory", CatGem, "rewardItemIcon", 1, "rewardItemId", 0, "rewardItemLevel", 0,
					"rewardItemAmount", 30, "subject", "Top 3") },
				"entryRewardList", new[] { J("rankingStart", 1, "rankingEnd", 1000, "rewardCategory", CatCoin, "rewardItemIcon", 2, "rewardItemId", 0,
					"rewardItemLevel", 0, "rewardItemAmount", 1000, "subject", "Entry") })).ToList()));
			// /ranking/get/{sid@tok}/{rankingId}/{first}/{last} (1-based, inclusive); status 1 running, 3 ended and fixed.
			Get("/ranking/get/", c =>
			{
				int stage = ScoreRankingStageOf(c.Int(0));
				if (stage == 0)
				{
					return Err(c, ResultError);
				}
				List<Player> ranked = Ranked(m_players, stage);
				int first = Math.Max(1, c.Int(1)), last = c.Int(2) < first ? first + 99 : c.Int(2);
				Func<Player, int, object> entry = (o, rank) => J("ranking", rank, "userId", o.UserId, "userName", o.Name, "score", (int)Math.Min(int.MaxValue, Rec(o, stage).HighScore),
					"rank", o.Rank, "partyInfo", RankPartyInfo(o), "date", o.LastPlayAt);
				return Ok(c, "SCORE_RANKING_ID", c.Long(0), "SCORE_RANKING_STATUS", c.Int(0) == ScoreRankingId ? 1 : 3, "TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST_COUNT", ranked.Count,
					"TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST", ranked.Select((o, i) => entry(o, i + 1)).Skip(first - 1).Take(last - first + 1).ToList(),
					"GLOBAL_STAGE_SCORE_USER_RANKING", ranked.Contains(c.P) ? entry(c.P, ranked.IndexOf(c.P) + 1) : null);
			});
		}

		static int ScoreRankingStageOf(int rankingId)
		{
			return rankingId == ScoreRankingId ? ScoreRankingStage : rankingId == PastScoreRankingId ? 2 : 0;
		}

		StageRecord Rec(Player p, int stageId)
		{
			StageRecord r;
			return p.Stages.TryGetValue(stageId, out r) ? r : new StageRecord();
		}

		IEnumerable<Player> FriendsOf(Player p)
		{
			return Friends(p).Select(l => PlayerOf(l.From == p.UserId ? l.To : l.From));
		}

		/// <summary>Players with term event points, most first.</summary>
		List<Player> PointRanked()
		{
			return m_players.Where(x => x.SpecialPoints > 0).OrderByDescending(x => x.SpecialPoints).ToList();
		}

		/// <summary>Players that cleared the stage, best high score first.</summary>
		static List<Player> Ranked(IEnumerable<Player> players, int stageId)
		{
			return players.Where(x => x.Stages.ContainsKey(stageId) && x.Stages[stageId].ClearCount > 0).OrderByDescending(x => x.Stages[stageId].HighScore).ToList();
		}

		object RankPartyInfo(Player o)
		{
			return ((Dictionary<string, object>)RankParty(o))["party_info"];
		}

		static object UnlockStatus(Player p)
		{
			return new[] { J("cond_text", "Clear stage 3", "cond_clear", p.StageClear >= 3) };
		}

		bool Unlocked(Player p, int kind, int stageId)
		{
			switch (kind)
			{
			case KindMain: return SM(stageId) != null && stageId <= 6 && stageId <= p.StageClear + 1;
			case KindTerm: return TermStages.Values.Any(x => x.Contains(stageId)) && (stageId != 111 || p.Items.Any(x => x.ItemId == KeyItemId && x.Amount > 0));
			case KindWeek: return WeekStages.Contains(stageId);
			case KindSubstory: return SubstoryStages.Contains(stageId) && p.StageClear >= 3 && (stageId == SubstoryStages[0] || Rec(p, stageId - 1).ClearCount > 0);
			default: return RankingStages.ContainsValue(stageId) && p.Rank >= RankingUnlockRank;
			}
		}

		/// <summary>Spends the stage's AP and opens a play log; treasure box 1 always drops, box 2 on every other play.</summary>
		object Start(Call c, int kind, int stageId)
		{
			StageMaster s = SM(stageId);
			JsonElement score;
			if (s == null || !Unlocked(c.P, kind, stageId) || !c.HasEbp || !c.Ebp.TryGetProperty("STAGE_SCORE", out score) || score.ValueKind != JsonValueKind.Object)
			{
				return Err(c, ResultError, "ERROR_MESSAGE", "stage not available");
			}
			if (c.P.Ap < s.Ap)
			{
				return Err(c, ResultShortOfPoints, "ERROR_MESSAGE", "not enough AP");
			}
			if (c.P.Ap >= c.P.ApMax)
			{
				c.P.ApRecoveryAt = Now;
			}
			c.P.Ap -= s.Ap;
			StageRecord r;
			if (!c.P.Stages.TryGetValue(stageId, out r))
			{
				c.P.Stages[stageId] = r = new StageRecord();
			}
			r.PlayCount++;
			c.P.LastPlayAt = Now;
			PlayLog log = new PlayLog { Id = m_nextId++, Kind = kind, StageId = stageId, Player = c.P };
			m_plays.Add(log);
			bool box2 = s.BoxDiver != 0 && r.PlayCount % 2 == 0;
			Dictionary<string, object> box = J("treasurebox_icon", 1);
			return Ok(c, "ERROR_MESSAGE", "", "PLAY_LOG_ID", log.Id, "CLIENT_MONITOR", 0, "USER_AP", c.P.Ap, "AP_RECOVERY_AT", c.P.ApRecoveryAt,
				"DIVER_INVENTORY_REMAIN_COUNT", c.P.DiverMax - c.P.Divers.Count,
				"TREASURE_BOX1_DROP", s.BoxDiver != 0, "TREASURE_BOX2_DROP", box2, "TREASURE_BOX3_DROP", false, "TREASURE_BOX4_DROP", false,
				"REWARD_ITEM_DATAS", J("treasurebox1Reward", box, "treasurebox2Reward", box, "treasurebox3Reward", box, "treasurebox4Reward", box,
					"luckyRewardRare1", box, "luckyRewardRare2", box, "luckyRewardSilver1", box, "luckyRewardSilver2", box, "luckyRewardGold1", box, "luckyRewardGold2", box),
				"STAGE_SCORE", J("sid", stageId), "SKILL_CHARGE_TICKET_STOCK", J("DIVER_ONE", Ticket(c.P, 2), "DIVER_ALL", Ticket(c.P, 3)),
				"DROP_GODDESS_PIECE_TYPE", kind == KindMain && r.ClearCount == 0 && !c.P.Goddesses.Contains(s.Area) ? 1 : 0, "CLIENT_COEFFICIENT", J("isStageNewCoefficient", true, "isScoreOn", kind == KindRanking || kind == KindTerm,
					"score_over_kill_pow", 1.2, "score_over_kill_max", 2.5, "score_1turn_kill_bonus_rate", 1.5, "score_18_bonus_rate_list", new[] { 1.0, 1.1, 1.2 },
					"score_element_bonus_rate", 1.1, "score_bonus_clear_turn", 10, "score_bonus_clear_turn_rate", 1.1, "score_bonus_hp_max_rate", 1.2,
					"score_bonus_hp_rate", 1.1, "score_bonus_chain_average_rate", 1.05, "score_bonus_chain_average_pow", 1.5, "score_bonus_18_pow", 1.5,
					"score_bonus_18_rate", 1.2, "score_rarity_rate", 1.1, "score_over_dive_rate", 1.2, "score_bonus_set_effect_rate", 1.1),
				"RANKING_STAGE_PLAY_COEFFICIENT", J("ranking_type", s.RankingType, "ranking_type_attribution", s.Attr, "score_rarity_base", 1.0, "score_rarity_pow", 1.5,
					"score_over_kill_pow", 1.2, "score_over_kill_max", 2.5, "score_1turn_kill_bonus_rate", 1.5, "score_18_bonus_rate", 1.2, "attribution_bonus", 1.1,
					"overdive1_1", 1.0, "overdive1_2", 1.1, "overdive1_3", 1.2, "overdive1_4", 1.3, "overdive2_1", 1.0, "overdive2_2", 1.2, "overdive2_3", 1.4, "overdive2_4", 1.6,
					"diverRarityOverDivePointScoreMagnify", 1.0));
		}

		object Ticket(Player p, int itemId)
		{
			Item it = p.Items.FirstOrDefault(x => x.ItemId == itemId);
			return J("inventory_id", it == null ? 0 : it.Id, "item_amount", it == null ? 0 : it.Amount);
		}

		/// <summary>
		/// Closes the play log. A clear records stars (3 without continues, 2 with one, else 1) and the high
		/// score (STAGE_SCORE.a), opens the next main stage, and gives coins, rank exp, exp for the first
		/// party's divers (their levels before and after in PARTY_DIVER_LIST), and the dropped treasure-box divers.
		/// </summary>
		object Result(Call c, int kind, bool needChecksum)
		{
			PlayLog log = m_plays.FirstOrDefault(x => x.Id == c.Long(0) && x.Player == c.P && x.Kind == kind);
			if (log == null && c.Long(0) == 0 && kind == KindMain && c.P.StageClear == 0)
			{
				// The tutorial battle is played without a GAME_START (play log id 0) on stage 1's map, until it is cleared.
				log = new PlayLog { Kind = kind, StageId = 1, Player = c.P };
				c.P.Stages[1] = Rec(c.P, 1);
			}
			if (log == null || log.Finished)
			{
				return Err(c, ResultError, "ERROR_MESSAGE", "unknown play");
			}
			JsonElement cs2;
			if ((needChecksum || (c.HasEbp && c.Ebp.TryGetProperty("cs2", out cs2) && cs2.ValueKind == JsonValueKind.String)) && !ChecksumOk(c))
			{
				return Err(c, ResultError, "ERROR_MESSAGE", "checksum");
			}
			log.Finished = true;
			Player p = c.P;
			StageMaster s = SM(log.StageId);
			StageRecord r = p.Stages[log.StageId];
			bool clear = c.Int(1) == 1, record = false;
			int rankBefore = p.Rank, clearBefore = p.StageClear, continues = c.Int(2), stars = 0;
			long score = Score(c);
			int coin = kind == KindWeek ? s.Coin * WeekCoinRate : s.Coin;
			List<object> drops = new List<object>(), party = new List<object>();
			if (clear)
			{
				stars = continues == 0 ? 3 : continues == 1 ? 2 : 1;
				r.ClearCount++;
				r.Stars = Math.Max(r.Stars, stars);
				record = score > r.HighScore;
				r.HighScore = Math.Max(r.HighScore, score);
				if (kind == KindMain)
				{
					p.StageClear = Math.Max(p.StageClear, log.StageId);
					if (GoddessPieces(p, s.Area) >= 6)
					{
						p.Goddesses.Add(s.Area);
					}
				}
				// the term's points and point rewards come of its own stages (term master 1), not of the key-locked or the challenge stage
				if (kind == KindTerm && TermStages[1].Contains(log.StageId))
				{
					int before = p.SpecialPoints;
					p.SpecialPoints += 100;
					foreach (int[] x in PointRewards.Where(x => before < x[0] && x[0] <= p.SpecialPoints))
					{
						AddPresent(p, x[1], x[2], x[3], "Point reward");
					}
				}
				p.Coins += coin;
				AddRankExp(p, s.RankExp);
				foreach (Diver d in p.Parties[0].Select(id => p.Divers.FirstOrDefault(x => x.Id == id)).Where(x => x != null))
				{
					int before = d.Level;
					AddDiverExp(d, s.DiverExp);
					party.Add(J("diver_id", d.MasterId, "diver_level_before", before, "diver_level", d.Level));
				}
				if (s.BoxDiver != 0)
				{
					int boxes = r.PlayCount % 2 == 0 ? 2 : 1;
					for (int i = 0; i < boxes; i++)
					{
						r.Boxes[i] = true;
						drops.Add(J("diver_id", s.BoxDiver, "diver_level", 1, "box", i + 1));
						Give(p, CatDiver, s.BoxDiver, 1);
					}
				}
			}
			return Ok(c, "ERROR_MESSAGE", "", "STAGE_ID", log.StageId, "CLEAR", clear, "STARS", stars, "HIGH_SCORE", r.HighScore, "SCORE", score, "IS_NEW_RECORD", record,
				"GET_COIN", clear ? coin : 0, "GET_RANK_EXP", clear ? s.RankExp : 0, "GET_DIVER_EXP", clear ? s.DiverExp : 0, "GAME_COIN", p.Coins,
				"USER_RANK_BEFORE", rankBefore, "USER_RANK", p.Rank, "USER_EXP", p.Exp, "AP", p.Ap, "AP_MAX", p.ApMax, "AP_RECOVERY_AT", p.ApRecoveryAt,
				"USER_STAGE_CLEAR_BEFORE", clearBefore, "USER_STAGE_CLEAR", p.StageClear, "PARTY_DIVER_LIST", party, "DROP_DIVER_LIST", drops, "ACCU_POINT", p.SpecialPoints,
				"CURRENT_SEASON_GRADE_CHANGE_DATA", J("gradeLevelBefore", 1, "gradeLevelAfter", 1, "gradeLevelUpRewardInfo", None));
		}

		/// <summary>STAGE_SCORE.a of the result body (STAGE_SCORE.STAGE_SCORE.a when it is wrapped twice).</summary>
		static long Score(Call c)
		{
			JsonElement e, inner, a;
			if (!c.HasEbp || !c.Ebp.TryGetProperty("STAGE_SCORE", out e) || e.ValueKind != JsonValueKind.Object)
			{
				return 0;
			}
			if (e.TryGetProperty("STAGE_SCORE", out inner) && inner.ValueKind == JsonValueKind.Object)
			{
				e = inner;
			}
			return e.TryGetProperty("a", out a) && a.ValueKind == JsonValueKind.Number ? a.GetInt64() : 0;
		}

		Dictionary<string, object> GradeJson(Player p, int stageId, int masterId, int grade)
		{
			StageMaster s = SM(stageId);
			StageRecord r = Rec(p, stageId);
			return J("stage_id", stageId, "stage_master_id", masterId, "grade_type", grade, "use_ap", s.Ap, "use_ap_default", s.Ap, "stage_attribution", s.Attr,
				"get_coin", s.Coin, "get_rank_exp", s.RankExp, "get_diver_exp", s.DiverExp, "reward_rate_id", 1, "reward_rate_id_event_mid", 1, "reward_rate_id_event_big", 1,
				"treasure_box_drop_rate_id", 1, "treasure_box_drop_rate_id_event", 1, "client_ai_file_name", "ai_" + stageId, "banner_url", Image("banner/stage_" + stageId + ".png"),
				"banner_info_enable", 0, "banner_info_url", "", "banner_info_link_url", "",
				"continue_flag", 1, "continue_cost", 5, "playCount", r.PlayCount, "clearCount", r.ClearCount, "stage_name", s.Name, "stage_name_ko", s.Name, "stage_name_en", s.Name,
				"chapter_title", s.Name, "chapter_title_ko", s.Name, "chapter_title_en", s.Name, "scenario_title", s.Name, "scenario_desc", "The story of " + s.Name,
				"reward_diver_id_list", s.BoxDiver == 0 ? new int[0] : new[] { s.BoxDiver }, "set_effect", SetEffect(),
				"event_ap", EventData(), "event_coin", EventData(), "event_exp", EventData(), "event_reward_rate_mid", EventData(), "event_reward_rate_big", EventData(),
				"event_treasurebox_drop_rate_mid", EventData(), "event_treasurebox_drop_rate_big", EventData(),
				"is_challenge_target", stageId == 121, "challenge_max_num", stageId == 121 ? 3 : 0, "challenge_cleared_count", stageId == 121 ? r.ClearCount : 0,
				"skill_charge_ticket_enable_flag", 1, "skill_charge_ticket_limit_count", 3, "skill_all_charge_ticket_limit_count", 1,
				"sp_auto_skill_diver_ids", new int[0], "overlap_reinforce_lucky_flag", 0);
		}

		/// <summary>The pieces of an area's goddess: two for each of its stages cleared, six at most.</summary>
		static int GoddessPieces(Player p, int area)
		{
			return Math.Min(6, 2 * p.Stages.Count(x => SM(x.Key) != null && SM(x.Key).Area == area && x.Value.ClearCount > 0));
		}

		object WeekMaster(Player p)
		{
			return J("id", 1, "enable_weekday", 127, "stage_name", "Week Stage", "chapter_title", "Week Stage", "event_start_at", Now - Day, "event_end_at", Now + Day * 7,
				"enable_flag", 1, "ip_flag", 0, "banner_url", Image("banner/week_1.png"), "banner_info_enable", 0, "banner_info_url", "", "banner_info_link_url", "",
				"sp_auto_skill_diver_ids", new int[0], "overlap_reinforce_lucky_flag", 0, "event_close_at", Now + Day * 7,
				"event_ap", EventData(), "event_exp", EventData(), "event_coin", EventData(true, WeekCoinRate), "event_drop_rate_mid", EventData(), "event_drop_rate_big", EventData(),
				"event_treasurebox_drop_rate", EventData(), "isAllStageClear", WeekStages.All(s => Rec(p, s).ClearCount > 0), "playCountTotal", WeekStages.Sum(s => Rec(p, s).PlayCount));
		}

		object TermMaster(Player p, int masterId)
		{
			int[] stages = TermStages.ContainsKey(masterId) ? TermStages[masterId] : TermStages[1];
			Item key = p.Items.FirstOrDefault(x => x.ItemId == KeyItemId);
			return J("id", masterId, "schedule_master_id", ScheduleId, "stage_name", SM(stages[0]).Name, "stage_name_ko", SM(stages[0]).Name, "stage_name_en", SM(stages[0]).Name,
				"chapter_title", "Term Event", "chapter_title_ko", "Term Event", "chapter_title_en", "Term Event", "event_start_at", Now - Day, "event_end_at", Now + Day * 14,
				"enable_flag", 1, "ip_flag", 0, "banner_url", Image("banner/term_" + masterId + ".png"), "banner_info_enable", 0, "banner_info_url", "", "banner_info_link_url", "",
				"order_no", masterId, "isAllStageClear", stages.All(s => Rec(p, s).ClearCount > 0), "playCountTotal", stages.Sum(s => Rec(p, s).PlayCount),
				"sp_auto_skill_diver_ids", new int[0], "unlock_key_id", masterId == 2 ? KeyItemId : 0, "unlock_key_flag", masterId == 2 ? 1 : 0,
				"unlock_key_shop_item_flag", masterId == 2 ? 1 : 0, "unlock_key_shop_item_id", masterId == 2 ? 105 : 0, "unlock_key_shop_item_price", masterId == 2 ? 10 : 0,
				"isKeyHold", key != null && key.Amount > 0, "key_item_inventory_id", key == null ? 0 : key.Id, "key_item_amount", key == null ? 0 : key.Amount,
				"ranking_fix_status", 0, "event_ap", EventData(), "event_exp", EventData(), "event_coin", EventData(), "event_drop_rate_mid", EventData(),
				"event_drop_rate_big", EventData(), "event_treasurebox_drop_rate", EventData(), "score_ranking_flag", 1, "point_ranking_flag", 1, "point_reward_flag", 1,
				"schedule_start_date_time", Now - Day, "schedule_end_date_time", Now + Day * 14, "schedule_entry_end_at", Now + Day * 13);
		}

		/// <summary>
		/// The term's point ranking (the players with event points, most first) of the master asked, or the clears of the challenge
		/// stage asked: .../{sid@tok}/{scheduleId}/{masterId}/{kind or stageId}.
		/// </summary>
		object TermDetail(Call c, bool challenge)
		{
			int[] stages;
			if (!TermStages.TryGetValue(c.Int(1), out stages) || (challenge && !stages.Contains(c.Int(2))))
			{
				return Err(c, ResultError);
			}
			int stageId = challenge ? c.Int(2) : stages[0];
			List<Player> ranked = challenge ? Ranked(m_players, stageId) : PointRanked();
			Diver d = Leader(c.P);
			return Ok(c, "OWN_RANKING", J("ranking", ranked.IndexOf(c.P) + 1, "accu_score", Rec(c.P, stageId).HighScore, "accu_point", (long)c.P.SpecialPoints, "clear_date", c.P.LastPlayAt),
				"USER_DATA", J("user_id", c.P.UserId, "user_name", c.P.Name, "user_rank", c.P.Rank, "diver_id", d.MasterId, "diver_inventory_id", d.Id,
					"diver_attribution", DM(d.MasterId).Attr, "diver_rarity", DM(d.MasterId).Rarity, "grade_point", c.P.Rank * 10, "grade_level", 1, "grade_rank", 1),
				"RANKING_STAGE_DATA", J("id", (long)stageId, "schedule_master_id", ScheduleId, "stage_name", SM(stageId).Name, "stage_name_short", SM(stageId).Name,
					"event_start_at", Now - Day, "event_end_at", Now + Day * 14),
				"TOP_RANKING_LIST", ranked.Select((o, i) => TopEntry(o, i + 1, Rec(o, stageId).HighScore)).ToList(), "IS_OPEN", true);
		}

		Dictionary<string, object> TopEntry(Player o, int rank, long score)
		{
			return J("user_id", o.UserId, "ranking", rank, "user_name", o.Name, "user_rank", o.Rank, "user_grade_point", o.Rank * 10, "user_grade_level", 1,
				"user_grade_rank", 1, "party_info", RankPartyInfo(o), "goddess_id", o.GoddessInUse, "accu_point", o.SpecialPoints,
				"high_score", score, "clear_date", o.LastPlayAt);
		}

		/// <summary>The ranking stage score of the Nth seeded player (SeedOthers), which the ended round ranks.</summary>
		static long SeededRankingScore(int index)
		{
			return 50000 + 5000 * index;
		}

		object RankUser(Player p)
		{
			Diver d = Leader(p);
			return J("user_id", p.UserId, "user_name", p.Name, "user_rank", p.Rank, "diver_id", d.MasterId, "diver_inventory_id", d.Id,
				"diver_attribution", DM(d.MasterId).Attr, "diver_rarity", DM(d.MasterId).Rarity, "grade_point", p.Rank * 10, "grade_level", 1, "grade_rank", 1);
		}

		/// <summary>Reward rows for ranks 1-3 and 4-100 of a ranking (gems, then coins).</summary>
		static object Prizes(int stageId)
		{
			return new[] { new[] { 1, 3, CatGem, 30 }, new[] { 4, 100, CatCoin, 3000 } }.Select((x, i) => J("id", i + 1, "schedule_master_id", ScheduleId,
				"stage_master_id", stageId, "stage_id", stageId, "ranking_start", x[0], "ranking_end", x[1], "reward_category", x[2], "reward_item_icon", x[2],
				"reward_item_id", 0, "reward_item_level", 0, "reward_item_amount", x[3], "subject", x[3] + (x[2] == CatGem ? " gems" : " coins"), "enable_flag", 1,
				"item_info", ItemMasterJson(1), "diver_info", DiverMasterJson(7))).ToList();
		}

		object RankingMaster(Player p, int masterId)
		{
			int stage = RankingStages[masterId];
			StageMaster s = SM(stage);
			StageRecord r = Rec(p, stage);
			Dictionary<string, object> campaign = J("event_on", false, "effective_amount", 0);
			bool past = masterId == PastRankingMaster;
			return J("ranking_master_id", masterId, "ranking_category", masterId == 2 ? 2 : 1, "ranking_number", 1, "ranking_type", s.RankingType, "ranking_type_attribution", s.Attr,
				"group_flag", 0, "set_effect_id", 0, "stage_name", s.Name, "stage_name_ko", s.Name, "stage_name_en", s.Name, "stage_name_short", s.Name,
				"chapter_title", s.Name, "chapter_title_ko", s.Name, "chapter_title_en", s.Name, "ranking_start_at", past ? Now - Day * 14 : Now - Day, "ranking_end_at", past ? Now - Day * 7 : Now + Day * 7,
				"ip_flag", 0, "banner_url", Image("banner/ranking_" + masterId + ".png"), "banner_info_enable", 0, "banner_info_url", "", "banner_info_link_url", "",
				"banner_url_fix", "", "unlock_key_flag", 0, "unlock_key_id", 0, "unlock_key_shop_item_flag", 0, "unlock_key_shop_item_id", 0,
				"unlock_key_shop_item_price", 0, "key_item_amount", 0, "isKeyHold", false, "use_ap", s.Ap, "continue_flag", 1, "continue_cost", 5,
				"skill_charge_ticket_enable_flag", 1, "skill_charge_ticket_limit_count", 3, "skill_all_charge_ticket_limit_count", 1,
				"playCount", r.PlayCount, "clearCount", r.ClearCount, "stage_attribution", s.Attr, "event_ap", campaign, "event_exp", campaign, "event_coin", campaign,
				"event_reward_rate_mid", campaign, "event_reward_rate_big", campaign, "event_treasurebox_drop_rate", campaign, "event_treasurebox_drop_rate_big", campaign);
		}

		object RankingStageData(Player p, int masterId, int stage)
		{
			Dictionary<string, object> d = (Dictionary<string, object>)RankingMaster(p, masterId);
			d["entry_end_at"] = Now + Day * 6;
			d["ranking_fix_flag"] = masterId == PastRankingMaster;
			d["ranking_turn_limit"] = 0;
			d["client_ai_file_name"] = "ai_" + stage;
			d["cooperator_enable_flag"] = 1;
			d["coop_type"] = 0;
			d["set_effect"] = SetEffect();
			return d;
		}

		static object PlayCondition()
		{
			Dictionary<string, object> d = J("condition_id", 1, "cond_diver_ids", new int[0], "cond_diver_attributions", new int[0]);
			foreach (string n in new[] { "cond_user_rank", "cond_score_grade_level", "cond_diver_level_sum", "cond_diver_level", "cond_diver_rarity", "cond_party_member",
				"cond_master_18", "cond_master_attr0", "cond_master_attr1", "cond_master_attr2", "cond_master_attr3", "cond_master_attr4" })
			{
				d[n + "_min"] = 0;
				d[n + "_max"] = 0;
			}
			d["cond_diver_rarity_fix"] = 0;
			return d;
		}
	}
}
