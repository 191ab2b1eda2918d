using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 14: the stage start (GAME_START) with its helper and party body.</summary>
	public class BattleStartTests : GameTest
	{
		[Fact]
		public void TheStartSendsTheHelperAndPartyAndTakesTheStagesStamina()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				Servers.GameServer.Player player = battle.Server.PlayerOf(SCAPI_Session.Data.SESSION_DATA.user_id);
				int ap = player.Ap;

				SCAPI_GameStart.MakeScoreString(9, 20, 3, new List<SCAPI_GameStart._SEND_USE_DIVER> { new SCAPI_GameStart._SEND_USE_DIVER(1, 5), new SCAPI_GameStart._SEND_USE_DIVER(3, 1) });
				battle.Client.Request(ServerClient.SEQ.GAME_START, 1, 0, 0, 0, 0, 0);
				battle.WaitServer();

				Servers.StubRequest sent = battle.Server.Requests.Last(r => r.Path.StartsWith("/game/start/"));
				JsonElement score = JsonDocument.Parse(DCrypt.Decrypt(sent.Form["ebp"]).TrimEnd('\0')).RootElement.GetProperty("STAGE_SCORE");
				Assert.Equal(9, score.GetProperty("a").GetInt32());
				Assert.Equal(20, score.GetProperty("b").GetInt32());
				Assert.Equal(3, score.GetProperty("c").GetInt32());
				Assert.Equal(new[] { 1, 3 }, score.GetProperty("d").EnumerateArray().Select(d => d.GetProperty("d1").GetInt32()));
				Assert.Equal(1, SCAPI_GameStart.Data.RESULT);
				Assert.True(0 < SCAPI_GameStart.Data.PLAY_LOG_ID);
				Assert.Equal(ap - SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[1].use_ap, player.Ap);
			}
		}
	}
}
