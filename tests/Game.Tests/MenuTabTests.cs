using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The header's menu button and the screens of its options tree, as the host opens them.</summary>
	public class MenuTabTests : MenuScreenTest
	{
		// the places of the entries in the tree's lists
		const int PlayerInfo = 3, Campaign = 4, Option = 8, Transfer = 11, Items = 3, LoginBonus = 4;

		[Fact]
		public void AnOptionChangedIsKeptInTheSaveFileAndTheItemListIsTheServers()
		{
			Start();
			bool hidden = SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);
			OpenMenu(Option);
			UntilShown("option_option(Clone)");
			Call("MenuOption.OnButtonATB");
			Tap("option_option(Clone)/btn_back");

			// the app sent to the background writes the save file
			Engine.ApplicationPause(true);
			Engine.ApplicationPause(false);
			SaveData.Data = new SaveData.GameData();
			SaveData.Load();
			Assert.Equal(!hidden, SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB));

			OpenMenu(PlayerInfo, Items);
			UntilShown("option_itemlist_list(Clone)");
			Assert.Equal(new[] { "夢石", "AP Recovery" }, Rows("option_itemlist_list(Clone)", "name_item_txt"));
			Assert.Equal(new[] { "x50", "x1" }, Rows("option_itemlist_list(Clone)", "unit_value"));
		}

		[Fact]
		public void TheVolumesSetOnTheOptionScreenAreWhatTheSoundsPlayAt()
		{
			Start();
			OpenMenu(Option);
			UntilShown("option_option(Clone)");
			// a slider's middle is the saved 100 %: a quarter of the music's is half the volume, the effects' start is none
			GameObject.Find("option_option(Clone)/pos/music/volume_slider/Slider").GetComponent<UISlider>().value = 0.25f;
			GameObject.Find("option_option(Clone)/pos/fx/volume_slider/Slider").GetComponent<UISlider>().value = 0f;
			Engine.Run(2);
			AudioSource[] sources = SingletonMonoBehaviour<SoundManager>.Instance.GetComponents<AudioSource>();
			Assert.Equal(0.5f, sources[0].volume, 3);
			Tap("option_option(Clone)/btn_back");
			Assert.Equal(0f, sources[1].volume);
		}

		[Fact]
		public void TheLoginBonusListShowsTheDaysAndTomorrowsRewardAndTheCycleStartsAgainAfterItsLastDay()
		{
			// the cycle's last day (yesterday the 17th): its popup at the login, then the list, whose tomorrow is the first day again
			Start(p => { p.LoginCons = p.LoginAccu = 17; p.LastLoginDay = p.CreatedAt / (24L * 3600 * 1000) - 1; });
			OpenMenu(PlayerInfo, LoginBonus);
			UntilShown("menu_login_bonus(Clone)");
			Assert.Equal("累計登入：18 天（連續 18 天）", Text("m_totalLoginLabel"));
			Assert.Equal("Day 1", Text("m_tomorrowItemLabel"));

			// back to the options tree, where it was opened
			Call("MenuLoginBonusConfrimation.BackCallback");
			UntilShown("menu_option_select(Clone)");
			Assert.Equal((int)SUB_MENU.MENU_SELECT, Menu.MenuSubRoot.Tab);
			Assert.Equal("玩家資訊", Text("menu_option_select(Clone)/title/title_txt"));

			// the next day, the 19th in a row, starts the cycle again with its popup at the login
			Servers.Game.AdvanceTime(System.TimeSpan.FromDays(1));
			LaunchToLoginBonus();
			Until(() => GameObject.Find("login_popup(Clone)") != null);
			Assert.Equal("Day 1", Text("login_popup(Clone)/pos/item_txt"));
		}

		[Fact]
		public void ASerialCodeTheServerKnowsGivesItsRewardAndAnEmptyOrUnknownOneIsRefused()
		{
			Start();
			OpenMenu(Campaign);
			UntilShown("option_campaign_list(Clone)");
			Assert.Equal("Campaign 1", Text("option_campaign_list(Clone)/title"));
			// the code goes in the encrypted post
			int sent = Servers.Game.Requests.Count(r => r.Path.StartsWith("/enc"));

			foreach (string code in new[] { "", "NOSUCHCODE", "serial0003" })
			{
				Type("input_txt", code);
				Tap("option_campaign_list(Clone)/btn_ok");
				UntilShown("common_popup_1btn(Clone)");
				Assert.Equal(code == "serial0003" ? "獎勵已發送至禮物箱。" : "此序號無效。", Text("common_popup_1btn(Clone)/pos/txt"));
				Tap("common_popup_1btn(Clone)/pos/btn_ok");
				Until(() => GameObject.Find("common_popup_1btn(Clone)") == null);
			}
			// the empty code is refused before it is sent
			Assert.Equal(sent + 2, Servers.Game.Requests.Count(r => r.Path.StartsWith("/enc")));
			Assert.Single(Player.Presents, x => x.Subject == "Serial code");
		}

		[Fact]
		public void TheTransferScreenIssuesACodeWithThePassword()
		{
			Start();
			OpenMenu(Transfer);
			UntilShown("option_transfer(Clone)");
			Type("input_txt", "pass1234");
			// a refused request shows no code, and the screen takes the input again
			Servers.Game.FailNext("/user/transfer/update/password/", -9000);
			Tap("option_transfer(Clone)/pos/btn_ok");
			Until(() => GameObject.Find("prefabErrorPopup(Clone)") != null);
			Tap("prefabErrorPopup(Clone)/pos/btn_ok");
			UntilShown("common_popup_1btn(Clone)");
			Assert.Null(GameObject.Find("option_transfer_popup(Clone)"));
			Tap("common_popup_1btn(Clone)/pos/btn_ok");
			Engine.Run(60);
			Tap("option_transfer(Clone)/pos/btn_ok");
			UntilShown("option_transfer_popup(Clone)");
			Assert.Equal(Player.TransferCode, Text("option_transfer_popup(Clone)/pos/code/input_txt"));
			Assert.Equal("pass1234", Player.TransferPassword);
			Assert.Equal("pass1234", Text("option_transfer_popup(Clone)/pos/password/input_txt"));
		}
	}
}
