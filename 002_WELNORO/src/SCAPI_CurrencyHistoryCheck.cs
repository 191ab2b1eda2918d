/*
 * Tracks how many times each limited product has been bought and decides whether any sale product
 * is on offer. Done parses the history and then re-evaluates sale state. LocalUpdate bumps the
 * counts after a purchase without a server round trip. isSale caches the last answer, and
 * onChangeSale fires only when it flips.
 */
using System.Collections.Generic;
using LitJson;
using Gallerex.GALLANO;
using UnityEngine;
using System;

public class SCAPI_CurrencyHistoryCheck : SCAPI_Base
{
	public static bool isSale = false;

	[Serializable]
	public class Response
	{
		public int RESULT = 0;
		public List<ZERO_CURRENCY_HISTORY> ZERO_CURRENCY_HISTORY_LIST = new List<ZERO_CURRENCY_HISTORY>();
	}
	public class ZERO_CURRENCY_HISTORY
	{
		public int group_id;
		public int currency_product_id;
		public int count;
	}

	public static Response Data = null;

	/// <summary>
	/// Raised with the new state only when isSale changes value, not on every check.
	/// </summary>
	public static event Action<bool> onChangeSale = null;

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<Response>(res);
		if (Data.RESULT == 1)
		{
			if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
				CheckAvailableSaleProduct();
			}

			return true;
		}

        return false;
    }

    public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet(
			"/user/zero/currency/history/check/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
	}

	/// <summary>
	/// A sale exists when any product passes IsAvailableProduct with saleOnly set, which only
	/// zero-price and period groups can do.
	/// </summary>
	public static bool CheckAvailableSaleProduct()
	{
		var _isSale = false;

		foreach (var product in GallerexBridge.ProductList)
		{
			if (IsAvailableProduct(product, true))
			{
				_isSale = true;
				break;
			}
		}

		if (isSale != _isSale)
		{
			isSale = _isSale;
			if (onChangeSale != null)
			{
				onChangeSale(_isSale);
			}
		}

		return isSale;
	}

	/// <summary>
	/// Returns -1 when PaymentCount is 0, which means no cap. Otherwise it returns the purchases
	/// left, floored at 0, e.g. a cap of 3 with 1 bought gives 2, and 5 bought gives 0.
	/// </summary>
	public static int PurchasableCount(Product product)
	{
		var zero_currency = Data.ZERO_CURRENCY_HISTORY_LIST.Find(x => x.currency_product_id == product.Serial);
		var count = zero_currency != null ? zero_currency.count : 0;
		var cnt = (int) product.Group.PaymentCount;
		return cnt == 0 ? -1 : Mathf.Max(0, cnt - count);
	}

	/// <summary>
	/// A product with no group needs no history. Zero groups are available until bought once.
	/// Period groups are available while purchases are under the cap (0 means no cap) and the local
	/// time is strictly between StartTime and EndTime.
	/// </summary>
	public static bool IsAvailableProduct(Product product, bool saleOnly = false)
	{
		if(product.Group == null)
			return !saleOnly;

		var zero_currency = Data.ZERO_CURRENCY_HISTORY_LIST.Find(x => x.currency_product_id == product.Serial);
		var count = zero_currency != null ? zero_currency.count : 0;
		var cnt = (int)product.Group.PaymentCount;

		switch (product.Group.TypeCode)
		{
            case GROUP_TYPE.PRODUCT_GROUP_TYPE_ZERO:
            {
                return count == 0;
            }

            case GROUP_TYPE.PRODUCT_GROUP_TYPE_PERIOD:
            {
                var isEnd = cnt != 0 && cnt <= count;
                var now  = DateTime.Now;
                return !isEnd && (product.Group.StartTime < now && now < product.Group.EndTime);
            }
            default:
		        return !saleOnly;
		}
	}

	/// <summary>
	/// Does nothing until a history has been loaded. Otherwise it increments the product's count,
	/// or adds it with count 1, and then re-checks sale state.
	/// </summary>
	public static void LocalUpdate(int groupId, int productId)
	{
		if (Data == null || Data.ZERO_CURRENCY_HISTORY_LIST == null)
		{
			return;
		}

		var zero_currency = Data.ZERO_CURRENCY_HISTORY_LIST.Find (x => x.currency_product_id == productId);
		if (zero_currency != null) 
		{
			zero_currency.count++;
		} 
		else 
		{
			Data.ZERO_CURRENCY_HISTORY_LIST.Add(
				new ZERO_CURRENCY_HISTORY()
				{
					group_id = groupId,
					currency_product_id = productId,
					count = 1
				});
		}

		CheckAvailableSaleProduct();
	}
}
