/*
 * Sends a purchase receipt to the server for verification and reads back a transaction id. Payment
 * plugs into ConnBase. Start fills in the class name, endpoint path and tag, which both request
 * builders then read, so it must run before them. CreateHttpRequestString puts every field into a
 * GET query string. CreateHttpRequestData builds a bare URL plus a POST form dictionary with the
 * same keys, and both builders append the shared base fields from m_request_base_data after the
 * payment fields. ProcessJSON parses the reply, sending succ, errorMsg and runtime to the base
 * data and id toward PaymentResponseData.tid.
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
	public class PaymentRequestData
	{
		public string uid;//Visitor的uid(必填）
		public string sid; //SSID（必填）
		public string apps_order_id; //業者的訂單編號（必填）
		public string receipt; //購買憑證（必填）
		public string signature; //購買憑證簽章（必填）

		public PaymentRequestData ()
		{
		}

		/// <summary>
		/// Field-by-field copy. All five fields are immutable strings, so the copy shares no
		/// mutable state with in_data. A null in_data throws NullReferenceException.
		/// </summary>
		public PaymentRequestData (PaymentRequestData in_data)
		{
			uid					= in_data.uid;
			sid					= in_data.sid;
			apps_order_id		= in_data.apps_order_id;
			receipt				= in_data.receipt;
			signature			= in_data.signature;
		}
	}

	// ///////////////////////////////////////////////////
	// POST DATA RETURN STRUCT
	//
	[System.Serializable]
	public class PaymentResponseData
	{
		public string tid;
		// SDK交易編號 

		public PaymentResponseData ()
		{
		}
		
		/// <summary>
		/// Copies only tid; a null in_data throws NullReferenceException.
		/// </summary>
		public PaymentResponseData (PaymentResponseData in_data)
		{
			tid = in_data.tid;
		}
	}


	// ///////////////////////////////////////////////////
	// POST DATA MAIN CLASS
	//
	public class Payment
		: ConnBase<PaymentRequestData, PaymentResponseData>
	{
		private FileIO<PaymentRequestData> file_request = new FileIO<PaymentRequestData> ("PaymentRequestData", "PaymentRequestData.dat");
		private FileIO<PaymentResponseData> file_response = new FileIO<PaymentResponseData> ("PaymentResponseData", "PaymentResponseData.dat");

		public Payment ()
		{

		}

		/// <summary>
		/// Sets the values the builders read. m_base_url in particular is appended to every URL, so
		/// calling a builder before this yields a URL without the endpoint path.
		/// </summary>
		public void Start ()
		{
			m_class_name = "Payment";
			m_base_url = "/app/payment";
			m_tag = "sdkapi_payment";
		}


		public override void CreateHttpHeaders ()
		{
			
		}

		#region 組url跟傳送資料
		public override void CreateHttpRequestString ()
		{
			m_eConnectStatus = eConnectStatus.kCreateRequestString;
			StringBuilder sb = new StringBuilder (256);
			
			sb.Append ("https://");
			sb.Append (m_sdk_url);
			sb.Append (m_base_url);
			sb.Append ("?uid=");
			sb.Append (m_request_data.uid);
			sb.Append ("&sid=");
			sb.Append (m_request_data.sid);
			// The wire name is appsorderid without underscores, matching the POST key below, so
			// the server receives this name rather than apps_order_id.
			sb.Append ("&appsorderid=");
			sb.Append (m_request_data.apps_order_id);
			sb.Append ("&receipt=");
			sb.Append (m_request_data.receipt);
			sb.Append ("&signature=");
			sb.Append (m_request_data.signature);
			
			// Base fields follow the request-specific ones; game_name goes out under the key game.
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
			// A new dictionary on each call means repeated calls never hit Dictionary.Add's
			// duplicate-key exception. Keys and their order mirror the GET query string.
			m_conn_data = new Dictionary<string, string> ();
			m_conn_data.Add ("uid", m_request_data.uid);
			m_conn_data.Add ("sid", m_request_data.sid);
			m_conn_data.Add ("appsorderid", m_request_data.apps_order_id);
			m_conn_data.Add ("receipt", m_request_data.receipt);
			m_conn_data.Add ("signature", m_request_data.signature);
			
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
		/// Each GetField runs its lambda when the key exists and the listed handler otherwise. A
		/// missing base field therefore goes to CannotFindBaseDataField, and a missing id goes to
		/// CannotFindDataField. succ is read as an integer and runtime as a float, and both are
		/// turned into strings before being stored.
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

			json.GetField ("id", (JSONObject json_data) => {
				PutDataIn_ID_WithCheckDataType ("id", json_data);
			}, CannotFindDataField);
		}

		public override void ProcessError (string ErrorMessage)
		{
		}

		#endregion 解析資料

		#region 資料填入
		/// <summary>
		/// Only the name id is mapped, into tid; any other name leaves m_response_data unchanged.
		/// </summary>
		protected override void PutDataIn (string field_name, string field_data)
		{
			if (field_name.Equals ("id"))
				m_response_data.tid = field_data;
			else
				return;
		}		
		#endregion 資料填入
	}
}
