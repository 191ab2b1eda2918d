namespace Gallerex.GALLANO
{
	/// <summary>
	/// 通貨残高情報（カテゴリ毎）
	/// </summary>
	public class Balance
	{
		/// <summary>
		/// 無料通貨の残高
		/// </summary>
		public long free;

		/// <summary>
		/// 有料通貨の残高（実行中のプラットフォームの通貨のみ）
		/// </summary>
		public long charge;
	}
}
