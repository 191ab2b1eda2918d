/*
 * Carries the status shared by responses: an integer success state, an error message and a
 * processing time, as public Serializable fields, with a constructor copying all three from
 * another instance.
 */
using UnityEngine;
using LitJson;
using System;					//DateTime用
using System.Globalization;		//CultureInfoClass用

namespace WELNORO
{
	/* レスポンスに共通する値 */
	[Serializable]
	public class ResponseBase {

		//******************** 各種変数 ********************
		public int		succ;			//成功状態
		public string	error_msg;		//エラーメッセージ
		public string	process_time;	//処理時間
		//***************************************************



		//******************** 関数 ********************
		/* コンストラクタ */
		public ResponseBase()
		{
		}
		/* コンストラクタ(入力値あり) */
		public ResponseBase( ResponseBase in_data )
		{
			// A null in_data throws NullReferenceException on this first read.
			succ		= in_data.succ;
			error_msg	= in_data.error_msg;
			process_time= in_data.process_time;
		}
		//***************************************************
	}
}
