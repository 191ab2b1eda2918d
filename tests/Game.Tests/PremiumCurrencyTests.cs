using System.Linq;
using EvtaFen.ClientSettings;
using Gallerex.GALLANO;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The premium currency as the DC shop runs it: GallerexBridge and the SDK's Bank against the billing stand-in.</summary>
	public class PremiumCurrencyTests : GameTest
	{
		readonly BillingServer billing = new BillingServer();
		readonly ServerClient client;
		long purchaseError, purchaseCancel;
		string purchased;

		public PremiumCurrencyTests()
		{
			billing.Start();
			WWW.HostMap["api.example"] = "127.0.0.1:" + billing.Port;
			client = Engine.CreateSceneObject("ServerClient").AddComponent<ServerClient>();
			SaveData.CreateSaveFile();
			SaveData.Data.USER_ID = 7;
			client.Init(true);
			Settings.Initialize(client.MPZ_GALLEREX_GAME_ID, client.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID, client.sdkPlatform, client.gallerexEnvType);
			GallerexEventManager.purchaseSuccessEvent = id => purchased = id;
			GallerexEventManager.purchaseErrorEvent = e => purchaseError = e;
			GallerexEventManager.purchaseCancelEvent = e => purchaseCancel = e;
		}

		public override void Dispose()
		{
			GallerexEventManager.purchaseSuccessEvent = null;
			GallerexEventManager.purchaseErrorEvent = null;
			GallerexEventManager.purchaseCancelEvent = null;
			billing.Dispose();
			base.Dispose();
		}

		void Run()
		{
			Assert.True(Engine.RunUntil(() => !client.IsBusy(), 300), string.Join("\n", Engine.Exceptions));
			Assert.Empty(Engine.Exceptions);
		}

		Product Product(string name)
		{
			bool loaded = false;
			GallerexEventManager.getPurchaseProductSuccessEvent = list => loaded = true;
			GallerexBridge.Instance.getProductDetail();
			Assert.True(Engine.RunUntil(() => loaded, 60));
			return GallerexBridge.ProductList.Single(x => x.ProductID.EndsWith(name));
		}

		void Purchase(Product product)
		{
			purchased = null;
			purchaseError = purchaseCancel = 0;
			GallerexBridge.Instance.startPurchase(product);
			Assert.True(Engine.RunUntil(() => purchased != null || purchaseError != 0 || purchaseCancel != 0, 60));
		}

		[Fact]
		public void ProductsAndGroupsAreReadThroughTheDtos()
		{
			bool init = false;
			GallerexBridge.Instance.BankInit(Env_Global.publicKey, () => init = true, e => { });
			Product first = Product("dc_first");

			Assert.True(init);
			Assert.Equal(4, GallerexBridge.ProductList.Count);
			Assert.Equal(new long[] { 120, 600, 1200, 120 }, GallerexBridge.ProductList.Select(x => x.Price));
			ProductGroup group = Assert.Single(GallerexBridge.ProductGroupList);
			Assert.Same(group, first.Group);
			Assert.Equal(1, group.PaymentCount);
			Assert.Equal(new[] { first }, group.Products);
			Assert.Null(GallerexBridge.ProductList.First().Group);
			Assert.Equal(100, first.Free);
			Assert.Equal(100, first.Amount);
		}

		[Fact]
		public void AnUnpaidPurchaseEndsInTheErrorPathAndStaysPendingUntilPaid()
		{
			GallerexBridge.Instance.BankInit(Env_Global.publicKey, () => { }, e => { });
			Product product = Product("dc_550");

			// 再開する購入がない端末: 支払処理を呼ばずにキャンセル扱いで終わる
			client.Request(ServerClient.SEQ.GALLEREX_BANK_CHECK);
			Run();
			Assert.DoesNotContain(billing.Requests, r => r.Path.Contains("/transactions"));

			Purchase(product);
			Assert.Null(purchased);
			Assert.Equal(ErrorCode.PURCHASE_NOT_RIGHT_RECEIPT_DATA, purchaseError);
			Assert.Equal(TransactionStatus.Proceeded, DataStore.ReadStatus());
			client.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
			Run();
			Assert.Equal(0, SaveData.Data.BuyPoint);

			// ストアが支払った: 次の確認で購入完了し、残高が増える
			Assert.True(billing.MarkPaid(DataStore.ReadTransaction()));
			client.Request(ServerClient.SEQ.GALLEREX_BANK_CHECK);
			client.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
			Run();
			Assert.Equal(DataStore.ReadTransaction(), purchased);
			Assert.Equal(TransactionStatus.PURCHASED, DataStore.ReadStatus());
			Assert.Equal(500, SaveData.Data.BuyPoint);
			Assert.Equal(50, SaveData.Data.GiftPoint);
			Assert.Equal(600, Bank.ReadMonthlyPurchase());
		}

		[Fact]
		public void APurchaseOverTheGroupLimitIsRefusedByTheProductCheck()
		{
			GallerexBridge.Instance.BankInit(Env_Global.publicKey, () => { }, e => { });
			Product first = Product("dc_first");
			Purchase(first);
			billing.MarkPaid(DataStore.ReadTransaction());
			Bank.ContinuePurchase();
			Assert.True(Engine.RunUntil(() => purchased != null, 60));

			Purchase(first);
			Assert.Equal(ErrorCode.PURCHASE_TIMES_OVER, purchaseError);
			Assert.Single(billing.Requests, r => r.Path.EndsWith("/transactions"));
		}
	}
}
