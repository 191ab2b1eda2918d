/*
 * Registers a device push token for a user with the server and saves the request locally after a
 * successful reply. PushNotificationRegister follows the ConnBase pattern: Start sets the endpoint
 * path and tag, the GET builder puts uid, push_ver, token and the base fields into a query string,
 * and the POST builder puts the same keys into m_conn_data. ProcessJSON reads only the base reply
 * fields, and the response type carries no fields of its own. Two FileIO handles are held and
 * exposed through getters so other code can reach the stored registration.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace WELNORO
{
	// ///////////////////////////////////////////////////
	// POST DATA STRUCT
	[System.Serializable]
	public class PushNotificationRegisterRequestData
	{
		public string uid;
		public string push_ver;
		public string token;

		public PushNotificationRegisterRequestData ()
		{
		}

		public PushNotificationRegisterRequestData (PushNotificationRegisterRequestData in_data)
		{
			uid				= in_data.uid;
			push_ver        = in_data.push_ver;
			token     		= in_data.token;
		}
	}

	// ///////////////////////////////////////////////////
	// POST DATA RETURN STRUCT
	//
	[System.Serializable]
	public class PushNotificationRegisterResponseData
	{
		/// <summary>
		/// No endpoint-specific fields: only succ, errorMsg and runtime are read from the reply,
		/// and they go into the base data.
		/// </summary>
		public PushNotificationRegisterResponseData ()
		{
		}
		
		public PushNotificationRegisterResponseData (PushNotificationRegisterResponseData in_data)
		{
		}
	}

	// ///////////////////////////////////////////////////
	// POST DATA MAIN CLASS
	//
	public class PushNotificationRegister
		: ConnBase<PushNotificationRegisterRequestData, PushNotificationRegisterResponseData>
	{
		private FileIO<PushNotificationRegisterRequestData> file_request = new FileIO<PushNotificationRegisterRequestData> ("PushNotificationRegisterRequestData", "PushNotificationRegisterRequestData.dat");
		private FileIO<PushNotificationRegisterResponseData> file_response = new FileIO<PushNotificationRegisterResponseData> ("PushNotificationRegisterResponseData", "PushNotificationRegisterResponseData.dat");

		/// <summary>
		/// Returns the same FileIO instance that ProcessJSON writes to after a successful
		/// registration.
		/// </summary>
		public FileIO<PushNotificationRegisterRequestData> GetRequestFile()
		{
			return file_request;
		}

		public FileIO<PushNotificationRegisterResponseData> GetResponseFile()
		{
			return file_response;
		}

		public PushNotificationRegister ()
		{

		}

		/// <summary>
		/// Must run before either builder, since both read the m_base_url set here.
		/// </summary>
		public void Start ()
		{
			m_class_name = "PushNotificationRegister";
			m_base_url = "/app/push";
			m_tag = "sdkapi_push_notification_register";
		}


		public override void CreateHttpHeaders ()
		{
			
		}

		#region 組url跟傳送資料
		public override void CreateHttpRequestString ()
		{
			m_eConnectStatus = eConnectStatus.kCreateRequestString;

			// 1024 is only the starting capacity. StringBuilder grows beyond it if the token and
			// other values run longer.
			StringBuilder sb = new StringBuilder (1024);
			
			sb.Append ("https://");
			sb.Append (m_sdk_url);
			sb.Append (m_base_url);
			sb.Append ("?uid=");
			sb.Append (m_request_data.uid);
			sb.Append ("&push_ver=");
			sb.Append (m_request_data.push_ver);
			sb.Append ("&token=");
			sb.Append (m_request_data.token);

			sb.Append ("&os_sys=");
			sb.Append (m_request_base_data.os_sys);
			sb.Append ("&game=");
			sb.Append (m_request_base_data.game_name);
			sb.Append ("&system_number=");
			sb.Append (m_request_base_data.system_number);	
			sb.Append ("&device_id=");
			sb.Append (m_request_base_data.device_id);
			sb.Append ("&game_version=");
			sb.Append (m_request_base_data.game_version);
			sb.Append ("&timestamp=");
			sb.Append (m_request_base_data.timestamp);
			sb.Append ("&ip=");
			sb.Append (m_request_base_data.ip);
			
			m_conn_url = sb.ToString ();
		}
		
		public override void CreateHttpRequestData ()
		{
			m_eConnectStatus = eConnectStatus.kCreateRequestData;
			
			StringBuilder sb = new StringBuilder (256);
			
			sb.Append ("https://");
			sb.Append (m_sdk_url);
			sb.Append (m_base_url);
			
			m_conn_url = sb.ToString ();
			// A new dictionary on each call keeps repeated calls from throwing on duplicate keys
			// in Dictionary.Add.
			m_conn_data = new Dictionary<string, string> ();
			m_conn_data.Add ("uid", m_request_data.uid);
			m_conn_data.Add ("push_ver", m_request_data.push_ver);
			m_conn_data.Add ("token", m_request_data.token);

			m_conn_data.Add ("os_sys", m_request_base_data.os_sys);
			m_conn_data.Add ("game", m_request_base_data.game_name);
			m_conn_data.Add ("system_number", m_request_base_data.system_number);
			m_conn_data.Add ("device_id", m_request_base_data.device_id);
			m_conn_data.Add ("game_version", m_request_base_data.game_version);
			m_conn_data.Add ("timestamp", m_request_base_data.timestamp);
			m_conn_data.Add ("ip", m_request_base_data.ip);
		}
		#endregion 組url跟傳送資料
				
		#region 解析資料
		/// <summary>
		/// Parses succ, errorMsg and runtime, sending any missing one to CannotFindBaseDataField,
		/// then decides whether to persist the request.
		/// </summary>
		public override void ProcessJSON (string rawJSON)
		{
			m_eConnectStatus = eConnectStatus.kParseData;
			m_bParseError = false;

			JSONObject json = new JSONObject (rawJSON, -2, false, false);

			json.GetField ("succ", (JSONObject json_data) => {
				PutBaseDataIn ("succ", json_data.i.ToString ());
			}, CannotFindBaseDataField);

			json.GetField ("errorMsg", (JSONObject json_data) => {
				PutBaseDataIn ("errorMsg", json_data.str);
			}, CannotFindBaseDataField);

			json.GetField ("runtime", (JSONObject json_data) => {
				PutBaseDataIn ("runtime", json_data.f.ToString ());
			}, CannotFindBaseDataField);

			// Reads m_response_base_data.succ after the lookups above. Only exactly 1 counts as
			// success, so 0 or any other code skips the save.
			if (1 == m_response_base_data.succ)
			{
				// Persists the request just sent (uid, push_ver, token) through file_request. On a
				// failed reply this call is skipped and the file is not written here.
				file_request.SaveDataToFile (m_request_data, true);
			}
		}

		public override void ProcessError (string ErrorMessage)
		{
		}
		
		#endregion 解析資料

		#region 資料填入
		/// <summary>
		/// Does nothing, because the reply carries no fields beyond the base ones parsed in
		/// ProcessJSON.
		/// </summary>
		protected override void PutDataIn (string field_name, string field_data)
		{
		}		
		#endregion 資料填入
	}
}
