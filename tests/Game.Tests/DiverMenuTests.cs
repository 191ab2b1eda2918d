using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The diver tab's screens as the host opens them: power-up, evolve, party formation with the
	/// diver list's sort and filter, the diver box with a profile's custom skill and selling, and the menu's gallery.
	/// </summary>
	public class DiverMenuTests : LaunchTest
	{
		GameServer.Player player;

		/// <summary>A returning player (three party divers, two training divers and a red one at its max level) on the diver tab.</summary>
		void ToDiverTab(System.Action<GameServer.Player> before = null)
		{
			player = Servers.ReturningPlayer();
			before?.Invoke(player);
			LaunchToMenu();
			Assert.True(Scenes.Call("FooterRoot.OnClickTabDiver"));
			Settle("menu_diver_root(Clone)");
		}

		/// <summary>Waits until the screen holding that object is up and the menu and the server are idle.</summary>
		static void Settle(string name)
		{
			Assert.True(Engine.RunUntil(() => GameObject.Find(name) != null && !Menu.MenuSubRoot.IsMoveMenu() && !Client.IsBusy(), 900), "no " + name);
			Engine.Step();
		}

		static string Label(string path)
		{
			return GameObject.Find(path).GetComponent<UILabel>().text;
		}

		/// <summary>The shown line (level, number, kind) of each face icon of the list.</summary>
		static string[] Icons(string list)
		{
			return GameObject.Find(list).GetComponentsInChildren<MenuFaceIcon>()
				.Select(i => i.GetComponentsInChildren<UILabel>().Where(l => l.name == "infoLabel").Select(l => l.text).FirstOrDefault() ?? "").ToArray();
		}

		bool Sent(string path)
		{
			return Servers.Game.Requests.Any(r => r.Path.StartsWith(path));
		}

		[Fact]
		public void APowerUpTakesTheChosenMaterialsAndRaisesTheBase()
		{
			ToDiverTab();
			Tap("menu_party_powerup(Clone)/pos");
			Settle("diver_select(Clone)");
			Tap("faceicon_for_list_v2(Clone)#2");
			Settle("powerup_check(Clone)");
			Assert.Equal("350", Label("base_select_window/hp_value"));

			// the check with no material chosen does nothing
			Tap("powerup_check(Clone)/btn_ok");
			Engine.Run(30);
			Assert.NotNull(GameObject.Find("powerup_check(Clone)/faceicon_pos"));
			Assert.False(Sent("/diver/reinforce/"));

			Tap("faceicon_connect_1");
			Settle("powerup_material_select(Clone)");
			Tap("faceicon_for_list_v2(Clone)#2");
			Tap("faceicon_for_list_v2(Clone)#3");
			Assert.Equal("200", Label("compose_info/money/money_value"));
			Tap("powerup_material_select(Clone)/btn_ok");
			Settle("powerup_check(Clone)");
			// a power-up the server refuses plays nothing and stays on the check
			Servers.Game.FailNext("/diver/reinforce/");
			Tap("powerup_check(Clone)/btn_ok");
			Assert.True(Engine.RunUntil(() => GameObject.Find("prefabErrorPopup(Clone)") != null, 300));
			Tap("prefabErrorPopup(Clone)/pos/btn_ok");
			Engine.Run(120);
			Assert.Null(GameObject.Find("prd_synthesis(Clone)"));
			Tap("powerup_check(Clone)/btn_ok");
			Assert.True(Engine.RunUntil(() => GameObject.Find("prd_synthesis(Clone)") != null, 300));
			Engine.Run(500);
			Assert.Equal("3", Label("prd_synthesis(Clone)/prd_success/exp_gauge/LV/lv_count_label"));
			Input.Press(320, 568);
			Engine.Step();
			Input.Release();
			Settle("powerup_check(Clone)");

			Assert.Equal("3", Label("base_select_window/level"));
			Assert.Equal(3, player.Divers.Single(d => d.MasterId == 5).Level);
			Assert.DoesNotContain(player.Divers, d => d.MasterId == 10);
			Assert.Equal(4, SaveData.Data.diverList.Count(d => d.DiverID > 0));
			Assert.Equal(800, player.Coins);
			Assert.Equal(800, SaveData.Data.Money);
		}

		[Fact]
		public void APowerUpWithAMaterialOfTheBasesElementShowsTheSkillUpChanceAndTheBonus()
		{
			player = Servers.ReturningPlayer();
			Servers.Game.AddDiver(player, 9, 1);
			LaunchToMenu();
			Assert.True(Scenes.Call("FooterRoot.OnClickTabDiver"));
			Settle("menu_diver_root(Clone)");
			Tap("menu_party_powerup(Clone)/pos");
			Settle("diver_select(Clone)");
			// the crimson diver, and the red one at its max level as the material
			Tap("faceicon_for_list_v2(Clone)#1");
			Settle("powerup_check(Clone)");
			Assert.Equal("800", Label("base_select_window/hp_value"));
			Tap("faceicon_connect_1");
			Settle("powerup_material_select(Clone)");
			Tap("faceicon_for_list_v2(Clone)#5");
			Tap("powerup_material_select(Clone)/btn_ok");
			Settle("powerup_check(Clone)");
			Assert.Equal("20%", Label("skill_levelup_value"));
			Assert.Equal("極大成功！經驗值 x3", Label("set_bonus/bonus_A"));
			Assert.Null(GameObject.Find("set_bonus/bonus_B"));
		}

		[Fact]
		public void AnEvolveNeedsTheMaxLevelAndTurnsTheDiverIntoTheTablesNextForm()
		{
			ToDiverTab();
			int red = player.Divers.Last().Id;
			Tap("menu_party_evolve(Clone)/pos");
			Settle("diver_select(Clone)");

			// the party's red diver is below its max level: its check stays grey
			Tap("faceicon_for_list_v2(Clone)#4");
			Settle("evolve_check(Clone)");
			Assert.NotNull(GameObject.Find("btn_ok/btn_ok_mat_gray"));
			Tap("evolve_check(Clone)/btn_ok");
			Engine.Run(30);
			Assert.False(Sent("/diver/evolve/"));
			Tap("evolve_check(Clone)/btn_back");
			Settle("diver_select(Clone)");

			Tap("faceicon_for_list_v2(Clone)#1");
			Settle("evolve_check(Clone)");
			Assert.Null(GameObject.Find("btn_ok/btn_ok_mat_gray"));
			Tap("evolve_check(Clone)/btn_ok");
			Assert.True(Engine.RunUntil(() => GameObject.Find("diver_profile_window(Clone)") != null, 900));
			string evolved = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[1].name + "+";
			Assert.Equal(evolved, Label("diver_profile_window(Clone)/_diverName"));
			Engine.Run(200);
			Assert.True(Scenes.Call("DiverProfileWindow.closePopup"));
			Settle("diver_select(Clone)");

			Assert.Equal(2, player.Divers.Single(d => d.Id == red).MasterId);
			Assert.Equal(2, SaveData.GetDiverInfoDiverInventoryId(red).DiverID);
			Assert.Single(player.Divers, d => d.MasterId == 10);
			Assert.Equal(0, player.Coins);
		}

		[Fact]
		public void APartyDiverChosenFromTheSortedListIsSentAndShownAgain()
		{
			ToDiverTab();
			int red = player.Divers.Last().Id;
			Tap("menu_party_formation(Clone)/pos");
			Settle("formation_party_check(Clone)");
			Assert.Equal("970", Label("t_hp_value"));
			Tap("diver_info(Clone)#4");
			Settle("diver_select(Clone)");
			Assert.Equal(new[] { "Lv.10", "Lv.1", "Lv.1", "Lv.1", "強化素材", "強化素材" }, Icons("gridObject"));

			// red only, by level from the lowest
			Tap("_sortButton");
			Settle("popup_diver_sort(Clone)");
			Tap("_elementButtons/*#3");
			Tap("_sortButtons/*#4");
			Assert.True(Scenes.Call("MenuDiverSort.setAscending"));
			Assert.True(Scenes.Call("MenuDiverSort.onConfirm"));
			Settle("diver_select(Clone)");
			Assert.Equal(new[] { "Lv.1", "Lv.10" }, Icons("gridObject"));

			Tap("faceicon_for_list_v2(Clone)#2");
			Settle("formation_party_check(Clone)");
			Tap("formation_party_check(Clone)/btn_back");
			Settle("menu_diver_root(Clone)");
			Assert.True(Sent("/user/party/member/update/"));
			Assert.Equal(red, player.Parties[0][3]);

			Tap("menu_party_formation(Clone)/pos");
			Settle("formation_party_check(Clone)");
			Assert.Equal("10", Label("diver_04/diver_info(Clone)/_body/_levelLabel"));
			Assert.Equal("1405", Label("t_hp_value"));
		}

		[Fact]
		public void TheBoxSellsAFreeDiverForCoinsAndTheGalleryShowsTheSeenOnes()
		{
			// the red diver at over-dive 3, where its custom skill's slot opens, and a custom skill held
			ToDiverTab(p => { p.Divers.Last().Overlap = 3; p.CustomSkills.Add(new GameServer.CustomSkill { Id = 900, SkillId = 1 }); });
			Tap("menu_party_diverlist(Clone)/pos");
			Settle("diverlist(Clone)");
			Assert.Equal(6, Icons("container").Length);

			// its profile's slot takes the skill
			Tap("faceicon_for_list_v2(Clone)#1");
			Settle("diver_profile_window(Clone)");
			Tap("_csSkillObj");
			Assert.True(Scenes.Call("DiverProfileWindow.onClickCustomSkill"));
			Engine.Step();
			Tap("_prefabItem(Clone)");
			Assert.True(Scenes.Call("PopupConfirm.onClickOK"));
			Assert.True(Engine.RunUntil(() => GameObject.Find("_prefabPopup(Clone)") == null && !Client.IsBusy(), 300));
			Assert.Equal(SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary[1].skill_name, Label("_odSkillTitle"));
			Assert.Equal(900, player.Divers.Last().CustomSkillId);
			Assert.True(Scenes.Call("DiverProfileWindow.closePopup"));
			Settle("diverlist(Clone)");

			// a party diver is not taken for sale, a training diver is
			Tap("sell/btn_sell");
			Tap("faceicon_for_list_v2(Clone)#2");
			Assert.Equal("0/50", Label("sell_info/select/exp_value"));
			Tap("faceicon_for_list_v2(Clone)#5");
			Assert.Equal("500", Label("sell_info/money/money_value"));
			// a sale the server refuses keeps the diver here as well
			int held = SaveData.Data.diverList.Count;
			Servers.Game.FailNext("/user/diver/sell/");
			Tap("sell_info/btn_ok");
			Settle("common_popup_2btn(Clone)");
			Tap("pos/btn_yes");
			Assert.True(Engine.RunUntil(() => GameObject.Find("prefabErrorPopup(Clone)") != null, 300));
			Tap("prefabErrorPopup(Clone)/pos/btn_ok");
			Engine.Run(60);
			Assert.Equal(held, SaveData.Data.diverList.Count);
			Tap("sell_info/btn_ok");
			Settle("common_popup_2btn(Clone)");
			Tap("pos/btn_yes");
			Assert.True(Engine.RunUntil(() => Icons("container").Length == 5 && !Client.IsBusy(), 600));

			Assert.Equal(1500, player.Coins);
			Assert.Equal("1500", Label("lblHaveMoney"));
			Assert.Single(player.Divers, d => d.MasterId == 10);

			// 圖鑑, then its gallery: the divers seen have their numbers, the others an empty frame
			Assert.True(Scenes.Call("HeaderRoot.OnClickButtonMenu"));
			Settle("menu_option_select(Clone)");
			Tap("menu_option_list(Clone)#9");
			Engine.Run(60);
			Tap("menu_option_list(Clone)#1");
			Settle("option_gallery(Clone)");
			string[] gallery = Icons("option_gallery(Clone)/container");
			Assert.Equal(new[] { "No.001", "No.003", "No.005", "No.010" }, gallery.Where(t => t.StartsWith("No.")));
		}
	}
}
