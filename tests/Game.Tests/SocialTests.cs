using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Gallerex.GALLANO;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Friends, profiles, invite codes, user name and Facebook against the game-server stand-in.</summary>
	public class SocialTests : GameTest
	{
		readonly GameServer server = new GameServer();
		readonly BillingServer billing = new BillingServer();
		readonly ServerClient client;
		readonly GameServer.Player player;

		public SocialTests()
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
			Engine.CreateSceneObject("XmlLoader").AddComponent<MessageData>().Load("menu", "message_menu", false, "xml");
			new GameObject("GallerexEventManager").AddComponent<GallerexEventManager>();
			Engine.CreateSceneObject("RootViewController").AddComponent<RootViewController>();
			client = Engine.CreateSceneObject("ServerClient").AddComponent<ServerClient>();
			Engine.CreateSceneObject("ServerClientDB").AddComponent<ServerClientDB>();
			SaveData.CreateSaveFile();
			client.Init(true);
			client.Request(ServerClient.SEQ.MAINTENANCE);
			client.Request(ServerClient.SEQ.VERSION_CHECK);
			client.Request(ServerClient.SEQ.CONFIG);
			Run(() => !client.IsBusy());
			player = server.PlayerOf(SCAPI_Session.Data.SESSION_DATA.user_id);
		}

		public override void Dispose()
		{
			FB.LogOut();
			server.Dispose();
			billing.Dispose();
			base.Dispose();
		}

		void Run(Func<bool> done)
		{
			Assert.True(Engine.RunUntil(done, 600), string.Join(" ", server.Requests.Select(r => r.Path).Reverse().Take(3)) + " " + client.ErrorCode);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AnotherPlayersProfileIsReadThroughTheSearch()
		{
			GameServer.Player other = server.Players.Single(x => x.Name == "Cyan");
			client.Request(ServerClient.SEQ.PROFIE_SEARCH, other.UserId);
			Run(() => !client.IsBusy());
			SCAPI_ProfileSearch._USER_DATA user = SCAPI_ProfileSearch.Data.USER_DATA;
			Assert.Equal("Cyan", user.user_name);
			Assert.Equal(other.Rank, user.rank);
			Assert.Equal(9, SCAPI_ProfileSearch.Data.USER_PARTY_DATA.diver3.diver_id);
			Assert.True(SCAPI_ProfileSearch.Data.IS_FRIEND_POSSIBLE);

			// 既にフレンドの相手には申請ボタンを出さない
			client.Request(ServerClient.SEQ.PROFIE_SEARCH, server.Players.Single(x => x.Name == "Brio").UserId);
			Run(() => !client.IsBusy());
			Assert.False(SCAPI_ProfileSearch.Data.IS_FRIEND_POSSIBLE);
		}

		[Fact]
		public void FacebookLinksOnlyWhenLoggedInAndUnlinksOnLogout()
		{
			MenuFacebookAPI fb = Engine.CreateSceneObject("MenuFacebookAPI").AddComponent<MenuFacebookAPI>();
			FB.Init();

			// 誰もログインしていない: ログインは断られ, アカウントはつながらない
			fb.Request((int)MenuFacebookAPI.FB_SEQ.LOGIN);
			Run(() => !fb.IsBusy());
			Assert.True(fb.IsError((int)MenuFacebookAPI.FB_SEQ.LOGIN));
			Assert.Equal("Could not connect to Facebook.", fb.GetErrorMessage((int)MenuFacebookAPI.FB_SEQ.LOGIN));
			Assert.DoesNotContain(server.Requests, r => r.Path.StartsWith("/user/facebook/"));
			Assert.Null(player.FacebookId);

			// テスト自身のログインのあと, その Facebook ID でつなぐ
			FB.TestLogIn("fb1001", "token1001");
			Assert.True(fb.IsLogin());
			client.FACEBOOK_ID = fb.GetMyUserID();
			client.Request(ServerClient.SEQ.FACEBOOK_LOGIN);
			Run(() => !client.IsBusy());
			Assert.Equal("fb1001", player.FacebookId);

			// ログアウトは Facebook から抜けてサーバのつながりも外す
			fb.Request((int)MenuFacebookAPI.FB_SEQ.LOGOUT);
			Run(() => !fb.IsBusy());
			Assert.Equal(1, fb.Result((int)MenuFacebookAPI.FB_SEQ.LOGOUT));
			Assert.False(fb.IsLogin());
			Assert.Null(player.FacebookId);
		}
	}
}
