/*
 * Turns a product-group JSON response into the ProductGroup list. Update runs the base parse,
 * empties the list, and stops if isOK() is false. Otherwise it reads each "currency_product_group"
 * entry, mapping group_type through getGroupType and second-based times through
 * convertJSTimestampToDateTime. Each group's Products is left unset.
 */
using Gallerex.GALLANO;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Gallerex.Impl
{
/// <summary>
/// 商品グループ取得結果処理クラス。
/// </summary>
public class ProductGroupDTO : BaseDTO
{
	// 商品グループ情報。
	internal List<ProductGroup> productGroups = new List<ProductGroup>();

	/// <summary>
	/// コンストラクタ。
	/// </summary>
	internal ProductGroupDTO() {}

	/// <summary>
	/// 更新。
	/// </summary>
	/// <param name="json">JSON文字列。</param>
	internal void Update(string json)
	{
		// 情報を更新。
		base.Update(json);
		// Clearing before the status check means a failed response leaves an empty list, not
		// groups from an earlier call.
		productGroups.Clear();
		if (!isOK()) return;

		// 情報更新。
		IList groups = (IList)deserializedData["currency_product_group"];
		foreach (IDictionary group in groups)
		{
			ProductGroup data = new ProductGroup();
			data.GroupID = (long)group["group_id"];
			data.Name = (string)group["group_name"];
			data.TypeCode = getGroupType(Convert.ToInt32(group["group_type"]));
			data.LimitDateCount = (long)group["limit_date_count"];
			data.PeriodDate = (long)group["period_date"];
			data.PaymentCount = (long)group["payment_count"];
			// The server sends seconds, and multiplying by 1000 gives the milliseconds the
			// converter adds, so 86400 becomes exactly one day after the epoch.
			data.StartTime = convertJSTimestampToDateTime((long)group["start_time"] * 1000);
			data.EndTime = convertJSTimestampToDateTime((long)group["end_time"] * 1000);
			productGroups.Add(data);
		}
	}

	// タイムスタンプからDateTime型へ変換。
	private DateTime convertJSTimestampToDateTime(long timestamp)
	{
		// unixタイムスタンプからDateTimeへ変換。
		var dt = new DateTime(1970, 1, 1, 0, 0 , 0);
		var dtime = dt.AddMilliseconds(timestamp);

		return dtime;
	}

	// group_typeのコードから変換。
	private GROUP_TYPE getGroupType(int typeCode)
	{
		
		switch (typeCode)
		{
			case 0:
				return GROUP_TYPE.DEFAULT;
			case 1:
				return GROUP_TYPE.TARGET_TIME;
			case 2:
				return GROUP_TYPE.PERIOD;
			// Unknown codes, such as 5, fall back to DEFAULT.
			default:
				return GROUP_TYPE.DEFAULT;
		}
	}
}
}
