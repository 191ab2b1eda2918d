/*
 * Runs the game from its logo scene to the title and on to where the player lands, checking the
 * account service's request log, the save data, the downloaded files and the battle state.
 * AccountPaths lists the account server's request paths in order, and several tests launch twice
 * in one test so counts cover both starts.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The start: Logo's account handshake, the title's session, download, support menu, resume and routing.</summary>
	public class StartTests : LaunchTest
	{
		string[] AccountPaths()
		{
			return Servers.Account.Requests.Select(r => r.Path).ToArray();
		}

		[Fact]
		public void TheLogoRunsTheAccountHandshakeAndTheNextStartKeepsTheUid()
		{
			Launch();
			RunTo("MpTitle");

			// The exact first-launch order: versions, registration, login, push.
			Assert.Equal(new[] { "/app/sdk_version", "/app/game_version", "/app/fast_reg", "/app/fast_login", "/app/push" }, AccountPaths());
			string uid = Logo.strFastLoginUID;
			// The uid Logo keeps is the one the registration returned.
			Assert.Equal(uid, WELNORO.ObjectManager.inst.m_FastRegister.m_response_data.uid);

			Launch();
			RunTo("MpTitle");

			// The second launch logs in again without registering, so one registration and two
			// logins.
			Assert.Equal(1, AccountPaths().Count(p => p == "/app/fast_reg"));
			Assert.Equal(2, AccountPaths().Count(p => p == "/app/fast_login"));
			Assert.Equal(uid, Logo.strFastLoginUID);
		}

		[Fact]
		public void ARefusedLoginOpensTheErrorPopupAndItsOkRetries()
		{
			Servers.Account.RefuseLogins = true;
			Launch();
			// Refused, the start stays in the logo scene with an error popup whose OK is waited
			// for up to 900 frames.
			Assert.True(Engine.RunUntil(() => GameObject.Find("btn_ok") != null, 900));
			Assert.Equal("MpLogo", Application.loadedLevelName);
			// the service's code in the game's own words
			Assert.Contains(Object.FindObjectsOfType<UILabel>(), l => l.text.Contains("登入失敗！"));

			// Logins are allowed again before the OK, so its retry succeeds and makes the second
			// login.
			Servers.Account.RefuseLogins = false;
			Tap("btn_ok");
			RunTo("MpTitle");

			Assert.Equal(2, AccountPaths().Count(p => p == "/app/fast_login"));
		}

		[Fact]
		public void AGameVersionBelowTheMinimumOpensTheStorePageAndChecksAgain()
		{
			// A minimum no build can meet, which sends the start down the update path.
			Servers.Account.GameVersionMin = "999999";
			Launch();
			Assert.True(Engine.RunUntil(() => GameObject.Find("btn_ok") != null, 900));

			Tap("btn_ok");
			Engine.Run(30);

			Assert.Equal("https://store.example/app", Engine.OpenedURLs.Single());
			Assert.Equal(2, AccountPaths().Count(p => p == "/app/game_version"));
			// The start opens the store link once, checks the version again, and never gets as far
			// as registering.
			Assert.DoesNotContain("/app/fast_reg", AccountPaths());
		}

		[Fact]
		public void ANewPlayerGetsASessionDownloadsThePatchAndGoesToTheOpeningEvent()
		{
			LaunchToTitle();
			Tap("btn_start");
			Assert.True(Engine.RunUntil(() => GameObject.Find("btn_ok") != null, 900));
			Tap("btn_ok");
			RunTo("MpEvent");

			string patch = Client.DownloadPatchFiles.Single().name;
			// The patch the client downloaded is listed in the save data, and its area table is
			// stored.
			Assert.Contains(patch, SaveData.Data.patchFileList);
			Assert.True(File.Exists(Path.Combine(AssetFileManager.GetStoragePath(), "xml_area.dat")));
			// A new player lands in the opening event at stage 0.
			Assert.Equal(0, SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo);
		}

		[Fact]
		public void APlayerPastTheTutorialGoesThroughTheLoginBonusOnceADayThenToTheMenu()
		{
			Servers.ReturningPlayer();
			// The first launch takes this day's login bonus, so the second start goes straight to
			// the menu's home tab.
			LaunchToMenu();

			LaunchToTitle();
			Tap("btn_start");
			RunTo("MpMenu");

			Assert.True(Engine.RunUntil(() => Menu.MenuSubRoot.Tab == (int)SUB_MENU.HOME_ROOT, 300));
		}

		[Fact]
		public void TheSupportMenuDeletesTheDownloadedDataAndSwitchesToEcoMode()
		{
			LaunchToTitle();
			Tap("btn_start");
			Assert.True(Engine.RunUntil(() => GameObject.Find("btn_ok") != null, 900));
			LaunchToTitle();
			// The first start left downloaded patches recorded for the second title.
			Assert.NotEmpty(SaveData.Data.patchFileList);

			Tap("btn_support");
			Tap("btn_02");
			Tap("btn_yes");
			Tap("btn_04");
			Tap("btn_eco");

			Assert.Empty(SaveData.Data.patchFileList);
			Assert.Empty(Directory.GetFiles(AssetFileManager.GetStoragePath()));
			// Deleting clears the record and the storage folder, while the client's download list
			// still holds the earlier download.
			Assert.True(Client.DownloadPatchFiles.Count > 0);
			Assert.True(SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC));
		}

		[Fact]
		public void AMapBattleLeftAtItsInputIsOfferedAtTheTitleAndResumedAsItWas()
		{
			Servers.ReturningPlayer();
			LaunchToMenu();
			Assert.True(Scenes.Call("FooterRoot.OnClickTabQuest"));
			foreach (string name in new[] { "pos_01/m_smallStageButton(Clone)/m_button", "m_okButton", "friend_list_item(Clone)/base", "briefing_party_check(Clone)/btn_ok" })
			{
				// Each tap waits until its button exists, the menu has stopped moving and the
				// client is idle, then 30 more frames.
				Assert.True(Engine.RunUntil(() => GameObject.Find(name) != null && !Menu.MenuSubRoot.IsMoveMenu() && !Client.IsBusy(), 900), "no " + name);
				Engine.Run(30);
				Tap(name);
			}
			RunTo("MpStage");
			BattleBoard battle = new BattleBoard();
			battle.WaitInput();
			// One chain is linked so that the saved state has a played turn in it.
			battle.Link(battle.FindChain(ELEMENT.NONE));
			battle.WaitInput();
			Engine.Step();
			int turn = battle.Enemies.EnemyTotalTurn;
			int[] hp = battle.Enemies.enemy_list.Select(e => e.Hitpoint).ToArray();
			// Turn, enemy hitpoints and board are taken before the app closes so the resumed
			// battle can be compared with them.
			ELEMENT[] board = Board(battle);

			// the app closes; the next start offers the saved battle
			LaunchToTitle();
			Tap("btn_yes");
			RunTo("MpStage");
			battle.WaitInput();

			Assert.Equal(1, turn);
			Assert.Equal(turn, battle.Enemies.EnemyTotalTurn);
			Assert.Equal(hp, battle.Enemies.enemy_list.Select(e => e.Hitpoint));
			Assert.Equal(board, Board(battle));
		}

		static ELEMENT[] Board(BattleBoard battle)
		{
			// Reads the 7 by 8 board row by row, giving 56 elements in a fixed order.
			return Enumerable.Range(0, 8).SelectMany(y => Enumerable.Range(0, 7).Select(x => battle.Gems.fieldBlocks[x, y].getElement())).ToArray();
		}
	}
}
