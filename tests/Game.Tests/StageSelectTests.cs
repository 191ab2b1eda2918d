using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gallerex.GALLANO;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The main-quest map (stage select) against the game-server stand-in.</summary>
	public class StageSelectTests : GameTest
	{
		readonly GameServer server = new GameServer();
		readonly BillingServer billing = new BillingServer();
		readonly ServerClient client;

		public StageSelectTests()
		{
			server.Start();
			billing.Start();
			WWW.HostMap["g18-api.backend.example"] = "127.0.0.1:" + server.Port;
			WWW.HostMap["g18-zero.backend.example"] = "127.0.0.1:" + server.Port;
			WWW.HostMap["api.example"] = "127.0.0.1:" + billing.Port;
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "002_WELNORO", "Resources")))
			{
				dir = Path.GetDirectoryName(dir);
			}
			Engine.ResourcesPath = Path.Combine(dir, "002_WELNORO", "Resources");
			GameObject loader = Engine.CreateSceneObject("XmlLoader");
			loader.AddComponent<MessageData>().Load("menu", "message_menu", false, "xml");
			MapData map = loader.AddComponent<MapData>();
			map.LoadStageInfoReward();
			map.LoadArea();
			new GameObject("GallerexEventManager").AddComponent<GallerexEventManager>();
			Engine.CreateSceneObject("RootViewController").AddComponent<RootViewController>();
			client = Engine.CreateSceneObject("ServerClient").AddComponent<ServerClient>();
			Engine.CreateSceneObject("ServerClientDB").AddComponent<ServerClientDB>();
			SaveData.CreateSaveFile();
			client.Init(true);
		}

		public override void Dispose()
		{
			server.Dispose();
			billing.Dispose();
			base.Dispose();
		}

		void Run()
		{
			Assert.True(Engine.RunUntil(() => !client.IsBusy(), 600), client.ErrorCode.ToString());
			Assert.Empty(Engine.Exceptions);
		}

		GameServer.Player Start()
		{
			client.Request(ServerClient.SEQ.MAINTENANCE);
			client.Request(ServerClient.SEQ.VERSION_CHECK);
			client.Request(ServerClient.SEQ.CONFIG);
			Run();
			return server.PlayerOf(SCAPI_Session.Data.SESSION_DATA.user_id);
		}

		[Fact]
		public void AClearedStageOpensTheNextAndTheMapMarksTheScoreRankingStage()
		{
			GameServer.Player player = Start();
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
