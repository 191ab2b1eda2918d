using System;
using System.Linq;
using Facebook.Unity;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Friends, profiles, invite codes, user name and Facebook against the game-server stand-in.</summary>
	public class SocialTests : ServerTest
	{
		readonly GameServer.Player player;

		public SocialTests()
		{
			player = Login();
		}

		public override void Dispose()
		{
			FB.LogOut();
			base.Dispose();
		}

		/// <summary>
		/// The menu's sub root as scene MpMenu has it, on no screen yet (the screen switch is the
		/// shell's: Open puts a screen where it leaves it).
		/// </summary>
		MenuSubRoot Menu()
		{
			SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = -1;
			MenuSubRoot sub = Engine.CreateSceneObject("menu_sub_root").AddComponent<MenuSubRoot>();
			global::Menu.MenuSubRoot = sub;
			Run(() => MenuSubRoot.MPopup != null && !client.IsBusy());
			return sub;
		}

		/// <summary>Opens screen tab as MenuSubRoot.inMenu would leave it.</summary>
		static GameObject Open(MenuSubRoot sub, int tab, string prefab)
		{
			GameObject screen = NGUITools.AddChild(sub.gameObject, Resources.Load(prefab) as GameObject);
			sub.MenuList[tab] = screen;
			sub.Tab = tab;
			return screen;
		}

		/// <summary>Presses the button in the next frame's update, as NGUI's click would come.</summary>
		static void Tap(GameObject obj, string path)
		{
			ButtonObject button = obj.transform.Find(path).GetComponent<ButtonObject>();
			new GameObject("tap").AddComponent<Tapper>().Tap = () => button.callBack(0, button.callBackParam);
			Engine.Step();
		}

		/// <summary>Types text on the device keyboard that a tap on the field opens.</summary>
		static void Type(InputObject input, string text)
		{
			input.SendMessage("OnClick");
			Engine.Keyboard.text = text;
			Engine.Keyboard.active = false;
			Engine.Step();
		}

		class Tapper : MonoBehaviour
		{
			public Action Tap;

			void Update()
			{
				Tap();
				Destroy(gameObject);
			}
		}

		[Fact]
		public void AnAcceptedRequestJoinsTheFriendListInTheChosenOrder()
		{
			client.Request(ServerClient.SEQ.FRIEND_LIST);
			Run();
			Assert.Equal(new[] { "Aster" }, SaveData.Data.noticeList.Select(x => x.UserName));
			Assert.Equal(new[] { "Brio" }, SaveData.Data.friendList.Select(x => x.UserName));

			// 承認して一覧を取り直すと, 申請は消えてフレンドに入る
			client.Request(ServerClient.SEQ.FRIEND_ACCEPT, SaveData.Data.noticeList[0].FriendListID);
			client.Request(ServerClient.SEQ.FRIEND_LIST);
			Run();
			Assert.Empty(SaveData.Data.noticeList);
			Assert.Equal(new[] { "Aster", "Brio" }, SaveData.Data.friendList.Select(x => x.UserName));

			// ランク順は高い順: Brio (15) が Aster (10) より先. 並びは次に開くときのために残る
			System.Collections.Generic.List<int> order = new System.Collections.Generic.List<int>();
			MenuFriendSort.SortFriends(10, order, SaveData.Data.friendList);
			Assert.Equal(new[] { "Brio", "Aster" }, order.Select(i => SaveData.Data.friendList[i].UserName));
			Assert.Equal(10, SaveData.Data.FriendSortID);
		}

		[Fact]
		public void AnotherPlayersProfileIsReadThroughTheSearch()
		{
			GameServer.Player other = server.Players.Single(x => x.Name == "Cyan");
			client.Request(ServerClient.SEQ.PROFIE_SEARCH, other.UserId);
			Run();
			SCAPI_ProfileSearch._USER_DATA user = SCAPI_ProfileSearch.Data.USER_DATA;
			Assert.Equal("Cyan", user.user_name);
			Assert.Equal(other.Rank, user.rank);
			Assert.Equal(9, SCAPI_ProfileSearch.Data.USER_PARTY_DATA.diver3.diver_id);
			Assert.True(SCAPI_ProfileSearch.Data.IS_FRIEND_POSSIBLE);

			// 既にフレンドの相手には申請ボタンを出さない
			client.Request(ServerClient.SEQ.PROFIE_SEARCH, server.Players.Single(x => x.Name == "Brio").UserId);
			Run();
			Assert.False(SCAPI_ProfileSearch.Data.IS_FRIEND_POSSIBLE);
		}

		[Fact]
		public void AnInviteCodeIsTakenOnceAndRefusedTheSecondTime()
		{
			MenuSubRoot sub = Menu();
			GameObject screen = Open(sub, (int)SUB_MENU.MENU_INVITECODEINPUT, "menu/menu_option/option_invite_select");
			screen.AddComponent<MenuInviteCodeInputRoot>();
			InputObject input = null;
			Run(() => (input = screen.GetComponentsInChildren<InputObject>().FirstOrDefault()) != null);
			Transform entry = input.transform.parent.parent;
			GameServer.Player other = server.Players.Single(x => x.Name == "Cyan");

			for (int i = 0; i < 2; i++)
			{
				// 画面のボタン振動防止ウェイトのあと
				Engine.Run(40);
				input.InputString = other.InviteCode;
				Tap(entry.gameObject, "btn_ok");
				GameObject popup = null;
				Run(() => (popup = GameObject.Find("common_popup_1btn(Clone)")) != null && !client.IsBusy());
				Assert.Equal(i == 0 ? "邀請碼已登錄。" : "您已經登錄過邀請碼。",
					popup.transform.Find("pos/txt").GetComponent<UILabel>().text);
				Engine.Run(25);
				Tap(popup, "pos/btn_ok");
				Run(() => GameObject.Find("common_popup_1btn(Clone)") == null);
			}
			Assert.Equal(other.InviteCode, player.InvitedBy);
		}

		[Fact]
		public void ANameChangesAndAnEmptyNameIsRefusedBeforeSending()
		{
			MenuSubRoot sub = Menu();
			GameObject screen = Open(sub, (int)SUB_MENU.MENU_USERNAMECHANGE, "menu/menu_option/option_username_change");
			screen.AddComponent<MenuUserNameChangeRoot>();
			Engine.Run(40);
			InputObject input = screen.transform.Find("pos/input/input_txt").GetComponent<InputObject>();
			GameObject ok = screen.transform.Find("pos/btn_ok").gameObject;
			int requests = server.Requests.Count;

			// 空の名前は OK が出ず, 押しても送らない
			Type(input, "");
			Assert.False(ok.activeSelf);
			Tap(screen, "pos/btn_ok");
			Engine.Run(5);
			Assert.Equal(requests, server.Requests.Count);

			Type(input, "Rin");
			Assert.True(ok.activeSelf);
			Tap(screen, "pos/btn_ok");
			GameObject popup = null;
			Run(() => (popup = GameObject.Find("common_popup_1btn(Clone)")) != null && !client.IsBusy());
			Assert.Equal("Rin", player.Name);
			Assert.Equal("您的名稱已變更。", popup.transform.Find("pos/txt").GetComponent<UILabel>().text);
		}

		[Fact]
		public void FacebookLinksOnlyWhenLoggedInAndUnlinksOnLogout()
		{
			MenuFacebookAPI fb = SingletonMonoBehaviour<MenuFacebookAPI>.Instance;
			FB.Init();

			// 誰もログインしていない: ログインは断られ, アカウントはつながらない
			fb.Request((int)MenuFacebookAPI.FB_SEQ.LOGIN);
			Run(() => !fb.IsBusy());
			Assert.True(fb.IsError((int)MenuFacebookAPI.FB_SEQ.LOGIN));
			Assert.Equal("無法連線至臉書。", fb.GetErrorMessage((int)MenuFacebookAPI.FB_SEQ.LOGIN));
			Assert.DoesNotContain(server.Requests, r => r.Path.StartsWith("/user/facebook/"));
			Assert.Null(player.FacebookId);

			// テスト自身のログインのあと, その Facebook ID でつなぐ
			FB.TestLogIn("fb1001", "token1001");
			fb.Request((int)MenuFacebookAPI.FB_SEQ.LOGIN);
			Run(() => !fb.IsBusy());
			Assert.True(fb.IsLogin());
			client.FACEBOOK_ID = fb.GetMyUserID();
			client.Request(ServerClient.SEQ.FACEBOOK_LOGIN);
			Run();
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
