using System;
using UnityEngine;

namespace Gallerex.GALLANO
{
	/// <summary>
	/// 端末に残す課金情報（PlayerPrefs）。
	/// 最後の購入の課金管理ID・購入状態・価格と、今月の購入額を持つ。
	/// </summary>
	public class DataStore
	{
		const string KEY_TRANSACTION = "Gallerex.GALLANO.DataStore.Transaction";
		const string KEY_STATUS = "Gallerex.GALLANO.DataStore.Status";
		const string KEY_PRICE = "Gallerex.GALLANO.DataStore.Price";
		const string KEY_MONTH = "Gallerex.GALLANO.DataStore.Month";
		const string KEY_MONTHLY_PURCHASE = "Gallerex.GALLANO.DataStore.MonthlyPurchase";

		private DataStore() {}

		/// <summary>
		/// 最後の購入の課金管理ID。購入したことがなければ空文字。
		/// </summary>
		public static string ReadTransaction()
		{
			return PlayerPrefs.GetString(KEY_TRANSACTION, string.Empty);
		}

		/// <summary>
		/// 最後の購入の状態。購入したことがなければPURCHASED（再開する購入なし）。
		/// </summary>
		public static TransactionStatus ReadStatus()
		{
			return (TransactionStatus)PlayerPrefs.GetInt(KEY_STATUS, (int)TransactionStatus.PURCHASED);
		}

		/// <summary>
		/// 課金管理登録した購入を購入処理中として残す。
		/// </summary>
		public static void WriteTransaction(string transactionID, long price)
		{
			PlayerPrefs.SetString(KEY_TRANSACTION, transactionID);
			PlayerPrefs.SetInt(KEY_PRICE, (int)price);
			PlayerPrefs.SetInt(KEY_STATUS, (int)TransactionStatus.Proceeded);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// 購入処理中の購入を購入完了にし、その価格を今月の購入額に足す。
		/// </summary>
		public static void WritePurchased()
		{
			long amount = ReadMonthlyPurchase() + PlayerPrefs.GetInt(KEY_PRICE, 0);
			PlayerPrefs.SetString(KEY_MONTH, CurrentMonth());
			PlayerPrefs.SetInt(KEY_MONTHLY_PURCHASE, (int)amount);
			PlayerPrefs.SetInt(KEY_STATUS, (int)TransactionStatus.PURCHASED);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// 今月の購入額。月が変わると0。
		/// </summary>
		public static long ReadMonthlyPurchase()
		{
			if (PlayerPrefs.GetString(KEY_MONTH, string.Empty) != CurrentMonth())
			{
				return 0;
			}
			return PlayerPrefs.GetInt(KEY_MONTHLY_PURCHASE, 0);
		}

		static string CurrentMonth()
		{
			return DateTime.Now.ToString("yyyyMM");
		}
	}
}
