/*
 * Carries the common string values a request needs, such as OS, game, device, version, timestamp
 * and IP, as public Serializable fields; the copy constructor lets one filled-in instance seed
 * another.
 */
using UnityEngine;
using LitJson;
using System;					//DateTime用
using System.Globalization;		//CultureInfoClass用

namespace WELNORO
{
	/* リクエストに必要な共通値 */
	[Serializable]
	public class RequestBase {

		//******************** 各種変数 ********************
		public string	os_sys;			//OS情報
		public string	game_name;		//ゲーム名
		public string	system_number;	//機種番号
		public string	device_id;		//デバイスID
		public string	game_version;	//ゲームバージョン
		public string	timestamp;		//タイムスタンプ

		public string	ip;				//IPアドレス
		//***************************************************



		//******************** 関数 ********************
		/* コンストラクタ */
		public RequestBase()
		{
		}
		/* コンストラクタ(入力値あり) */
		public RequestBase( RequestBase in_data )
		{
			// Every field is read from in_data with no check, so passing null throws
			// NullReferenceException before any field is set.
			os_sys			= in_data.os_sys;
			game_name		= in_data.game_name;
			system_number	= in_data.system_number;
			device_id		= in_data.device_id;
			game_version	= in_data.game_version;
			timestamp		= in_data.timestamp;

			// With ip included, all seven fields declared here are copied, so a copy matches its
			// source.
			ip		= in_data.ip;
		}
		//***************************************************
	}
}
