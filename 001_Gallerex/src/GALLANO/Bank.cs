using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using Gallerex.Impl;

namespace Gallerex.GALLANO
{
	/// <summary>
	/// 擬似通貨（残高・商品・購入）。Settings.Initialize()の後に使う。
	/// 結果はGallerexEventManagerのイベントで返す。購入はInitialize()の後にだけできる。
	/// </summary>
	public class Bank
	{
		/// <summary>
		/// 最後に取得した商品（単品商品と、グループが有効な商品）
		/// </summary>
		public static List<Product> ProductList = new List<Product>();

		/// <summary>
		/// 最後に取得した有効な商品グループ（Productsにそのグループの商品）
		/// </summary>
		public static List<ProductGroup> ProductGroupList = new List<ProductGroup>();

		static bool initialized = false;

		private Bank() {}

		/// <summary>
		/// 擬似通貨の初期化。マーケットの公開鍵（base64のSubjectPublicKeyInfo）が読めれば成功。
		/// </summary>
		public static void Initialize(string publicKey, Action success, Action<long> failed)
		{
			if (string.IsNullOrEmpty(Settings.AppUID))
			{
				failed(ErrorCode.SDK_INIT_ERROR);
				return;
			}
			try
			{
				RSA.Create().ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out int read);
			}
			catch (Exception e)
			{
				Logger.Log("[zero]Bank.cs# Initialize(): Message= " + e.Message);
				failed(ErrorCode.SDK_BANKINIT_ERROR);
				return;
			}
			initialized = true;
			success();
		}

		/// <summary>
		/// 残高取得。getBalanceSuccessEvent / getBalanceErrorEvent
		/// </summary>
		public static void GetBalance()
		{
			//URL作成 "{0}/currency/apps/{1}/appusers/{2}"
			string URL = string.Format(ENV.GET_CURRENCY, ENV.getBaseURL(), Settings.AppID, Settings.AppUID);
			Request(URL, null, ErrorCode.CONNECTION_ERROR, delegate(string json) {
				BalanceDTO dto = new BalanceDTO(json);
				if (dto.isOK())
				{
					GallerexEventManager.getBalanceSuccessEvent(dto.Balances);
				}
				else
				{
					GallerexEventManager.getBalanceErrorEvent(dto.error.InCode);
				}
			}, delegate(long errorCode) {
				GallerexEventManager.getBalanceErrorEvent(errorCode);
			});
		}

		/// <summary>
		/// 商品取得。商品グループのあるものはグループの有効性を確認し、有効なグループの商品だけ残す。
		/// ProductList / ProductGroupListを更新してgetPurchaseProductSuccessEvent / getPurchaseProductErrorEvent
		/// </summary>
		public static void GetProducts()
		{
			//URL作成 "{0}/currency/apps/{1}/currency_products"
			string URL = string.Format(ENV.GET_PRODUCT, ENV.getBaseURL(), Settings.AppID);
			Request(URL, null, ErrorCode.CONNECTION_ERROR, delegate(string json) {
				ProductDTO products = new ProductDTO();
				products.Update(json);
				if (!products.isOK())
				{
					GallerexEventManager.getPurchaseProductErrorEvent(products.error.InCode);
					return;
				}
				long[] groupIDs = products.ProductList.Where(x => x.GroupID != 0).Select(x => x.GroupID).Distinct().ToArray();
				if (groupIDs.Length == 0)
				{
					SetProducts(products.ProductList, new List<ProductGroup>());
					return;
				}
				//URL作成 "{0}/currency/apps/{1}/currency_product_group/{2}"
				string groupURL = string.Format(ENV.GET_PRODUCT_GROUPS, ENV.getBaseURL(), Settings.AppID, string.Join(",", groupIDs));
				Request(groupURL, null, ErrorCode.CONNECTION_ERROR, delegate(string groupJson) {
					ProductGroupDTO groups = new ProductGroupDTO();
					groups.Update(groupJson);
					if (!groups.isOK())
					{
						GallerexEventManager.getPurchaseProductErrorEvent(groups.error.InCode);
						return;
					}
					SetProducts(products.ProductList, groups.productGroups);
				}, delegate(long errorCode) {
					GallerexEventManager.getPurchaseProductErrorEvent(errorCode);
				});
			}, delegate(long errorCode) {
				GallerexEventManager.getPurchaseProductErrorEvent(errorCode);
			});
		}

		static void SetProducts(List<Product> products, List<ProductGroup> groups)
		{
			foreach (ProductGroup group in groups)
			{
				group.Products = products.Where(x => x.GroupID == group.GroupID).ToList();
				group.Products.ForEach(x => x.Group = group);
			}
			ProductList = products.Where(x => x.GroupID == 0 || x.Group != null).ToList();
			ProductGroupList = new List<ProductGroup>(groups);
			GallerexEventManager.getPurchaseProductSuccessEvent(ProductList);
		}

		/// <summary>
		/// 購入。購入できるか確認し、課金管理登録してから支払処理をする。
		/// purchaseSuccessEvent / purchaseErrorEvent / purchaseCancelEvent
		/// </summary>
		public static void Purchase(Product product)
		{
			if (!initialized)
			{
				OnPurchaseError(ErrorCode.SDK_BANKINIT_ERROR);
				return;
			}
			//URL作成 "{0}/currency/apps/{1}/appusers/{2}/currency_product_check?currency_product_id={3}&group_id={4}&market_id={5}"
			string URL = string.Format(ENV.GET_CURRENCY_PRODUCT_CHECK, ENV.getBaseURL(), Settings.AppID, Settings.AppUID, product.Serial, product.GroupID, Settings.MarketID);
			Request(URL, null, ErrorCode.NETWORK_ERROR, delegate(string json) {
				UserProductCheckDTO check = new UserProductCheckDTO(json);
				if (!check.isOK())
				{
					OnPurchaseError(check.error.InCode);
					return;
				}
				product.IsAvailable = check.IsAvailable;
				product.UnavailableCode = check.ErrorCode;
				product.UserBuyCount = check.PaymentCount;
				if (!check.IsAvailable)
				{
					OnPurchaseError(ErrorCode.ConvertCodeExToIn(check.ErrorCode ?? 0));
					return;
				}

				//課金管理登録 "{0}/currency/apps/{1}/appusers/{2}/transactions"
				WWWForm form = new WWWForm();
				form.AddField("currency_product_id", product.Serial.ToString());
				form.AddField("market_id", Settings.MarketID.ToString());
				string createURL = string.Format(ENV.CREATE_TRANSACTION_URL, ENV.getBaseURL(), Settings.AppID, Settings.AppUID);
				Request(createURL, form, ErrorCode.NETWORK_ERROR, delegate(string transactionJson) {
					TransactionDTO transaction = new TransactionDTO(transactionJson);
					if (!transaction.isOK())
					{
						OnPurchaseError(transaction.error.InCode);
						return;
					}
					DataStore.WriteTransaction(transaction.TransactionID, product.Price);
					ContinuePurchase();
				}, OnPurchaseError);
			}, OnPurchaseError);
		}

		/// <summary>
		/// 購入処理中（DataStoreがProceeded）の購入の支払処理をする。支払済みなら購入完了。
		/// 再開する購入がなければpurchaseCancelEvent(PURCHASE_NOT_RESTART_DATA)
		/// </summary>
		public static void ContinuePurchase()
		{
			string transactionID = DataStore.ReadTransaction();
			if (DataStore.ReadStatus() != TransactionStatus.Proceeded || transactionID == string.Empty)
			{
				OnPurchaseCancel(ErrorCode.PURCHASE_NOT_RESTART_DATA);
				return;
			}
			//支払処理 "{0}/currency/apps/{1}/appusers/{2}/transactions/{3}"
			string URL = string.Format(ENV.PURCHASE_URL, ENV.getBaseURL(), Settings.AppID, Settings.AppUID, transactionID);
			Request(URL, null, ErrorCode.NETWORK_ERROR, delegate(string json) {
				TransactionDTO transaction = new TransactionDTO(json);
				if (!transaction.isOK())
				{
					OnPurchaseError(transaction.error.InCode);
					return;
				}
				DataStore.WritePurchased();
				Version.EventManager.SendMessage("onPurchaseSuccess", transaction.TransactionID);
			}, OnPurchaseError);
		}

		/// <summary>
		/// 今月の購入額（この端末で購入完了したものの価格の合計）
		/// </summary>
		public static long ReadMonthlyPurchase()
		{
			return DataStore.ReadMonthlyPurchase();
		}

		static void OnPurchaseError(long errorCode)
		{
			Version.EventManager.SendMessage("onPurchaseError", errorCode);
		}

		static void OnPurchaseCancel(long errorCode)
		{
			Version.EventManager.SendMessage("onPurchaseCancel", errorCode);
		}

		/// <summary>
		/// SDKの通信（AuthからもBank.Requestで使う）。応答があればdone(本文)、通信失敗・タイムアウトはfailed(failCode)
		/// </summary>
		internal static void Request(string URL, WWWForm form, long failCode, Action<string> done, Action<long> failed)
		{
			Logger.Log(URL);
			NetworkClient networkClient = new NetworkClient(Version.gallerexEventManager, URL);
			networkClient.Form = form;
			networkClient.OnDone = delegate(WWW www) {
				Logger.Log(www.text);
				done(www.text);
			};
			networkClient.OnFail = delegate(string errorMessage) {
				Logger.Log("[zero]Bank.cs# Request(): Message= " + errorMessage);
				failed(failCode);
			};
			networkClient.OnDisposed = () => {
				Logger.Log("[zero]Bank.cs# Request(): Message= NETWORK TIMEOUT");
				failed(failCode);
			};
			networkClient.SetDebugMode(Settings.IsNetworkDebug);
			networkClient.Timeout = Settings.NetworkTimeOut;
			networkClient.Request();
		}
	}
}
