using System.Linq;
using EvtaFen.ClientSettings;
using Gallerex.GALLANO;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Gacha, item shop and premium currency opened as the host does: the footer's gacha and shop
	/// tabs and the header's DC button, against the game-server and billing stand-ins.
	/// </summary>
	public class ShopTests : LaunchTest
	{
		public ShopTests()
		{
			// a new process: no DC shop of an earlier test left listening to the SDK's purchases
			GallerexEventManager.purchaseSuccessEvent = null;
			GallerexEventManager.purchaseCancelEvent = null;
			GallerexEventManager.purchaseErrorEvent = null;
		}

		/// <summary>Taps the object once it is there and the screen has settled.</summary>
		static void TapShown(string name)
		{
			Assert.True(Engine.RunUntil(() => !Menu.MenuSubRoot.IsMoveMenu() && !Client.IsBusy() && GameObject.Find(name) != null, 600), "no " + name);
			Engine.Run(40);
			Tap(name);
		}

		/// <summary>Whether the label at path comes to show text.</summary>
		static bool Shows(string path, string text)
		{
			return Engine.RunUntil(() => GameObject.Find(path) != null && GameObject.Find(path).GetComponent<UILabel>().text == text, 600);
		}

		static string Message(string key)
		{
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu", key);
		}

		GameServer.Player ToMenu()
		{
			GameServer.Player player = Servers.ReturningPlayer();
			LaunchToMenu();
			return player;
		}

		[Fact]
		public void AGachaDrawPlaysItsScreensAndPutsTheDrawnDiverInTheBox()
		{
			GameServer.Player player = ToMenu();
			Assert.True(Scenes.Call("FooterRoot.OnClickTabGacha"));
			Assert.True(Shows("1/lblName", "Normal"));
			Assert.True(Shows("3/lblName", "Daily"));
			// the rare draw, paid from the balance asked at the start
			Assert.True(Shows("dc_value/txt/dc_value", "50"));
			TapShown("2/btnOnce");
			TapShown("check_popup/btn_ok");
			TapShown("prd_gacha_01(Clone)");
			TapShown("result_get_diver(Clone)");
			// a new diver's profile, closed
			Assert.True(Engine.RunUntil(() => GameObject.Find("diver_profile_window(Clone)") != null, 600));
			Engine.Run(40);
			Assert.True(Scenes.Call("DiverProfileWindow.closePopup"));
			Assert.True(Engine.RunUntil(() => GameObject.Find("menu_gacha_select2(Clone)") != null && !Client.IsBusy(), 600));

			Assert.Empty(Engine.Exceptions);
			SCAPI_Gacha._GET_DIVER_INFOS drawn = Assert.Single(SCAPI_Gacha.Data.GET_DIVER_INFOS);
			Assert.Contains(SaveData.Data.diverList, d => d.InventoryDID == drawn.id && d.DiverID == drawn.diver_id);
			Assert.Equal(45, player.Gems);
			Assert.True(Shows("dc_value/txt/dc_value", "45"));
			// the banners and the drawn diver's picture, downloaded from the stand-in
			WebFileManager files = SingletonMonoBehaviour<WebFileManager>.Instance;
			Assert.NotNull(files.LoadTexture("gacha_1.png", WebFileManager.TYPE.BANNER));
			Assert.NotNull(files.LoadTexture(string.Format("chB_{0:D4}.png", RootController.Instance.diverData.DiverSets[drawn.diver_id].image_id), WebFileManager.TYPE.DIVER));
		}

		[Fact]
		public void TheTutorialGachaEventAsksTheFirstNameThenTheHomesTutorialDrawEndsTheTutorial()
		{
			GameServer.Player player = Servers.ReturningPlayer();
			player.TutorialFlag = 0;
			LaunchToTitle();
			Tap("btn_start");
			Assert.True(Engine.RunUntil(() => GameObject.Find("btn_ok") != null, 900));
			Tap("btn_ok");
			RunTo("MpEvent");
			// the naming window's prefab holds UserName beside its EventObject
			Assert.True(Engine.RunUntil(() => GameObject.Find("user_name(Clone)") != null, 60));
			Engine.Step();
			Tap("input_txt");
			Engine.Keyboard.text = "Nemo";
			Engine.Keyboard.active = false;
			Engine.Step();
			Tap("btn_ok");
			Assert.True(Engine.RunUntil(() => SingletonMonoBehaviour<EventManager>.Instance.IsActive(), 300));
			Tap("EventManager");
			RunTo("MpMenu", 60);
			Assert.Equal("Nemo", player.Name);
			Assert.Equal("Nemo", SaveData.Data.UserName);
			Assert.True(Engine.RunUntil(() => GameObject.Find("webview(Clone)") != null && !MenuSubRoot.MPopup.IsMove(), 600));
			Scenes.Link("action=-1");

			TapShown("banner_list(Clone)");
			TapShown("4001/btnOnce");
			TapShown("prd_gacha_01(Clone)");
			TapShown("result_get_diver(Clone)");
			Engine.Run(300);
			Assert.True(Engine.RunUntil(() => !Client.IsBusy(), 600));
			// the draw's USER_PROFILE keeps the tutorial ended, so the footer's tabs answer
			Assert.Equal(1, player.TutorialFlag);
			Assert.True(SaveData.Data.bTutorialGacha);
			Assert.True(Scenes.Call("FooterRoot.OnClickTabQuest"));
			Assert.True(Engine.RunUntil(() => GameObject.Find("StageSelectRoot(Clone)") != null, 600));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheDailyDrawASecondTimeGetsTheListUpdatePopupAndGoesHome()
		{
			GameServer.Player player = ToMenu();
			Assert.True(Scenes.Call("FooterRoot.OnClickTabGacha"));
			Assert.True(Shows("3/lblName", "Daily"));
			// drawn today already, after the list on the screen was read
			player.GachaPlays[3] = 1;
			int divers = player.Divers.Count;
			TapShown("3/btnOnce");
			TapShown("check_popup/btn_ok");

			Assert.True(Shows("common_popup_1btn(Clone)/pos/title_txt", Message("gr_update_list_title")));
			TapShown("common_popup_1btn(Clone)/pos/btn_ok");
			Assert.True(Engine.RunUntil(() => GameObject.Find("home_root(Clone)") != null, 600));
			Assert.Empty(Engine.Exceptions);
			Assert.Equal(divers, player.Divers.Count);
		}

		[Fact]
		public void StaminaBoughtWithGemsFillsTheHeaderAndWhenFullTheShopRefuses()
		{
			GameServer.Player player = ToMenu();
			Assert.True(Scenes.Call("FooterRoot.OnClickTabShop"));
			Assert.True(Engine.RunUntil(() => GameObject.Find("menu_shop_select(Clone)") != null, 600));
			Assert.True(Shows("apNumLabel", "7/10"));
			TapShown("Table/shop_item(Clone)");
			TapShown("common_popup_2btn(Clone)/pos/btn_yes");

			Assert.True(Shows("common_popup_1btn_small(Clone)/pos/title_txt", Message("sr_recovery_ap_title")));
			Assert.True(Shows("apNumLabel", "10/10"));
			Assert.True(Shows("dcLabel", "45"));
			Assert.Equal(player.ApMax, player.Ap);

			TapShown("common_popup_1btn_small(Clone)/pos/btn_ok");
			// the list the purchase refreshed is built again on the way back from the DC shop
			TapShown("Table/shop_list_01(Clone)");
			TapShown("dc_shop_select(Clone)/title/btn_back");
			TapShown("Table/shop_item(Clone)");
			TapShown("common_popup_2btn(Clone)/pos/btn_yes");
			Assert.True(Shows("common_popup_1btn(Clone)/pos/title_txt", Message("sr_error_ap_full_title")));
			Assert.Empty(Engine.Exceptions);
			Assert.Equal(45, player.Gems);
		}

		[Fact]
		public void AShopListTheServerRefusesEndsInTheShopsErrorPopup()
		{
			ToMenu();
			Servers.Game.FailNext("/game/shop/list/get/");
			Assert.True(Scenes.Call("FooterRoot.OnClickTabShop"));
			Assert.True(Engine.RunUntil(() => GameObject.Find("prefabErrorPopup(Clone)") != null, 600));
			Tap("prefabErrorPopup(Clone)/pos/btn_ok");
			TapShown("common_popup_1btn(Clone)/pos/btn_ok");
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void WithoutGemsTheShopOffersTheDcShop()
		{
			Servers.ReturningPlayer().FreeGems = 0;
			LaunchToMenu();
			Assert.True(Scenes.Call("FooterRoot.OnClickTabShop"));
			TapShown("Table/shop_item(Clone)");
			TapShown("common_popup_2btn(Clone)/pos/btn_yes");

			Assert.True(Shows("common_popup_2btn(Clone)/pos/title_txt", Message("sr_error_short_drop_title")));
			TapShown("common_popup_2btn(Clone)/pos/btn_yes");
			Assert.True(Shows("friend_value/txt/friend_value", "0"));
			Assert.Empty(Engine.Exceptions);
			Assert.DoesNotContain(Servers.Game.Requests, r => r.Path.StartsWith("/game/shop/purchase/"));
		}

		[Fact]
		public void ADcShopPurchaseIsUnpaidUntilTheStoreSaysSoThenTheShopCreditsItAndTheItemShopSpendsIt()
		{
			GameServer.Player player = ToMenu();
			player.FreeGems = 0;
			Assert.True(Scenes.Call("HeaderRoot.OnClickButtonDc"));
			Assert.True(Engine.RunUntil(() => GameObject.Find("Table/viewDCItem(Clone)") != null && !Client.IsBusy(), 600));
			Assert.True(Shows("friend_value/txt/friend_value", "0"));
			TapShown("Table/viewDCItem(Clone)");
			TapShown("common_popup_2btn(Clone)/pos/btn_yes");

			// the billing stand-in answers unpaid: the error path, nothing credited
			Assert.True(Shows("common_popup_1btn(Clone)/pos/title_txt", Message("dc_error_net")));
			Assert.Contains(Servers.Billing.Requests, r => r.Path.EndsWith("/transactions"));
			Assert.Equal(0, player.Gems);
			Assert.Equal(0, SaveData.GetDCNum());

			// the store's word, then the DC shop opened again finishes the pending purchase
			Assert.True(Servers.Billing.MarkPaid(DataStore.ReadTransaction()));
			TapShown("common_popup_1btn(Clone)/pos/btn_ok");
			TapShown("dc_shop_select(Clone)/title/btn_back");
			Assert.True(Scenes.Call("FooterRoot.OnClickTabHome"));
			Assert.True(Engine.RunUntil(() => GameObject.Find("home_root(Clone)") != null && !Menu.MenuSubRoot.IsMoveMenu(), 600));
			Assert.True(Scenes.Call("HeaderRoot.OnClickButtonDc"));
			Assert.True(Engine.RunUntil(() => DataStore.ReadStatus() == TransactionStatus.PURCHASED, 600));
			Assert.True(Shows("friend_value/txt/friend_value", "200"));
			Assert.Equal(200, player.Gems);

			// the bought gems pay the item shop's stamina refill
			TapShown("dc_shop_select(Clone)/title/btn_back");
			TapShown("Table/shop_item(Clone)");
			TapShown("common_popup_2btn(Clone)/pos/btn_yes");
			Assert.True(Shows("dcLabel", "195"));
			Assert.Empty(Engine.Exceptions);
			Assert.Equal(195, player.Gems);
			Assert.Equal(player.ApMax, player.Ap);
		}
	}

	/// <summary>The DC shop's purchase limits: GallerexBridge and the SDK's Bank against the billing stand-in.</summary>
	public class DcShopLimitTests : ServerTest
	{
		long purchaseError;
		string purchased;

		public DcShopLimitTests()
		{
			GallerexEventManager.purchaseSuccessEvent = id => purchased = id;
			GallerexEventManager.purchaseErrorEvent = e => purchaseError = e;
			GallerexEventManager.purchaseCancelEvent = null;
		}

		public override void Dispose()
		{
			GallerexEventManager.purchaseSuccessEvent = null;
			GallerexEventManager.purchaseErrorEvent = null;
			base.Dispose();
		}

		GameServer.Player Start()
		{
			GameServer.Player player = Login();
			Settings.Initialize(client.MPZ_GALLEREX_GAME_ID, client.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID, client.sdkPlatform, client.gallerexEnvType);
			return player;
		}

		Product Product(string name)
		{
			bool loaded = false;
			GallerexEventManager.getPurchaseProductSuccessEvent = list => loaded = true;
			GallerexBridge.Instance.getProductDetail();
			Assert.True(Engine.RunUntil(() => loaded, 60));
			return GallerexBridge.ProductList.Single(x => x.ProductID.EndsWith(name));
		}

		/// <summary>A purchase as the DC shop starts it; the stand-in answers unpaid, so it ends in the error path.</summary>
		void PurchaseUnpaid(Product product)
		{
			purchaseError = 0;
			GallerexBridge.Instance.startPurchase(product);
			Assert.True(Engine.RunUntil(() => purchaseError != 0, 60));
		}

		/// <summary>The store's word that the pending purchase was paid, then the retry of the pending purchase.</summary>
		void PayPending()
		{
			purchased = null;
			Assert.True(billing.MarkPaid(DataStore.ReadTransaction()));
			Bank.ContinuePurchase();
			Assert.True(Engine.RunUntil(() => purchased != null, 60));
		}

		[Fact]
		public void APurchaseOverTheMonthlyLimitIsRefusedByTheDcShop()
		{
			Start();
			GallerexBridge.Instance.BankInit(Env_Global.publicKey, () => { }, e => { });
			Product large = Product("dc_1200");
			for (int i = 0; i < 8; i++)
			{
				PurchaseUnpaid(large);
				PayPending();
			}
			Assert.Equal(9600, Bank.ReadMonthlyPurchase());

			// 未成年 (年齢の選択前も) は月 10000 まで
			Product product = Product("dc_550");
			MenuDCShopRoot shop = Engine.CreateSceneObject("menu_dc_shop_root").AddComponent<MenuDCShopRoot>();
			Engine.Step();
			shop.OnClick_Purchase(product);
			Engine.Step();

			Assert.Empty(Engine.Exceptions);
			string title = shop.transform.Find("common_popup_1btn(Clone)/pos/title_txt").GetComponent<UILabel>().text;
			Assert.Equal(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dc_error_over"), title);
			Assert.Equal(8, billing.Requests.Count(r => r.Path.EndsWith("/transactions")));
		}
	}
}
