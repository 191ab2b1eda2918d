/*
 * Parses transaction and currency balance replies from the server into typed fields, reading them
 * only when the reply's status is ok.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Gallerex.GALLANO;

namespace Gallerex.Impl
{
	public class TransactionDTO : BaseDTO
	{
		public string Status;
		
		public string TransactionID;

		public long Time; // millisecond
		
		public string RID;

		public TransactionDTO(string json)
		{
			// Update is BaseDTO's virtual parse; on a non-ok reply the fields stay at their
			// defaults and error is filled instead.
			Update(json);
			if(isOK() == false)
			{
				return;
			}

			Status = (string)deserializedData["status"];
			TransactionID = (string)deserializedData["transaction_id"];
			Time = (long)deserializedData["time"];
			RID = (string)deserializedData["rid"];
		}
	}
	
	/// <summary>
	/// 通貨残高情報
	/// </summary>
	public class BalanceDTO : BaseDTO
	{
		/// <summary>
		/// 通貨残高情報
		/// </summary>
		private Balance[] balances;
		
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name='json'>
		/// 通貨残高情報JSONデータ
		/// </param>
		public BalanceDTO(string json)
		{
			//JSONをDictionaryにデシリアライズ
			deserializedData = (IDictionary)Json.Deserialize(json);
			
			//エラーチェック
			if(isOK() == false)
			{
				// balances stays null here, so Balances returns null for an error reply.
				return;
			}

			//***********
			// 通貨残高情報を設定
			//***********
			balances = new Balance[((IList)deserializedData["currency_categories"]).Count];		
				
			// Starts at -1 because it is incremented at the top of each pass, which gives the
			// first category index 0.
			int i = -1;
			foreach (IDictionary currency_categories in (IList)deserializedData["currency_categories"])
			{
				i++;
				long currency_category_id = (long)currency_categories["currency_category_id"];
				balances[i] = new Balance();
				

				foreach(IDictionary currency in (IList)currency_categories["currencies"])
				{
					long currency_id      = (long)currency["currency_id"];
					long currency_balance = (long)currency["currency_balance"];
					// Currency 1 sets free. Currencies 2 and 3 set charge only on the matching
					// platform, so another platform's paid balance is ignored. Other ids are
					// skipped, and a repeated id overwrites the earlier value.
					switch(currency_id)
					{
					case ENV.CURRENCY_FREE:
							balances[i].free = currency_balance;
							break;
						case ENV.CURRENCY_IPHONE:
							if(Settings.TargetPlatform == RuntimePlatform.IPhonePlayer){
							balances[i].charge = currency_balance;
						}
						break;
						case ENV.CURRENCY_ANDROID:
							if(Settings.TargetPlatform == RuntimePlatform.Android){
							balances[i].charge = currency_balance;
						}
						break;
					}	
				}
			}
		}
		
		/// <summary>
		/// 通貨残高情報
		/// </summary>
		public Balance[] Balances {
			get { return balances; }
		}
	}
}
