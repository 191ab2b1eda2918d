using UnityEngine;

namespace Gallerex.Impl
{
	/// <summary>
	/// 再課金確認時返値クラス。
	/// </summary>
	public class UserProductCheckDTO : BaseDTO
	{
		/// <summary>
		/// 再課金可否。
		/// </summary>
		public bool IsAvailable = false;

		/// <summary>
		/// 再課金不可の理由。
		/// </summary>
		public long? ErrorCode = null;

		/// <summary>
		/// 該当する商品グループの支払回数。
		/// </summary>
		public long? PaymentCount = null;


		/// <summary>
		/// 更新。
		/// </summary>
		/// <param name="json">JSON文字列。</param>
		public UserProductCheckDTO(string json)
		{
			// 情報を更新。
			base.Update(json);
			// On a non-OK response the fields keep their defaults: IsAvailable false, ErrorCode
			// and PaymentCount null.
			if (!isOK()) return;
			IsAvailable = (bool)deserializedData["isAvailable"];
			// errorCode and count are read only when non-null, so a JSON null leaves the nullable
			// field empty instead of failing the cast.
			if (deserializedData["errorCode"] != null)
				ErrorCode = (long)deserializedData["errorCode"];
			if (deserializedData["count"] != null)
				PaymentCount = (long)deserializedData["count"];

		}
	}
}
