/*
 * Drives stage 1 of the map from the menu through the helper list and the party check into the
 * MpStage battle, then checks what the stub server and the battle received. OpenStageOneAndDive
 * launches the game, so each test sets up the stub player before calling it. The second test
 * lowers the player's AP first, so the same path stops at the stamina popup.
 */
using System.Linq;
using System.Text.Json;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Job 14: a map stage through the briefing (helper, party) to its start (GAME_START) and the battle.</summary>
	public class BattleStartTests : LaunchTest
	{
		/// <summary>From the menu's quest tab to stage 1's info, its OK taken.</summary>
		void OpenStageOneAndDive()
		{
			LaunchToMenu();
			Assert.True(Scenes.Call("FooterRoot.OnClickTabQuest"));
			Assert.True(Engine.RunUntil(() => GameObject.Find("pos_01/m_smallStageButton(Clone)/m_button") != null && !Menu.MenuSubRoot.IsMoveMenu(), 600));
			Tap("pos_01/m_smallStageButton(Clone)/m_button");
			Engine.Run(30);
			Tap("m_okButton");
		}

		[Fact]
		public void AMapStageStartsWithTheChosenHelperAndTheSavedPartyAndTakesTheStagesStamina()
		{
			GameServer.Player player = Servers.ReturningPlayer();
			int ap = player.Ap;
			OpenStageOneAndDive();
			Assert.True(Engine.RunUntil(() => GameObject.Find("friend_list_item(Clone)/base") != null && !Menu.MenuSubRoot.IsMoveMenu(), 600));
			// the helper who is not a friend: its row's button, as a tap runs it
			MenuCooperatorList row = Object.FindObjectsOfType<MenuCooperatorList>().Single(r => SaveData.GetCooperatorIndex(r.diverIndex).Type == "guest");
			SaveData.FriendInfo helper = SaveData.GetCooperatorIndex(row.diverIndex);
			row.transform.Find("base").GetComponent<ButtonObject>().onButton();
			Engine.Step();
			Assert.True(Engine.RunUntil(() => GameObject.Find("briefing_party_check(Clone)/btn_ok") != null && !Menu.MenuSubRoot.IsMoveMenu(), 600));
			Tap("btn_ok");
			RunTo("MpStage", 600);

			// The last matching request is the start sent for this dive, and its path ends in the
			// stage number, 1.
			StubRequest sent = Servers.Game.Requests.Last(r => r.Path.StartsWith("/game/start/"));
			Assert.EndsWith("/1", sent.Path);
			// The ebp field is decrypted with DCrypt, and its trailing NUL characters are trimmed
			// because JsonDocument.Parse rejects them after the JSON.
			JsonElement score = JsonDocument.Parse(DCrypt.Decrypt(sent.Form["ebp"]).TrimEnd('\0')).RootElement.GetProperty("STAGE_SCORE");
			// The keys a, b and c must hold the helper's DiverID, Level and SkillLevel, in that
			// order.
			Assert.Equal(new[] { helper.DiverID, helper.Level, helper.SkillLevel }, new[] { "a", "b", "c" }.Select(k => score.GetProperty(k).GetInt32()));
			int[] party = SaveData.GetPartySetsList(SaveData.Data.partyIndex).Select(i => SaveData.GetDiverInfoIndex(i).DiverID).ToArray();
			// Each entry of d carries a d1 that must match the saved party's diver ids, in party
			// order.
			Assert.Equal(party, score.GetProperty("d").EnumerateArray().Select(d => d.GetProperty("d1").GetInt32()));
			// AP was read before the dive, so 50 AP and a use_ap of 5 must leave 45.
			Assert.Equal(ap - SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[1].use_ap, player.Ap);

			// the battle's party: the saved party, then the helper as a guest
			Assert.True(Engine.RunUntil(() => SingletonMonoBehaviour<GameFieldObject>.Instance.GameStatus == GameFieldObject.GAME_STATUS.INPUT, 900));
			DiverManager divers = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
			// The helper joins after the party, so a three-diver party gives four divers, and the
			// one at index party.Length is the GUEST.
			Assert.Equal(party.Length + 1, divers.GetDiverNum());
			Assert.Equal(DiverObject.TYPE.GUEST, divers.Diver(party.Length).Type);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AStageTappedWithTooLittleStaminaShowsTheStaminaPopupAndStartsNothing()
		{
			// AP is set before launch, so the menu starts with 1 AP, which does not cover stage
			// 1's cost.
			Servers.ReturningPlayer().Ap = 1;
			OpenStageOneAndDive();
			Assert.True(Engine.RunUntil(() => GameObject.Find("common_popup_2btn(Clone)") != null, 300));
			Engine.Run(60);

			Assert.Equal((int)SUB_MENU.MAP_SELECT, Menu.MenuSubRoot.Tab);
			// The popup stops the dive before the briefing, so neither the start nor the helper
			// list is requested.
			Assert.DoesNotContain(Servers.Game.Requests, r => r.Path.StartsWith("/game/start/") || r.Path.StartsWith("/game/coop/list/"));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
