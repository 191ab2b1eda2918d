/*
 * Drives the friend, profile, invite code, name and Facebook screens through taps and scene-script
 * calls, then checks what the labels show against what the game server recorded and what the save
 * data holds. Each test starts from the returning player made in the constructor, and Dispose logs
 * Facebook out before the base teardown. Press and Call both run a fixed number of frames and then
 * fail on any exception the engine caught, so a fault shows at the step that caused it. Rows gives
 * the row names in hierarchy order, which the order checks rely on.
 */
using System.Linq;
using Facebook.Unity;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The friend tab, the profile popup, and the invite code, name and Facebook screens, opened as
	/// the host opens them, against the game-server stand-in's other players (Aster asks the returning
	/// player to be friends, Brio is a friend, Cyan a stranger; Dune and Echo ask too).
	/// </summary>
	public class SocialTests : LaunchTest
	{
		/// <summary>
		/// The player the launch plays as; tests check its server-side fields (name, presents,
		/// InvitedBy, FacebookId) after UI actions.
		/// </summary>
		readonly GameServer.Player player;

		public SocialTests()
		{
			// Made in the constructor, so the server already holds this player before any test
			// launches.
			player = Servers.ReturningPlayer();
		}

		public override void Dispose()
		{
			// FB is static, so logging out here keeps one test's Facebook login from reaching the
			// next test.
			FB.LogOut();
			base.Dispose();
		}

		GameServer.Player Other(string name)
		{
			// Single throws when no player, or more than one, has the name, so a misspelt name
			// fails the test at once.
			return Servers.Game.Players.Single(x => x.Name == name);
		}

		/// <summary>A tap (a name, a path, or the text a button shows), then the screen's answer.</summary>
		static void Press(string name, int frames = 60)
		{
			Tap(name);
			Engine.Run(frames);
			// Checked after every press, not only at the end, so an exception is tied to this tap.
			Assert.Empty(Engine.Exceptions);
		}

		/// <summary>A button bound to a public method of the scene's script, then the screen's answer.</summary>
		static void Call(string scriptDotMethod, int frames = 60)
		{
			// Scenes.Call returns false when the script or method is not found; the message names
			// which.
			Assert.True(Scenes.Call(scriptDotMethod), "no " + scriptDotMethod);
			Engine.Run(frames);
			Assert.Empty(Engine.Exceptions);
		}

		static void Type(string field, string text)
		{
			Tap(field);
			// The text is set before the keyboard is marked inactive, so the step that follows
			// sees a closed keyboard already holding the text.
			Engine.Keyboard.text = text;
			Engine.Keyboard.active = false;
			Engine.Step();
		}

		static string Text(string path)
		{
			GameObject go = GameObject.Find(path);
			// Null when nothing is at the path, which lets tests assert that a popup or label is
			// gone.
			return go == null ? null : go.GetComponent<UILabel>().text;
		}

		/// <summary>The names on the rows of the friend window, in their order.</summary>
		static string[] Rows(string window)
		{
			// The window must exist: a null from Find makes this throw. Each row's name is read
			// from its base/name/txt label.
			return GameObject.Find(window).GetComponentsInChildren<MenuCooperatorList>().Select(r => r.transform.Find("base/name/txt").GetComponent<UILabel>().text).ToArray();
		}

		void OpenFriends()
		{
			LaunchToMenu();
			// Runs 120 frames, twice the default, before any test reads the list.
			Call("FooterRoot.OnClickTabFriend", 120);
		}

		[Fact]
		public void RequestsAreAcceptedDeclinedAndTakenInBulkIntoTheFriendList()
		{
			OpenFriends();
			// Before any answer only Brio is a friend; Aster, Dune and Echo wait as requests.
			Assert.Equal(new[] { "Brio" }, Rows("friend_window_list(Clone)"));
			Call("MenuFriendRoot.OnClickTabNotice");
			Assert.Equal(new[] { "Aster", "Dune", "Echo" }, Rows("friend_window_notice(Clone)"));

			Press("btn_yes");
			Press("btn_no");
			// The first yes accepted Aster and the first no declined Dune, leaving only Echo.
			Assert.Equal(new[] { "Echo" }, Rows("friend_window_notice(Clone)"));
			// in bulk a row's button only marks it, the OK sends the marks
			Call("FriendNoticeBulkActions.StateToBulkActions", 5);
			Press("btn_yes", 5);
			// Echo is still listed after the yes because bulk mode only marked it.
			Assert.Equal(new[] { "Echo" }, Rows("friend_window_notice(Clone)"));
			Call("FriendNoticeBulkActions.BulkActionsOK");
			Assert.Empty(Rows("friend_window_notice(Clone)"));

			Call("MenuFriendRoot.OnClickTabList");
			// Aster and Echo were accepted and join Brio; Dune's refusal reached the server as a
			// decline request, and no notice is left in the save data.
			Assert.Equal(new[] { "Aster", "Brio", "Echo" }, Rows("friend_window_list(Clone)"));
			Assert.Contains(Servers.Game.Requests, r => r.Path.StartsWith("/friend/request/decline/"));
			Assert.Empty(SaveData.Data.noticeList);
		}

		[Fact]
		public void TheSortPopupsChoiceOrdersTheListAndIsKept()
		{
			OpenFriends();
			Call("MenuFriendRoot.OnClickTabNotice");
			// Accepting the first request (Aster) gives a list of two to sort.
			Press("btn_yes");
			Call("MenuFriendRoot.OnClickTabList");
			Assert.Equal("最新取得", Text("btn_sort/sort_txt"));
			Assert.Equal(new[] { "Aster", "Brio" }, Rows("friend_window_list(Clone)"));

			// rank order puts Brio (15) before Aster (10); the choice is the next opening's order
			Press("btn_sort", 30);
			Press("buttons11", 30);
			Press("buttons1");
			Assert.Equal("階級", Text("btn_sort/sort_txt"));
			// With the rank order chosen, the label changes and Brio moves first; FriendSortID 10
			// is what the save data keeps for that choice.
			Assert.Equal(new[] { "Brio", "Aster" }, Rows("friend_window_list(Clone)"));
			Assert.Equal(10, SaveData.Data.FriendSortID);
		}

		[Fact]
		public void AFriendIsRemovedOnlyAfterTheCheckSaysYes()
		{
			OpenFriends();
			Press("btn_lift");
			// The remove button opens a two-button check naming the friend.
			Assert.Equal("要將 Brio 從好友中刪除嗎？", Text("common_popup_2btn(Clone)/pos/txt"));
			Press("common_popup_2btn(Clone)/pos/btn_no");
			// No leaves the list as it was.
			Assert.Equal(new[] { "Brio" }, Rows("friend_window_list(Clone)"));

			Press("btn_lift");
			Press("common_popup_2btn(Clone)/pos/btn_yes");
			// Yes empties both the window and the saved friendList.
			Assert.Empty(Rows("friend_window_list(Clone)"));
			Assert.Empty(SaveData.Data.friendList);
		}

		[Fact]
		public void ASearchByPlayerIdSendsARequestFromTheFoundPlayersProfile()
		{
			OpenFriends();
			Call("MenuFriendRoot.OnClickTabInvite");
			Type("friend_window_invite(Clone)", "999");
			Press("btn_search");
			// An id no player has gives a one-button popup instead of a result row.
			Assert.Equal("找不到此 ID 的玩家。", Text("common_popup_1btn(Clone)/pos/txt"));
			Press("common_popup_1btn(Clone)/pos/btn_ok");

			GameServer.Player cyan = Other("Cyan");
			Type("friend_window_invite(Clone)", cyan.UserId.ToString());
			Press("btn_search");
			// Cyan's user id finds exactly one row, Cyan's.
			Assert.Equal(new[] { "Cyan" }, Rows("friend_window_invite(Clone)"));
			Press("diver_info(Clone)");
			Press("btnFriend", 30);
			// Yes on the check sends the request; 90 frames allow for the server's reply and the
			// popup that follows.
			Press("common_popup_2btn(Clone)/pos/btn_yes", 90);

			Assert.Equal("已送出好友申請。", Text("common_popup_1btn_small(Clone)/pos/txt"));
			// The request path ends with the found player's user id.
			Assert.Contains(Servers.Game.Requests, r => r.Path.StartsWith("/friend/request/create/") && r.Path.EndsWith("/" + cyan.UserId));
		}

		[Fact]
		public void AFriendsProfileShowsTheirPartyAndAttributeLeadersWithoutAFriendButton()
		{
			GameServer.Player brio = Other("Brio");
			// Set before launch so the profile reads the changed third attribute leader.
			brio.Leaders[2] = brio.Divers.Last().Id;
			OpenFriends();
			Press("diver_info(Clone)");

			Assert.Equal("Brio", Text("userNameUILabel"));
			Assert.Equal("階級 15", Text("userRankUILabel"));
			// Reads each diver's level label, in the grid's child order.
			string[] Levels(string grid) => GameObject.Find(grid).transform.Cast<Transform>().Select(d => d.Find("_body/_levelLabel").GetComponent<UILabel>().text).ToArray();
			// the party's fourth diver and the third leader are Brio's level-6 one
			Assert.Equal(new[] { "1", "1", "1", "6" }, Levels("diverTableUIGrid"));
			// Five attribute leaders; only the third, changed above, is the level-6 diver.
			Assert.Equal(new[] { "1", "1", "6", "1", "1" }, Levels("elementLeaderDiversTableUIGrid"));
			// A friend's profile has no friend button.
			Assert.Null(GameObject.Find("btnFriend"));
		}

		[Fact]
		public void AnotherPlayersInviteCodeIsTakenOnceAndRefusedTheSecondTime()
		{
			GameServer.Player aster = Other("Aster");
			// keepNotices leaves the notices page open after launch; the wait is until the web
			// view exists and the popup has stopped moving, up to 600 frames.
			LaunchToMenu(keepNotices: true);
			Assert.True(Engine.RunUntil(() => GameObject.Find("webview(Clone)") != null && !MenuSubRoot.MPopup.IsMove(), 600));
			// the notices' page links to the invite code screen
			Scenes.Link("action=50");
			Assert.True(Engine.RunUntil(() => GameObject.Find("option_invite_01(Clone)") != null, 300));
			Engine.Run(40);
			// The screen shows the reward before a code is entered.
			Assert.Equal("10 gems", Text("option_invite_02(Clone)/info_item_txt"));

			Type("input_txt", aster.InviteCode);
			Press("option_invite_01(Clone)/btn_ok");
			Assert.Equal("邀請碼已登錄。", Text("common_popup_1btn(Clone)/pos/txt"));
			Assert.Equal(aster.InviteCode, player.InvitedBy);
			// Registering the code sets InvitedBy on the server and gives the player a present of
			// 10.
			Assert.Contains(player.Presents, x => x.Subject == "Invitation" && x.Amount == 10);
			Press("common_popup_1btn(Clone)/pos/btn_ok", 30);

			Press("option_invite_01(Clone)/btn_ok");
			Assert.Equal("您已經登錄過邀請碼。", Text("common_popup_1btn(Clone)/pos/txt"));
			// The second try is refused and adds no second Invitation present.
			Assert.Single(player.Presents, x => x.Subject == "Invitation");
		}

		void OpenMenu(params string[] entries)
		{
			LaunchToMenu();
			// Each entry is the text a menu button shows, pressed in order.
			Call("HeaderRoot.OnClickButtonMenu");
			foreach (string entry in entries)
			{
				Press(entry);
			}
		}

		[Fact]
		public void ANewNameShowsInTheHeaderAndAnEmptyOneIsNeverSent()
		{
			OpenMenu("玩家資訊", "玩家名稱");
			// With the name field empty the OK button does not exist.
			Assert.Null(GameObject.Find("option_username_change(Clone)/pos/btn_ok"));

			Type("input_txt", "Rin");
			Press("option_username_change(Clone)/pos/btn_ok");
			Assert.Equal("您的名稱已變更。", Text("common_popup_1btn(Clone)/pos/txt"));
			// The server and the header's nameLabel both take the new name.
			Assert.Equal("Rin", player.Name);
			Assert.Equal("Rin", Text("nameLabel"));
			Press("common_popup_1btn(Clone)/pos/btn_ok", 30);

			// an empty name keeps the OK hidden
			int requests = Servers.Game.Requests.Count;
			Type("input_txt", "");
			Assert.Null(GameObject.Find("option_username_change(Clone)/pos/btn_ok"));
			Engine.Run(30);
			// Comparing the request count before and after shows that nothing was sent for the
			// empty name.
			Assert.Equal(requests, Servers.Game.Requests.Count);
			Assert.Equal("Rin", player.Name);
		}

		[Fact]
		public void TheFacebookScreensLoginAnswersNotLoggedInWithoutLinkingTheAccount()
		{
			OpenMenu("其他", "臉書");
			// Not logged in, the button offers a login.
			Assert.Equal("登入", Text("option_facebook(Clone)/pos/btn_ok/ok_txt"));

			Press("option_facebook(Clone)/pos/btn_ok");
			// With no test login set up the login fails, and the screen shows an error popup and
			// sends nothing to /user/facebook/.
			Assert.Equal("無法連線至臉書。", Text("common_popup_1btn(Clone)/pos/txt"));
			Assert.False(FB.IsLoggedIn);
			Assert.DoesNotContain(Servers.Game.Requests, r => r.Path.StartsWith("/user/facebook/"));
		}

		[Fact]
		public void AFacebookLoginLinksTheAccountAndTheLogoutUnlinksIt()
		{
			OpenMenu("其他", "臉書");
			// The test login is set before the press, so the screen's login finds this id, token
			// and name.
			FB.TestLogIn("fb1001", "token1001", "Rin F");

			// MenuFacebookAPI's login: the profile, then FACEBOOK_LOGIN
			Press("option_facebook(Clone)/pos/btn_ok", 120);
			// The server links the account under the Facebook id from the login.
			Assert.Contains(Servers.Game.Requests, r => r.Path.StartsWith("/user/facebook/login/") && r.Path.EndsWith("/fb1001"));
			Assert.Equal("fb1001", player.FacebookId);
			Assert.Equal("登出", Text("option_facebook(Clone)/pos/btn_ok/ok_txt"));
			Assert.Equal("Rin F", Text("option_facebook(Clone)/pos/main/account"));

			Press("option_facebook(Clone)/pos/btn_ok", 120);
			// The second press, now a logout, clears the server's link and the button offers a
			// login again.
			Assert.Null(player.FacebookId);
			Assert.Equal("登入", Text("option_facebook(Clone)/pos/btn_ok/ok_txt"));
		}
	}
}
