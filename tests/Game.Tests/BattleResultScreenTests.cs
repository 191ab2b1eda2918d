using System.Linq;
using GameResult;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 22: the result screen of scene MpResult, its panels in turn and the return to the menu.</summary>
	public class BattleResultScreenTests : GameTest
	{
		[Fact]
		public void AClearedStageShowsEachPanelThatAppliesInTurnThenTheMap()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				// 助っ人: フレンドでない Cyan (ブリーフィングで選んだように)
				GameServer.Player cyan = battle.Server.Players.Single(x => x.Name == "Cyan");
				SaveData.Data.cooperatorList.Clear();
				SaveData.Data.cooperatorList.Add(new SaveData.FriendInfo { Type = "guest", UserID = cyan.UserId, UserName = "Cyan", DiverID = 9, Level = 7 });
				SaveData.Save();
				SingletonMonoBehaviour<GlobalParamObject>.Instance.friendIndex = 0;
				battle.Start(1);
				battle.PlayToWin();
				BattleFixture.Tap("GameClear(Clone)");
				battle.WaitServer();

				GameObject report = Panel("result_report");
				Engine.Run(30);
				Assert.Equal("100", Label(report, "coin_value"));
				Assert.Equal("10", Label(report, "exp_value"));
				BattleFixture.Tap("result_report(Clone)/btn_next");
				Assert.Equal("20", Label(Panel("result_diver_lv"), "exp_value"));
				BattleFixture.Tap("result_diver_lv(Clone)/btn_next");
				Assert.Equal("Cyan", Label(Panel("result_friend_demand"), "user_name"));
				BattleFixture.Tap("result_friend_demand(Clone)/btn_yes");
				battle.WaitServer();
				Assert.Contains(battle.Server.Requests, r => r.Path.StartsWith("/friend/request/create/") && r.Path.EndsWith("/" + cyan.UserId));
				string diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[10].name;
				Assert.Equal(diver, Label(Panel("result_gift"), "gift_0/name"));
				BattleFixture.Tap("result_gift(Clone)/btn_next");
				Assert.Equal(diver, Label(Panel("result_get_diver_root"), "diver_0/name"));
				BattleFixture.Tap("result_get_diver_root(Clone)/btn_next");

				Assert.True(Engine.RunUntil(() => Engine.LoadedScene == "MpMenu" && Menu.MenuSubRoot != null && Menu.MenuSubRoot.Tab == (int)SUB_MENU.MAP_SELECT, 300));
				Assert.Empty(Engine.Exceptions);
				// the map, the header and the box show the server's state after the result: stage 2 open, the coins, the dropped diver
				GameServer.Player me = battle.Server.PlayerOf(SCAPI_Session.Data.SESSION_DATA.user_id);
				Assert.True(Engine.RunUntil(() => GameObject.Find("pos_02/m_smallStageButton(Clone)/m_stageNo") != null, 300));
				Assert.Null(GameObject.Find("pos_02/m_smallStageButton(Clone)/m_shadowObject"));
				Assert.Equal(me.Coins.ToString(), GameObject.Find("coinLabel").GetComponent<UILabel>().text);
				Assert.Contains(SaveData.Data.diverList, d => d.DiverID == 10);
			}
		}

		[Fact]
		public void APanelIsShownOnlyWhenTheResultHoldsItsFigures()
		{
			GlobalParamObject global = SingletonMonoBehaviour<GlobalParamObject>.Instance;
			SaveData.Data = new SaveData.GameData();
			SaveData.Data.areaList.Add(new SaveData.AreaInfo { AreaID = 1, Stage = { new SaveData.StageInfo { StageNo = 1 } } });
			Reply("[]", "null");
			Assert.Equal(-1, ResultPanel.NextTab(1));

			// a helper who is a friend already, a box of a diver got before
			SaveData.Data.cooperatorList.Add(new SaveData.FriendInfo { Type = "friend", UserID = 100002 });
			global.friendIndex = 0;
			SaveData.UpdateGetDiverList(10);
			Reply("[{\"diver_id\":10,\"box\":1}]", "null");
			Assert.Equal(4, ResultPanel.NextTab(1));
			Assert.Equal(-1, ResultPanel.NextTab(4));

			// the stage's other three boxes got before: this one completes them, once
			for (int box = 1; box < 4; box++)
			{
				SaveData.SetDropBox(1, box);
			}
			Assert.Equal(6, ResultPanel.NextTab(4));
			SaveData.SetDropBox(1, 4);
			Assert.Equal(-1, ResultPanel.NextTab(4));

			// a guest helper, a new diver, a goddess piece, a score stage, a lucky gift
			SaveData.Data.cooperatorList[0].Type = "guest";
			Reply("[{\"diver_id\":9,\"box\":1},{\"diver_id\":9,\"box\":2}]", "{\"reward_category\":2,\"reward_item_id\":1}");
			global.dropBoxs.Add(10);
			global.isScoreOn = true;
			Assert.Equal(new[] { 1, 2, 3, 4, 5, 7, 8, -1 }, new[] { 0, 1, 2, 3, 4, 5, 7, 8 }.Select(ResultPanel.NextTab));
			Assert.Equal(new[] { 9 }, ResultGetDiver.NewDivers());
		}

		/// <summary>SCAPI_GameResult.Done's data from a result reply of stage 1 with these drops and lucky gift.</summary>
		static void Reply(string drops, string lucky)
		{
			SCAPI_GameResult.Data = LitJson.JsonMapper.ToObject<SCAPI_GameResult.GameResult>("{\"RESULT\":1,\"STAGE_ID\":1,\"DROP_DIVER_LIST\":" + drops + ",\"LUCKY_REWARD\":" + lucky + "}");
		}

		/// <summary>The panel once it is in and its swap is over.</summary>
		static GameObject Panel(string name)
		{
			Assert.True(Engine.RunUntil(() => GameObject.Find(name + "(Clone)") != null && !ResultRoot.Instance.IsMoveResult(), 120), "no " + name);
			Assert.Equal(name + "(Clone)", ResultRoot.Instance.ResultList.Single().name);
			return ResultRoot.Instance.ResultList[0];
		}

		static string Label(GameObject panel, string path)
		{
			return panel.transform.Find(path).GetComponent<UILabel>().text;
		}
	}
}
