/*
 * Email binding request on top of ConnBase. Start sets the endpoint path, and the two builders
 * turn the request data and the request base data into either a GET URL with escaped query values
 * or a POST field set. Both send the same eleven parameters, with password sent as "passwd" and
 * fast_sign as "sign". ProcessJSON reads succ, errorMsg and runtime into the base response and
 * email_id, sign and uid into EmailBindResponseData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

namespace WELNORO {
	// ================================================
	// request class
	//
	public class EmailBind : ConnBase<EmailBindRequestData, EmailBindResponseData> {
		// for testing
		private FileIO<EmailBindRequestData> file_request = new FileIO<EmailBindRequestData>("EmailBindRequestData", "EmailBind_Request.dat");
		private FileIO<EmailBindResponseData> file_response = new FileIO<EmailBindResponseData>("EmailBindResponseData", "EmailBind_Response.dat");
		// ================================================
		// initial values
		//
		public EmailBind () {
		}
		//
		public void Start () {
			// Start runs as a Unity message, so ConnectToSDK must not be called before it; with
			// m_base_url still null, StringBuilder.Append adds nothing and the URL would end at
			// the host.
			m_class_name = "EmailBind";
			m_base_url = "/app/email_bind";
			m_tag = "sdkapi_email_bind";
		}
		// ================================================
		// override
		//
		public override void CreateHttpHeaders () {
		}
		//
		public override void CreateHttpRequestString () {
			// Every value goes through EscapeQueryValue, so for example an email "a b@c" becomes
			// "a%20b%40c". A null value yields an empty parameter such as "email=".
			m_eConnectStatus = eConnectStatus.kCreateRequestString;

			StringBuilder url_str_builder = new StringBuilder(1024);
			url_str_builder.Append("https://");
			url_str_builder.Append(m_sdk_url);
			url_str_builder.Append(m_base_url);
			url_str_builder.Append("?fast_id="); url_str_builder.Append(EscapeQueryValue(m_request_data.fast_id));
			url_str_builder.Append("&email="); url_str_builder.Append(EscapeQueryValue(m_request_data.email));
			url_str_builder.Append("&passwd="); url_str_builder.Append(EscapeQueryValue(m_request_data.password));
			url_str_builder.Append("&os_sys="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.os_sys));
			url_str_builder.Append("&game="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.game_name));
			url_str_builder.Append("&system_number="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.system_number));
			url_str_builder.Append("&device_id="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.device_id));
			url_str_builder.Append("&game_version="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.game_version));
			url_str_builder.Append("&timestamp="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.timestamp));
			url_str_builder.Append("&ip="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.ip));
			url_str_builder.Append("&sign="); url_str_builder.Append(EscapeQueryValue(m_request_data.fast_sign));

			m_conn_url = url_str_builder.ToString();
		}
		//
		public override void CreateHttpRequestData () {
			// For POST the URL holds only host and path; the fields go into a new dictionary, and
			// WWWForm encodes them when POST sends them.
			m_eConnectStatus = eConnectStatus.kCreateRequestData;

			StringBuilder url_str_builder = new StringBuilder(128);
			url_str_builder.Append("https://");
			url_str_builder.Append(m_sdk_url);
			url_str_builder.Append(m_base_url);

			m_conn_url = url_str_builder.ToString();

			// set HTTP request data
			m_conn_data = new Dictionary<string,string>();  // clear
			m_conn_data.Add("fast_id", m_request_data.fast_id);
			m_conn_data.Add("email", m_request_data.email);
            m_conn_data.Add("passwd", m_request_data.password);
			m_conn_data.Add("os_sys", m_request_base_data.os_sys);
			m_conn_data.Add("game", m_request_base_data.game_name);
			m_conn_data.Add("system_number", m_request_base_data.system_number);
			m_conn_data.Add("device_id", m_request_base_data.device_id);
			m_conn_data.Add("game_version", m_request_base_data.game_version);
			m_conn_data.Add("timestamp", m_request_base_data.timestamp);
			m_conn_data.Add("ip", m_request_base_data.ip);
			m_conn_data.Add("sign", m_request_data.fast_sign);
		}
		//
		public override void ProcessJSON (string rawJSON) {
			// GetField runs the delegate when the field exists and the given not-found callback
			// otherwise. succ is read as an integer, errorMsg as a string and runtime as a float
			// converted to text.
			m_eConnectStatus = ConnBase<EmailBindRequestData, EmailBindResponseData>.eConnectStatus.kParseData;

			ResetFlags ();

			JSONObject baseJSON = new JSONObject(rawJSON);

			// BaseData ----
			baseJSON.GetField("succ", delegate(JSONObject json_data) {
				PutBaseDataIn ("succ", json_data.i.ToString());
			}, CannotFindBaseDataField);

			baseJSON.GetField("errorMsg", delegate(JSONObject json_data) {
				PutBaseDataIn ("errorMsg", json_data.str);
			}, CannotFindBaseDataField);

			baseJSON.GetField("runtime", delegate(JSONObject json_data) {
				PutBaseDataIn ("runtime", json_data.f.ToString());
			}, CannotFindBaseDataField);

			// Data ----
			baseJSON.GetField("email_id", delegate(JSONObject json_data) {
				// IDs may arrive as numbers or strings; see PutDataIn_ID_WithCheckDataType.
				PutDataIn_ID_WithCheckDataType("email_id", json_data);
			}, CannotFindDataField);

			baseJSON.GetField("sign", delegate(JSONObject json_data) {
				PutDataIn ("sign", json_data.str);
			}, CannotFindDataField);

			baseJSON.GetField("uid", delegate(JSONObject json_data) {
				PutDataIn_ID_WithCheckDataType("uid", json_data);
			}, CannotFindDataField);
		}

		/// <summary>
		/// Leaves succ at 0, so WaitForRequest reports any transport error through OnError.
		/// </summary>
		public override void ProcessError (string ErrorMessage) {

		}
		// ================================================
		// private
		//
		protected override void PutDataIn (string field_name, string field_data) {
			// The reply's "sign" is stored as email_sign; names that do not match are ignored.
			if (field_name.Equals("email_id")) {
				m_response_data.email_id = field_data;
			}
			if (field_name.Equals("sign")) {
				m_response_data.email_sign = field_data;
			}
			if (field_name.Equals("uid")) {
				m_response_data.uid = field_data;
			}
		}
		//
		private static string EscapeQueryValue (string value) {
			// Uri.EscapeDataString throws on null, so null is passed through and
			// StringBuilder.Append then adds nothing.
			return value == null ? null : Uri.EscapeDataString(value);
		}
	}
}
