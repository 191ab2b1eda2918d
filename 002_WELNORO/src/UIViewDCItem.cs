/*
 * One row of the purchase list. SetupItem stores the product and fills in the amount and price.
 * UpdateItem refreshes the remaining count and the cover. A click hands the stored product to the
 * onClickPurchase listeners, so SetupItem must run before the other two.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Gallerex.GALLANO;

/// <summary>
/// ドリームドロップ（擬似通貨）ショップの商品1行：個数、価格、残り購入回数。
/// 押されるとonClickPurchaseで商品を知らせる。
/// </summary>
public class UIViewDCItem : MonoBehaviour
{
	[Serializable]
	public class PurchaseEvent : UnityEvent<Product> { }

	#region UI

	[SerializeField] UILabel lblAmount;
	[SerializeField] UILabel lblPrice;
	[SerializeField] UILabel lblRemain;

	#endregion

	public PurchaseEvent onClickPurchase = new PurchaseEvent();

	Product product;

	public void SetupItem(Product product)
	{
		this.product = product;
		// The shown amount is the paid units plus the free units.
		lblAmount.text = (product.Amount + product.Free).ToString();
		lblPrice.text = product.Price.ToString();
	}

	/// <summary>
	/// 表示の更新。月の購入限度額（-1で無制限）を超える商品と、買えなくなったグループ商品には覆いをかける
	/// </summary>
	public void UpdateItem(int limitAmount)
	{
		// A product with no group gets -1, which leaves the remaining label empty.
		int count = product.Group == null ? -1 : SCAPI_CurrencyHistoryCheck.PurchasableCount(product);
		lblRemain.text = count < 0 ? string.Empty : count.ToString();

		// With a limit of 500 and 300 already bought this month, a price of 240 covers the row
		// (540 > 500). A limit of -1 skips this check.
		bool limitOver = 0 <= limitAmount && limitAmount < product.Price + Bank.ReadMonthlyPurchase();
		MenuUtil.Active(gameObject, "cover", limitOver || !SCAPI_CurrencyHistoryCheck.IsAvailableProduct(product));
	}

	// NGUI
	void OnClick()
	{
		onClickPurchase.Invoke(product);
	}
}
