/*
 * Defines the shared reply parsing and two DTOs built on it. BaseDTO.Update turns the JSON text
 * into a dictionary, and isOK reads its status, filling error through DeserializeError when the
 * status is not "ok". The subclasses call these first and read their payload only on success.
 * MonthlyPurchaseLimitDTO turns age restrictions into PurchaseLimit entries, and ProductDTO keeps
 * only the market entries that match Settings.MarketID.
 */
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Gallerex.GALLANO;

namespace Gallerex.Impl
{
	/// <summary>
	/// 月間限度額情報を扱うDTO
	/// </summary>
	public class MonthlyPurchaseLimitDTO : BaseDTO {
		private List<PurchaseLimit> limitList = new List<PurchaseLimit>();
		
		public MonthlyPurchaseLimitDTO() {
		}
		
		/// <summary>
		/// 更新。
		/// </summary>
		/// <param name="json">Json.</param>
		public void Update(string json) {
			// Clearing first leaves an empty list after an error reply. GetLimitList hands out
			// this same list object, so a later Update also empties a list that a caller is still
			// holding.
			limitList.Clear();
			
			//JSONをDictionaryにデシリアライズ
			base.Update(json);
			
			//エラーチェック
			if(isOK() == false)
			{
				return;
			}
			
			//***********
			// 月間限度額情報を設定
			//***********
			
			foreach(IDictionary ageRestriction in (IList)deserializedData["age_restrictions"])
			{
				PurchaseLimit limit;
				limit = new PurchaseLimit();
				limit.Age = (long)ageRestriction["age_until"];
				limit.Limit = (long)ageRestriction["purchase_limit"];
				limitList.Add(limit);
			}
		}
		
		/// <summary>
		/// 月間限度額情報を返す
		/// </summary>
		/// <returns>The limit list.</returns>
		public List<PurchaseLimit> GetLimitList() {
			return limitList;
		}
	}

	/// <summary>
	/// 商品情報を扱うDTO
	/// </summary>
	public class ProductDTO : BaseDTO {
		internal List<Product> ProductList = new List<Product>();
		
		internal ProductDTO() {
		}
		
		//更新。
		internal void Update(string json) {
			base.Update(json);
			
			//商品リスト初期化
			ProductList.Clear();
			if(isOK() == false)
			{
				return;
			}
			
			//***********
			// 商品情報を設定
			//***********
			
			foreach (IDictionary currency_product in (IList)deserializedData["currency_products"])
			{
				// One Product is made per matching market, and all of them share the product's id
				// as Serial.
				long serial = (long)currency_product["currency_product_id"];

				foreach (IDictionary market in (IList)currency_product["markets"])
				{
					// 設定された市場と同じならば、商品情報を作成
					if(Settings.MarketID == ((long)market["market_id"]))
					{
						Product product = new Product();
						product.Serial = serial;
						product.ProductID = (string)market["market_product_id"];
						product.Price = (long)market["price"];
						// Relies on detail order: entry 0 is the free amount and entry 1 the
						// charged amount, so fewer than two entries throws.
						product.Free = (long)((IDictionary)((IList)market["currency_product_details"])[0])["currency_amount"];
						product.Amount = (long)((IDictionary)((IList)market["currency_product_details"])[1])["currency_amount"];
						// A missing group_id or an empty string gives GroupID 0. A non-string
						// value makes the as-cast null, which differs from String.Empty, so that
						// value is read as a long.
						if(market.Contains("group_id") && (market["group_id"] as string) != String.Empty)
						{
							product.GroupID = (long)market["group_id"];
						}
						else
						{
							product.GroupID = 0;
						}
						ProductList.Add(product);
					}
				}
			}
		}
	}

	public class BaseDTO {
		public ErrorDetail error;
		protected IDictionary deserializedData;
		public BaseDTO() {

		}
		
		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="json">JSON</param>
		public virtual void Update(string json)
		{
			//JSONをDictionaryにデシリアライズ
			deserializedData = (IDictionary)Gallerex.Impl.Json.Deserialize(json);
		}

		/// <summary>
		/// status = okなら認証仕切れた。
		/// ok以外なら何かおかしい。
		/// error.code等を参照してください。
		/// </summary>
		public bool isOK()
		{
			//エラーチェック
			string status = (string)deserializedData["status"];
			// A missing status reads as null, which also counts as an error.
			if(status == "ok")
			{
				return true; // 正常
			}
			else{ // エラーの場合
				DeserializeError(deserializedData);
				return false; // エラー
			}
		}

		public void DeserializeError(string json)
		{
			//JSONをDictionaryにデシリアライズ
			deserializedData = (IDictionary)Gallerex.Impl.Json.Deserialize(json);

			DeserializeError(deserializedData);
		}

		public void DeserializeError(IDictionary data)
		{
			//エラーチェック
			string status = (string)data["status"];
			if(status == "ok")
			{
				return; // 正常
			}
			
			//エラーコードを取得
			ErrorDetail detail = default(ErrorDetail);
			IDictionary err = (IDictionary)data["error"];
			// The server's code is kept as ExCode and mapped by ErrorCode to the internal code
			// that selects the message.
			detail.ExCode = (long)err["code"];
			detail.InCode = ErrorCode.ConvertCodeExToIn(detail.ExCode);
			detail.Message = ErrorCode.GetErrorMessage(detail.InCode);
			detail.Code = detail.ExCode;
			detail.Detail = detail.Message;
			error = detail;
		}
	}
}
