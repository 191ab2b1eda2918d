using System.Linq;
using EvtaFen.ClientSettings;
using Gallerex.GALLANO;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Gacha, item shop and premium currency: the calls the gacha and shop screens make against the game-server stand-in,
	/// and the DC shop's premium currency (GallerexBridge and the SDK's Bank) against the billing stand-in.
	/// </summary>
	public class ShopTests : ServerTest
	{
		long purchaseError;
		string purchased;

		public ShopTests()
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
		public void AGachaDrawAddsTheDrawnDiversAndSpendsThePoints()
		{
			Start();
			client.Request(ServerClient.SEQ.GACHA_LIST);
			client.Request(ServerClient.SEQ.PLAYER_INFO);
			Run();
			SCAPI_GachaList._GACHA_DATA normal = SCAPI_GachaList.Data.GACHA_LIST.Single(x => x.gacha_type == (int)GachaRoot.GACHA_TYPE.NORMAL);
			int points = SaveData.Data.GachaPoint;

			// GachaRoot: GACHA、ダイバーポイントのガチャならそのあと PLAYER_INFO、DIVER_LIST、PARTY_LIST
			SCAPI_Gacha.playGachaId = normal.id;
			client.Request(ServerClient.SEQ.GACHA, normal.id, 1);
			client.Request(ServerClient.SEQ.PLAYER_INFO);
			client.Request(ServerClient.SEQ.DIVER_LIST);
			client.Request(ServerClient.SEQ.PARTY_LIST);
			Run();

			SCAPI_Gacha._GET_DIVER_INFOS drawn = Assert.Single(SCAPI_Gacha.Data.GET_DIVER_INFOS);
			Assert.Contains(SaveData.Data.diverList, d => d.InventoryDID == drawn.id && d.DiverID == drawn.diver_id);
			Assert.Equal(points - normal.gacha_play_price_once, SaveData.Data.GachaPoint);
		}

		[Fact]
		public void AGachaOverItsDailyLimitIsAnsweredWithoutAnError()
		{
			Start();
			client.Request(ServerClient.SEQ.GACHA_LIST);
			Run();
			int limited = SCAPI_GachaList.Data.GACHA_LIST.Single(x => x.gacha_play_limit_count == 1).id;
			client.Request(ServerClient.SEQ.GACHA, limited, 1);
			client.Request(ServerClient.SEQ.GACHA, limited, 1);
			Run();

			// GachaRoot はこの答えでリスト更新のポップアップを出す
			Assert.Equal(-4103, SCAPI_Gacha.Data.RESULT);
			Assert.False(client.IsError());
		}

		[Fact]
		public void StaminaIsBoughtWithGemsOnlyWhenItIsNotFull()
		{
			GameServer.Player player = Start();
			player.Ap = 2;
			int gems = player.Gems;

			client.Request(ServerClient.SEQ.SHOP_ITEM_LIST);
			client.Request(ServerClient.SEQ.SHOP_AP);
			Run();
			Assert.Equal(1, SCAPI_ShopAP.Data.RESULT);
			Assert.Equal(player.ApMax, SaveData.Data.ap);
			Assert.Equal(gems - 5, SaveData.GetDCNum());

			// 満タン: MenuShopRoot はこの答えでエラーの表示へ
			client.Request(ServerClient.SEQ.SHOP_AP);
			Run();
			Assert.Equal(-5002, SCAPI_ShopAP.Data.RESULT);
			Assert.Equal(gems - 5, player.Gems);
		}

		[Fact]
		public void TheDcShopContinuesAPaidPendingPurchaseAndReadsTheNewBalance()
		{
			Start();
			GallerexBridge.Instance.BankInit(Env_Global.publicKey, () => { }, e => { });

			// 再開する購入がない端末は支払処理を呼ばない
			client.Request(ServerClient.SEQ.GALLEREX_BANK_CHECK);
			Run();
			Assert.DoesNotContain(billing.Requests, r => r.Path.Contains("/transactions"));

			PurchaseUnpaid(Product("dc_550"));
			Assert.Null(purchased);
			Assert.Equal(ErrorCode.PURCHASE_NOT_RIGHT_RECEIPT_DATA, purchaseError);
			Assert.Equal(TransactionStatus.Proceeded, DataStore.ReadStatus());

			// ストアが支払った: DC ショップを開くと GALLEREX_BANK_CHECK が購入を終え、残高と商品を読む
			Assert.True(billing.MarkPaid(DataStore.ReadTransaction()));
			Engine.CreateSceneObject("menu_dc_shop_root").AddComponent<MenuDCShopRoot>();
			Assert.True(Engine.RunUntil(() => SaveData.Data.BuyPoint != 0 && !client.IsBusy(), 300));
			Engine.Run(40);

			Assert.Empty(Engine.Exceptions);
			Assert.Equal(TransactionStatus.PURCHASED, DataStore.ReadStatus());
			Assert.Equal(500, SaveData.Data.BuyPoint);
			Assert.Equal(50, SaveData.Data.GiftPoint);
			Assert.Equal(new long[] { 120, 600, 1200, 120 }, GallerexBridge.ProductList.Select(x => x.Price));
			ProductGroup group = Assert.Single(GallerexBridge.ProductGroupList);
			Assert.Equal(new[] { "com.example.app.dc_first" }, group.Products.Select(x => x.ProductID));
			Assert.True(SCAPI_CurrencyHistoryCheck.isSale);
		}

		[Fact]
		public void APurchaseOverTheGroupLimitIsRefusedByTheProductCheck()
		{
			Start();
			GallerexBridge.Instance.BankInit(Env_Global.publicKey, () => { }, e => { });
			Product first = Product("dc_first");
			PurchaseUnpaid(first);
			PayPending();

			PurchaseUnpaid(first);
			Assert.Equal(ErrorCode.PURCHASE_TIMES_OVER, purchaseError);
			Assert.Single(billing.Requests, r => r.Path.EndsWith("/transactions"));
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
