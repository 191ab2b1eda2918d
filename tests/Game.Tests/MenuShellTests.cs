using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The event scene, the login bonus, the menu shell (footer, header, sub screens, stamina) and the home.</summary>
	public class MenuShellTests : LaunchTest
	{
		global::Servers.GameServer.Player Player
		{
			get { return Servers.Game.PlayerOf(SCAPI_Session.Data.SESSION_DATA.user_id); }
		}

		/// <summary>The app left in the background for a while (the server's clock moved on by away), then brought back.</summary>
		void AwayAndBack(TimeSpan away)
		{
			Servers.Game.AdvanceTime(away);
			Engine.ApplicationPause(true);
			Engine.Run(30 * 61);
			Engine.ApplicationPause(false);
			Assert.True(Engine.RunUntil(() => !Client.IsBusy(), 300));
			Engine.Step();
		}

		[Fact]
		public void TheLoginBonusLeavesTheDaysRewardInThePresentsAndADayChangeInTheMenuGoesBackToIt()
		{
			Servers.ReturningPlayer();
			LaunchToMenu();

			Assert.Equal(1, SaveData.Data.LoginBonusCount);
			Assert.Contains(Enumerable.Range(0, SaveData.GetPresentInfoMax()), i => SaveData.GetPresentInfo(i).Subject == "Login bonus day 1");

			// the next screen that the player opens checks the day
			AwayAndBack(TimeSpan.FromDays(1));
			Assert.True(Scenes.Call("FooterRoot.OnClickTabQuest"));
			Assert.True(Engine.RunUntil(() => GameObject.Find("common_popup_1btn(Clone)") != null, 300));
			Tap("btn_ok");
			RunTo("MpLogin", 60);

			Assert.Equal(2, SCAPI_Login.Data.LOGIN_COUNT.cons);
		}

		[Fact]
		public void AFooterTabReachesTheSubRootWithItsScreen()
		{
			Servers.ReturningPlayer();
			LaunchToMenu();
			Assert.Equal((int)SUB_MENU.HOME_ROOT, Menu.MenuSubRoot.Tab);

			Assert.True(Scenes.Call("FooterRoot.OnClickTabQuest"));
			Assert.True(Engine.RunUntil(() => Menu.MenuSubRoot.Tab == (int)SUB_MENU.MAP_SELECT && !Menu.MenuSubRoot.IsMoveMenu(), 300));

			Assert.Equal(FooterRoot.TAB_ID.TAB_QUEST, Menu.Instance.currentTab);
			Assert.NotNull(GameObject.Find("StageSelectRoot(Clone)"));
			Assert.Null(GameObject.Find("home_root(Clone)"));

			// the map's own back button goes home
			Tap("btn_back");
			Assert.True(Engine.RunUntil(() => Menu.MenuSubRoot.Tab == (int)SUB_MENU.HOME_ROOT && !Menu.MenuSubRoot.IsMoveMenu(), 300));
			Assert.NotNull(GameObject.Find("home_root(Clone)"));
		}

		[Fact]
		public void StaminaComesBackWithServerTimeAndTheResumeAsksTheServer()
		{
			Servers.ReturningPlayer();
			LaunchToMenu();
			Assert.Equal("7/10", GameObject.Find("apNumLabel").GetComponent<UILabel>().text);

			AwayAndBack(TimeSpan.FromMinutes(16));

			Assert.Contains(Servers.Game.Requests, r => r.Path.StartsWith("/user/ap/update/"));
			Assert.Equal(9, SaveData.Data.ap);
			Assert.Equal("9/10", GameObject.Find("apNumLabel").GetComponent<UILabel>().text);
		}

		[Fact]
		public void TheHomeLocksTheMenuWhileItAsksForTheSummaryMissionsAndNoticesThenOpensTheNotices()
		{
			Servers.ReturningPlayer();
			int requests = Servers.Game.Requests.Count;
			LaunchToMenu(keepNotices: true);

			// its checks run one after the other up to the notices, which open on the first visit
			Assert.True(Engine.RunUntil(() => GameObject.Find("webview(Clone)") != null, 600));
			Assert.True(UnityEngine.Object.FindObjectOfType<HeaderRoot>().IsLock);

			string[] paths = Servers.Game.Requests.Skip(requests).Select(r => r.Path).ToArray();
			Assert.Contains(paths, p => p.StartsWith("/user/profile/summaryInfo/"));
			Assert.Contains(paths, p => p.StartsWith("/user/mission/list/"));
			Assert.Contains(paths, p => p.StartsWith("/event/mq/get/list/"));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
