/*
 * Drives the battle's pause menu and its continue popup for a started stage 1 by tapping named
 * buttons. It then checks the field status, the loaded scene, the player's gems and the request
 * paths the test game server recorded. Giving up must end in scene MpMenu with a result request,
 * and resuming must return to INPUT.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 23: the pause menu, giving up, and continuing after the party falls.</summary>
	public class BattlePauseTests : GameTest
	{
		[Fact]
		public void GivingUpFromThePauseMenuLosesTheBattleAndSendsAResultWithoutAClear()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				battle.Start(1);
				// Read right after GAME_START, because the result request path must end with this
				// id followed by /0/0.
				long playLog = SCAPI_GameStart.Data.PLAY_LOG_ID;

				BattleFixture.Tap("btn_pause");
				Assert.Equal(GameFieldObject.GAME_STATUS.POPUP_UI, battle.Field.GameStatus);
				BattleFixture.Tap("btn_giveup");
				BattleFixture.Tap("btn_yes");
				Engine.Step();
				BattleFixture.Tap("btn_ok");
				battle.WaitServer();
				// Two more frames let the scene change to MpMenu after the server reply.
				Engine.Run(2);

				Assert.Equal("MpMenu", Engine.LoadedScene);
				Assert.EndsWith("/" + playLog + "/0/0", battle.Server.Requests.Last(r => r.Path.StartsWith("/game/result/")).Path);
			}
		}

		[Fact]
		public void BackFromThePauseMenuTheTurnGoesOn()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				battle.Start(1);

				BattleFixture.Tap("btn_pause");
				BattleFixture.Tap("btn_resume");

				Assert.Equal(GameFieldObject.GAME_STATUS.INPUT, battle.Field.GameStatus);
				Assert.Null(GameObject.Find("btn_giveup"));
			}
		}

		[Fact]
		public void AFallenPartyContinuesForTheStagesGemsWithFullLife()
		{
			using (BattleFixture battle = new BattleFixture())
			{
				Servers.GameServer.Player player = battle.Server.PlayerOf(SCAPI_Session.Data.SESSION_DATA.user_id);
				// The client's gem count starts from the server's free gems, so GetDCNum can match
				// player.Gems after the continue.
				SaveData.Data.GiftPoint = player.FreeGems;
				SaveData.Save();
				battle.Start(1);
				// Read after Start, so the continue cost is the only later change to the server's
				// gems.
				int gems = player.Gems;
				// Zero party life makes the field offer a continue, shown by btn_yes appearing.
				battle.Divers.Hitpoint = 0;

				Assert.True(Engine.RunUntil(() => GameObject.Find("btn_yes") != null, 300));
				BattleFixture.Tap("btn_yes");
				Assert.Equal(GameFieldUIManager.ContinueMode.UseDrop, SingletonMonoBehaviour<GameFieldUIManager>.Instance.selectedMode);
				// The first yes picks UseDrop and this second yes confirms it, which sends the
				// purchase request whose path holds /3/.
				BattleFixture.Tap("btn_yes");
				battle.WaitInput();

				Assert.Equal(battle.Divers.MaxHitpoint, battle.Divers.Hitpoint);
				Assert.Equal(gems - SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.continue_cost, player.Gems);
				Assert.Equal(player.Gems, SaveData.GetDCNum());
				Assert.Equal(1, SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount);
				Assert.Contains(battle.Server.Requests, r => r.Path.StartsWith("/game/shop/purchase/") && r.Path.Contains("/3/"));
			}
		}
	}
}
