using System;
using System.IO;
using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>ServerClient against the game-server stand-in, built as scene MpLogo has it.</summary>
	public class ServerClientTests : ServerTest
	{
		string[] Paths()
		{
			return server.Requests.Select(r => r.Path).ToArray();
		}

		void ClickErrorPopup()
		{
			// Single() fails unless exactly one button sits under the client, which is the error
			// popup's.
			client.GetComponentsInChildren<UIButton>().Single().SendMessage("OnClick");
			Engine.Step();
		}

		[Fact]
		public void StartMakesASessionThenATokenThenLogsInAndLoadsTheUser()
		{
			GameServer.Player player = Login();

			string[] paths = Paths();
			// The config call must come before the session is created. The token and the login
			// follow it directly, and the login path carries the session and token joined by @.
			int session = Array.FindIndex(paths, p => p.StartsWith("/session/create/"));
			Assert.True(Array.FindIndex(paths, p => p.StartsWith("/config/")) < session);
			Assert.Equal("/accessToken/create/" + client.SESSION_ID, paths[session + 1]);
			Assert.StartsWith("/user/login/" + client.SESSION_ID + "@" + client.ACCESS_TOKEN, paths[session + 2]);
			Assert.Equal(client.SESSION_ID, File.ReadAllText(client.SessionDataPath).Trim());
			Assert.Equal(1, SCAPI_Login.Data.LOGIN_COUNT.cons);
			Assert.Equal(player.Items.Sum(x => x.Amount), SaveData.Data.itemList.Sum(x => x.ItemNum));
			Assert.Equal(player.Presents.Count, SaveData.GetPresentInfoMax());
			Assert.Single(client.DownloadPatchFiles);
			Assert.False(client.IsBusyUI());

			// 引継ぎのあとのように: 保存したセッションでトークンから
			string token = client.ACCESS_TOKEN;
			client.StartSequence();
			Run();
			// There is still only one session request in total, yet the token is new.
			Assert.Single(Paths(), p => p.StartsWith("/session/create/"));
			Assert.NotEqual(token, client.ACCESS_TOKEN);
		}

		[Fact]
		public void ARefusedCallStopsTheQueueAndShowsTheCode()
		{
			Login();
			// Only the item list call fails, with code -9999; the presents list is queued behind
			// it.
			server.FailNext("/user/item/list/", -9999);
			client.Request(ServerClient.SEQ.USER_ITEM_LIST);
			client.Request(ServerClient.SEQ.PRESENTBOX_LIST);
			int requests = server.Requests.Count;

			Assert.True(Engine.RunUntil(() => client.IsPopupShow() && !client.GetComponentsInChildren<UIButton>().Length.Equals(0), 60));
			Assert.True(client.IsBusy());
			Assert.Contains(client.GetComponentsInChildren<UILabel>(), l => l.text == "伺服器錯誤（-9999）");
			ClickErrorPopup();

			Assert.False(client.IsBusy());
			Assert.True(client.IsError());
			// Only one request went out after the count was taken, so the queued presents list was
			// never sent once the call failed.
			Assert.Equal(requests + 1, server.Requests.Count);

			// セッション切れはタイトルからやり直す
			string loaded = null;
			// The scene loader only records the scene name, so the return to the title can be
			// checked without building it; it is reset to null at the end.
			Engine.SceneLoader = name => loaded = name;
			server.FailNext("/user/item/list/", GameServer.ResultBadSession);
			client.Request(ServerClient.SEQ.USER_ITEM_LIST);
			Assert.True(Engine.RunUntil(() => client.AppConnectError, 60));
			ClickErrorPopup();
			Assert.True(Engine.RunUntil(() => loaded != null, 60));
			Assert.Equal("MpTitle", loaded);
			Assert.False(client.AppConnectError);
			Engine.SceneLoader = null;
		}

		[Fact]
		public void ARegeneratedTokenIsUsedFromThenOnAndCallsMadeWhileBusyWait()
		{
			Login();
			string token = client.ACCESS_TOKEN;
			// The next reply carries a new token. The call made at 787 while the client is busy
			// waits, so the item list uses the old token and the presents list uses the new one.
			server.RegenerateTokenOnNextReply = true;

			client.Request(ServerClient.SEQ.USER_ITEM_LIST);
			Assert.True(client.IsBusy());
			client.Request(ServerClient.SEQ.PRESENTBOX_LIST);
			Run();

			Assert.NotEqual(token, client.ACCESS_TOKEN);
			Assert.False(client.IsError());
			string[] paths = Paths();
			Assert.StartsWith("/user/item/list/" + client.SESSION_ID + "@" + token, paths[paths.Length - 2]);
			Assert.StartsWith("/user/presentbox/list/" + client.SESSION_ID + "@" + client.ACCESS_TOKEN, paths[paths.Length - 1]);
		}

		[Fact]
		public void TheEventScreensRepliesHandOnARegeneratedToken()
		{
			Login();
			// Each event call is made with argument 1 and must hand on the regenerated token;
			// otherwise the item list that follows would fail.
			foreach (ServerClient.SEQ seq in new[] { ServerClient.SEQ.SPECIAL_TOP_ENTRANCE, ServerClient.SEQ.SPECIAL_WEEK_LEVEL_GET })
			{
				string token = client.ACCESS_TOKEN;
				server.RegenerateTokenOnNextReply = true;
				client.Request(seq, 1);
				Run();
				Assert.NotEqual(token, client.ACCESS_TOKEN);
				client.Request(ServerClient.SEQ.USER_ITEM_LIST);
				Run();
				Assert.False(client.IsError());
			}
		}
	}
}
