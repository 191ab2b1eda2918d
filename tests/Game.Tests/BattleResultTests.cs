/*
 * Plays stage 1 to a win, presses the clear screen's button, then checks that scene MpResult loads
 * and that the last /game/result/ request names the GAME_START play log, carries a body whose cs2
 * matches an MD5 of the raw score, the form's time and the key, and reports the battle's turn
 * count.
 */
using System.Linq;
using System.Text.Json;
using EvtaFen.ClientSettings;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 21: the last wave falls, the clear screen is closed and the result is sent.</summary>
	public class BattleResultTests : GameTest
	{
		[Fact]
		public void ClearingTheStageSendsTheScoreWithItsChecksumAndLoadsTheResultScene()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				battle.Start(1);
				// Read before playing, because the result path must end with this id.
				long playLog = SCAPI_GameStart.Data.PLAY_LOG_ID;
				battle.PlayToWin();
				int turns = battle.Enemies.EnemyTotalTurn;

				// The clear screen's button, as its press reaches the button script.
				GameObject.Find("GameClear(Clone)").GetComponent<ButtonObject>().onButton();
				battle.WaitServer();
				Engine.Run(2);

				Assert.Equal("MpResult", Engine.LoadedScene);
				Servers.StubRequest sent = battle.Server.Requests.Last(r => r.Path.StartsWith("/game/result/"));
				Assert.EndsWith("/" + playLog + "/1/0", sent.Path);
				// The form's ebp field decrypts to JSON that may end in NUL characters, so they
				// are trimmed before parsing.
				JsonElement body = JsonDocument.Parse(DCrypt.Decrypt(sent.Form["ebp"]).TrimEnd('\0')).RootElement;
				string score = body.GetProperty("STAGE_SCORE").GetRawText();
				Assert.Equal(SingletonMonoBehaviour<ServerClient>.Instance.MD5Hash(score + sent.Form["time"] + Env_Global.md5Key_game_result, 5), body.GetProperty("cs2").GetString());
				Assert.Equal(turns, body.GetProperty("STAGE_SCORE").GetProperty("b").GetInt32());
				Assert.Equal(1, SCAPI_GameResult.Data.RESULT);
			}
		}
	}
}
