/*
 * Drives three menu features through MenuScreenTest's Start and checks both the stub server's
 * Player and the client's SaveData after each action. The present box is tested by receiving one
 * present and then all of them. It is tested again with 200 extra coin presents that push it over
 * its limit. Missions are either claimed or followed to their stage. The exchange is opened from
 * the diver tab, and MostOf reads the largest count its popup allows. Every tap waits through
 * UntilShown or Until for the screen it needs.
 */
using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The present box (the home's button), the missions (the header's) and the point exchange (the diver tab's), as the host opens them.</summary>
	public class BoxesTests : MenuScreenTest
	{
		[Fact]
		public void OnePresentThenAllAreReceivedIntoTheSaveData()
		{
			Start();
			// The counts are taken before any tap, so the later asserts are relative to them. The
			// first present is worth 500 coins.
			int coins = SaveData.Data.Money, presents = Player.Presents.Count;
			Tap("btn_present");
			UntilShown("present_list(Clone)");
			Assert.Equal("Login bonus day 1", Text("present_list(Clone)/name_item_txt"));

			Tap("present_list(Clone)");
			UntilShown("common_popup_1btn(Clone)");
			Assert.Equal("已領取禮物。", Text("common_popup_1btn(Clone)/pos/txt"));
			Assert.Equal(presents - 1, Player.Presents.Count);
			Assert.Equal(coins + 500, SaveData.Data.Money);
			Tap("btn_ok");
			Until(() => GameObject.Find("common_popup_1btn(Clone)") == null);

			// the welcome presents: coins, a diver, two items, a custom skill and gems
			Tap("btn_receive_all");
			UntilShown("common_popup_1btn(Clone)");
			Assert.Equal("已領取全部禮物。", Text("common_popup_1btn(Clone)/pos/txt"));
			Assert.Empty(Player.Presents);
			Assert.Equal("0", Text("present_limit_top/value"));
			// The first present gave 500 and the rest 1000 more, which makes 1500 over the
			// starting coins.
			Assert.Equal(coins + 1500, SaveData.Data.Money);
			Assert.Contains(SaveData.Data.diverList, x => x.DiverID == 7);
			Assert.Equal(2, SaveData.FindItem(2).ItemNum);
			Assert.Null(GameObject.Find("present_list(Clone)"));
		}

		[Fact]
		public void ReceivingAllBeyondTheBoxsLimitAsksFirst()
		{
			// Ids from 900000 upward keep the 200 added coin presents distinct. With the six
			// presents the player already holds, the box has 206, the number the popup's text must
			// state.
			Start(p => p.Presents.AddRange(Enumerable.Range(0, 200).Select(i => new GameServer.Present { Id = 900000 + i, Category = GameServer.CatCoin, Amount = 1, Subject = "Coin" })));
			Tap("btn_present");
			UntilShown("present_list(Clone)");
			Tap("btn_receive_all");
			UntilShown("common_popup_2btn(Clone)");
			Assert.Equal("您有 206 個禮物，超過可持有的數量。仍要領取嗎？", Text("common_popup_2btn(Clone)/pos/txt"));

			// no: nothing received; yes: all
			Tap("btn_no");
			Until(() => GameObject.Find("common_popup_2btn(Clone)") == null);
			Assert.Equal(206, Player.Presents.Count);
			Engine.Run(35);
			Tap("btn_receive_all");
			UntilShown("common_popup_2btn(Clone)");
			Tap("btn_yes");
			UntilShown("common_popup_1btn(Clone)");
			Assert.Empty(Player.Presents);
		}

		[Fact]
		public void ACompletedMissionsRewardIsClaimedAndAnUnfinishedOneLeadsToItsStage()
		{
			Start();
			Assert.True(Scenes.Call("HeaderRoot.OnClickButtonMission"));
			UntilShown("prefabMissionItem(Clone)");
			Assert.Equal("Clear stage 1", Text("prefabMissionItem(Clone)/labelMissionTitle"));

			// Opening the first, completed mission's detail claims it, so its reward appears as
			// exactly one present whose subject is the mission's title.
			Call("MenuMission.OpenPopup", "prefabMissionItem(Clone)#1");
			UntilShown("mission_detail(Clone)");
			Assert.Single(Player.Presents, x => x.Subject == "Clear stage 1");
			Tap("mission_detail(Clone)/buttonBack");
			Until(() => GameObject.Find("mission_detail(Clone)") == null);

			// the limited (daily) list: today's login is done, stage 4 is not
			Call("MenuMission.OnClick_ChangeMissionMode");
			Until(() => Text("prefabMissionItem(Clone)/labelMissionTitle") == "Log in today");
			Engine.Run(35);
			Call("MenuMission.OpenPopup", "prefabMissionItem(Clone)#1");
			UntilShown("mission_detail(Clone)");
			Assert.Single(Player.Presents, x => x.Subject == "Log in today");
			Tap("mission_detail(Clone)/buttonBack");
			Until(() => GameObject.Find("mission_detail(Clone)") == null);

			// Only the requests after this count are checked, so the earlier claims do not count
			// against the unfinished mission.
			int requests = Servers.Game.Requests.Count;
			Call("MenuMission.OpenPopup", "prefabMissionItem(Clone)#2");
			UntilShown("mission_detail(Clone)");
			Assert.Equal("Clear stage 4 today", Text("mission_detail(Clone)/labelMissionTitle"));
			Assert.DoesNotContain(Servers.Game.Requests.Skip(requests), r => r.Path.StartsWith("/user/mission/acquire/"));
			// Closing an unfinished mission's detail moves the menu to the map select with that
			// mission's stage, 4, selected.
			Call("PopupMissionDetail.OnClick_Close");
			Until(() => Menu.MenuSubRoot.Tab == (int)SUB_MENU.MAP_SELECT && !Menu.MenuSubRoot.IsMoveMenu());
			Assert.Equal(4, SaveData.Data.selectStageNo);
		}

		/// <summary>The exchange's offers, from the diver tab.</summary>
		static void OpenExchange()
		{
			// The diver tab holds the exchange entry, and tapping its pos child opens the list of
			// offers.
			Assert.True(Scenes.Call("FooterRoot.OnClickTabDiver"));
			UntilShown("menu_exchange_items(Clone)/pos");
			Tap("menu_exchange_items(Clone)/pos");
			UntilShown("_exItemObject(Clone)");
		}

		/// <summary>The popup's count after pressing plus until it stops.</summary>
		static string MostOf(int row)
		{
			// Opens the exchange popup for the given row; the row number picks the nth offer
			// object.
			Call("ExchangeItem.onConfirm", "_exItemObject(Clone)#" + row);
			// Twelve presses are more than either cap checked below, so the label ends at the most
			// the popup allows.
			for (int i = 0; i < 12; i++)
			{
				Call("PopupExchange.onButtonPlus");
			}
			return Text("_prefabPopup(Clone)/_lblCount");
		}

		[Fact]
		public void AnOfferIsBoughtWithPointsUpToWhatThePointsAndTheStockAllow()
		{
			Start();
			OpenExchange();
			Assert.Equal(new[] { "Light Diver", "AP Recovery", "5 gems" }, Object.FindObjectsOfType<ExchangeItem>().Select(x => x.transform.Find("_lblTitle").GetComponent<UILabel>().text));

			// 250 points: the diver (100) is left once, the gems (50) five times
			Assert.Equal("1個", MostOf(1));
			Call("PopupExchange.Hide");
			// The gems cost 50 each, so 250 / 50 = 5 uses the points exactly.
			Assert.Equal("5個", MostOf(3));
			int presents = Player.Presents.Count;
			// Confirming adds one present per unit bought, five here, and leaves 0 points on both
			// the server and the client.
			Call("PopupExchange.OnConfirm");
			UntilShown("common_popup_1btn(Clone)");
			Assert.Equal("已交換 5 gems。", Text("common_popup_1btn(Clone)/pos/txt"));
			Assert.Equal(presents + 5, Player.Presents.Count);
			Assert.Equal(0, Player.ExchangePoints);
			Assert.Equal(0, SaveData.Data.ExChangePoint);
			Tap("btn_ok");
			Until(() => GameObject.Find("common_popup_1btn(Clone)") == null);

			// no points left: the offer isn't opened
			Call("ExchangeItem.onConfirm", "_exItemObject(Clone)#1");
			UntilShown("common_popup_1btn(Clone)");
			Assert.Equal("交換點數不足。", Text("common_popup_1btn(Clone)/pos/txt"));
			Assert.Equal(presents + 5, Player.Presents.Count);
		}
	}
}
