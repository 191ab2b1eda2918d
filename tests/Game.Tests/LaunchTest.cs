using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The program started as the host starts it: the three stand-ins, then scene MpLogo.</summary>
	public abstract class LaunchTest : GameTest
	{
		protected readonly StandIns Servers;

		protected LaunchTest()
		{
			Servers = new StandIns();
		}

		public override void Dispose()
		{
			Servers.Dispose();
			base.Dispose();
		}

		protected static ServerClient Client
		{
			get { return SingletonMonoBehaviour<ServerClient>.Instance; }
		}

		/// <summary>Starts the program on this data folder, with the save data a new process reads from it.</summary>
		protected void Launch()
		{
			Engine.Reset();
			SaveData.Data = new SaveData.GameData();
			SaveData.Load();
			Scene("MpLogo");
		}

		protected static void RunTo(string scene, int frames = 1500)
		{
			Assert.True(Engine.RunUntil(() => Application.loadedLevelName == scene, frames), "still in " + Application.loadedLevelName);
			Assert.Empty(Engine.Exceptions);
		}

		/// <summary>From the launch to the title, its calls done and the start button ready.</summary>
		protected void LaunchToTitle()
		{
			Launch();
			RunTo("MpTitle");
			Assert.True(Engine.RunUntil(() => !Client.IsBusy(), 600));
			Engine.Run(90);
		}

		/// <summary>A player past the tutorial, from the launch through the start button (and the download) to the login bonus.</summary>
		protected void LaunchToLoginBonus()
		{
			LaunchToTitle();
			Tap("btn_start");
			if (Scenes.Call("Title.infoOkButtonCallback"))
			{
				Engine.Step();
			}
			RunTo("MpLogin");
		}

		/// <summary>
		/// Through the login bonus's popups to the menu, where the home opens the notices on the
		/// first visit; their page's close link closes them unless the test keeps them.
		/// </summary>
		protected void LaunchToMenu(bool keepNotices = false)
		{
			LaunchToLoginBonus();
			Assert.True(Engine.RunUntil(() => GameObject.Find("login_popup(Clone)") != null, 600));
			Tap("btn_ok");
			RunTo("MpMenu", 600);
			Assert.True(Engine.RunUntil(() => Menu.MenuSubRoot.Tab == (int)SUB_MENU.HOME_ROOT && !Menu.MenuSubRoot.IsMoveMenu() && !Client.IsBusy(), 600));
			if (!keepNotices)
			{
				Assert.True(Engine.RunUntil(() => GameObject.Find("webview(Clone)") != null && !MenuSubRoot.MPopup.IsMove(), 600));
				Scenes.Link("action=-1");
				Assert.True(Engine.RunUntil(() => !Menu.MenuSubRoot.IsPopupActive() && !Object.FindObjectOfType<HeaderRoot>().IsLock, 300));
			}
		}

		protected static void Tap(string name)
		{
			Assert.True(Scenes.Tap(name), "no " + name);
			Engine.Step();
		}
	}
}
