using System;
using System.Collections.Generic;
using UnityEngine;
using Gallerex.GALLANO;
using Gallerex.Sdk.Util;

/// <summary>
/// ゲームからGallerex SDKの擬似通貨（残高・商品・購入）を使う窓口。
/// 初めて使われた時に、SDKが名前で探すGallerexEventManagerを作る。
/// 結果はGallerexEventManagerのイベントで返る。
/// </summary>
public class GallerexBridge : UnitySingleton<GallerexBridge>
{
	/// <summary>
	/// 最後に取得した商品（単品商品とグループの商品）
	/// </summary>
	public static List<Product> ProductList
	{
		get { return Bank.ProductList; }
	}

	/// <summary>
	/// 最後に取得した商品グループ
	/// </summary>
	public static List<ProductGroup> ProductGroupList
	{
		get { return Bank.ProductGroupList; }
	}

	void Awake()
	{
		// SDKのイベント受け口（シーンに無ければ作る）
		if (Gallerex.GALLANO.Version.EventManager == null)
		{
			new GameObject().AddComponent<GallerexEventManager>();
		}
	}

	/// <summary>
	/// 擬似通貨の初期化（マーケットの公開鍵）
	/// </summary>
	public void BankInit(string publicKey, Action onSuccess, Action<long> onError)
	{
		Bank.Initialize(publicKey, onSuccess, onError);
	}

	/// <summary>
	/// 残高取得。GallerexEventManager.getBalanceSuccessEvent / getBalanceErrorEvent
	/// </summary>
	public void getBalances()
	{
		Bank.GetBalance();
	}

	/// <summary>
	/// 商品取得。GallerexEventManager.getPurchaseProductSuccessEvent / getPurchaseProductErrorEvent
	/// </summary>
	public void getProductDetail()
	{
		Bank.GetProducts();
	}

	/// <summary>
	/// 購入。GallerexEventManager.purchaseSuccessEvent / purchaseErrorEvent / purchaseCancelEvent
	/// </summary>
	public void startPurchase(Product product)
	{
		Bank.Purchase(product);
	}
}
