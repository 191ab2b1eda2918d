using Gallerex.GALLANO;

namespace Gallerex.GALLANO
{
	/// <summary>
	/// 商品情報
	/// </summary>
	public class Product
	{
		/// <summary>
		/// シリアル番号
		/// </summary>
		public long   Serial;
		
		/// <summary>
		/// 商品ID
		/// </summary>
		public string ProductID;
	
		public string Name;
		
		/// <summary>
		/// Price
		/// </summary>
		public long   Price;
		
		/// <summary>
		/// Free
		/// </summary>
		public long   Free;
		
		/// <summary>
		/// Charge
		/// </summary>
		public long   Amount;
		
		/// <summary>
		/// 購入可能フラグ
		/// </summary>
		public bool  IsAvailable;
		
		/// <summary>
		/// ユーザの購入数
		/// </summary>
		public long?  UserBuyCount; // ->int64
		
		/// <summary>
		/// 購入不可理由
		/// </summary>
		public long?  UnavailableCode; // ->int64
		
		/// <summary>
		/// 商品グループID
		/// </summary>
		public long  GroupID; // ->int64
		
		/// <summary>
		/// 商品グループ情報
		/// </summary>
		public ProductGroup Group;
	}
}
