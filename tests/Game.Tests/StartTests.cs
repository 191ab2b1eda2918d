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

		bool GamePath(string prefix)
		{
			return Servers.Game.Requests.Any(r => r.Path.StartsWith(prefix));
		}

		[Fact]
		public void TheLogoRunsTheAccountHandshakeAndTheNextStartKeepsTheUid()
		{
			Launch();
			RunTo("MpTitle");

			Assert.Equal(new[] { "/app/sdk_version", "/app/game_version", "/app/fast_reg", "/app/fast_login", "/app/push" }, AccountPaths());
			string uid = Logo.strFastLoginUID;
			Assert.Equal(uid, WELNORO.ObjectManager.inst.m_FastRegister.m_response_data.uid);

			Launch();
			RunTo("MpTitle");

			Assert.Equal(1, AccountPaths().Count(p => p == "/app/fast_reg"));
			Assert.Equal(2, AccountPaths().Count(p => p == "/app/fast_login"));
			Assert.Equal(uid, Logo.strFastLoginUID);
		}

		[Fact]
		public void ARefusedLoginOpensTheErrorPopupAndItsOkRetries()
		{
			Servers.Account.RefuseLogins = true;
			Launch();
			Assert.True(Engine.RunUntil(() => GameObject.Find("btn_ok") != null, 900));
			Assert.Equal("MpLogo", Application.loadedLevelName);

			Servers.Account.RefuseLogins = false;
			Tap("btn_ok");
			RunTo("MpTitle");

			Assert.Equal(2, AccountPaths().Count(p => p == "/app/fast_login"));
		}

		[Fact]
		public void AGameVersionBelowTheMinimumOpensTheStorePageAndChecksAgain()
		{
			Servers.Account.GameVersionMin = "999999";
			Launch();
			Assert.True(Engine.RunUntil(() => GameObject.Find("btn_ok") != null, 900));

			Tap("btn_ok");
			Engine.Run(30);

			Assert.Equal("https://store.example/app", Engine.OpenedURLs.Single());
			Assert.Equal(2, AccountPaths().Count(p => p == "/app/game_version"));
			Assert.DoesNotContain("/app/fast_reg", AccountPaths());
		}

		[Fact]
		public void ANewPlayerGetsASessionDownloadsThePatchAndGoesToTheOpeningEvent()
		{
			LaunchToTitle();
			Assert.True(GamePath("/session/create/") && GamePath("/accessToken/create/") && GamePath("/user/login/"));

			Tap("btn_start");
			Assert.True(Engine.RunUntil(() => GameObject.Find("btn_ok") != null, 900));
			Tap("btn_ok");
			RunTo("MpEvent");

			string patch = Client.DownloadPatchFiles.Single().name;
			Assert.Contains(patch, SaveData.Data.patchFileList);
			Assert.True(File.Exists(Path.Combine(AssetFileManager.GetStoragePath(), "xml_area.dat")));
			Assert.Equal(0, SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo);
		}

		[Fact]
		public void APlayerPastTheTutorialGoesThroughTheLoginBonusOnceADayThenToTheMenu()
		{
			Servers.ReturningPlayer();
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
			Assert.NotEmpty(SaveData.Data.patchFileList);

			Tap("btn_support");
			Tap("btn_02");
			Tap("btn_yes");
			Tap("btn_04");
			Tap("btn_eco");

			Assert.Empty(SaveData.Data.patchFileList);
			Assert.Empty(Directory.GetFiles(AssetFileManager.GetStoragePath()));
			Assert.True(Client.DownloadPatchFiles.Count > 0);
			Assert.True(SaveData.TestFlag(SaveData.SYSTEM_FLAG.LOW_SPEC));
		}

		[Fact]
		public void ASavedBattleIsOfferedAndResumedAtTheTitle()
		{
			Servers.ReturningPlayer();
			LaunchToLoginBonus();
			PlayData play = SingletonMonoBehaviour<GameSystem>.Instance.playData;
			SingletonMonoBehaviour<GlobalParamObject>.Instance.SetupStageInfo();
			play.WriteEventResumeData();
			play.Suspend();

			LaunchToTitle();
			Tap("btn_yes");
			RunTo("MpStage");

			Assert.True(play.IsExistData());
		}
	}
}
