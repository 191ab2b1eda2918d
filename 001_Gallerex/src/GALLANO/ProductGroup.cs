using System;
using System.Collections.Generic;

namespace Gallerex.GALLANO
{
/// <summary>
/// 商品グループ情報クラス。
/// </summary>
public class ProductGroup
{
	/// <summary>
	/// グループID。<br/>
	/// GALLANOVendorサーバーに登録された商品グループ毎のID。
	/// </summary>
	public long GroupID = 0;

	/// <summary>
	/// 商品グループ名。
	/// </summary>
	public string Name = null;

	/// <summary>
	/// 商品グループタイプ：<br/>
	/// DEFAULT : 期間指定なしのグループ。<br/>
	/// TARGET_TIME : 期間指定ありのグループ。<br/>
	/// PERIOD : 購入日から指定日数のみ購入できるグループ。<br/>
	/// </summary>
	public GROUP_TYPE TypeCode;				//０なら期間指定なし、１なら期間指定あり、２なら購入日からXXX日


	/// <summary>
	/// 購入期間指定ありのグループの購入可能開始時間。
	/// </summary>
	public DateTime StartTime;

	/// <summary>
	/// 購入期間指定ありのグループの購入可能終了時間。
	/// </summary>
	public DateTime EndTime;


	/// <summary>
	/// 購入日から指定日数のみ購入できるグループの購入制限日数(購入日含む)。
	/// </summary>
	public long LimitDateCount = 0;


	/// <summary>
	/// 年齢制限ありの商品グループの年齢ごとの制限（回数）。１ヶ月の有効回数。
	/// </summary>
	public long PeriodDate = 0;


	/// <summary>
	/// 購入回数制限ありの場合、その回数。０の場合はなし。
	/// </summary>
	public long PaymentCount = 0;


	/// <summary>
	/// 商品リスト。
	/// </summary>
	public List<Product> Products;


}
}
