/*
 * Builds and parses the request sent to the email_forget endpoint on top of ConnBase.
 * EmailForgetRequestData carries the address, and EmailForget combines it with the shared
 * m_request_base_data fields in one of two forms: a single query-string URL, or a base URL plus a
 * key/value dictionary. Both builders read the path that Start sets, so Start has to run before
 * either of them. ProcessJSON reads only the shared succ, errorMsg and runtime fields, because the
 * response type holds no data of its own.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

namespace WELNORO {
	// ================================================
	// Request And Response class
	//
	[System.Serializable ()]
	public class EmailForgetRequestData {
		/// <summary>
		/// Address the request is about; it is sent under the key email in both request forms and
		/// is escaped only in the query string.
		/// </summary>
		public string email;
		//
		public EmailForgetRequestData (){
		}
		/// <summary>
		/// Copies the single field across; a null in_data throws NullReferenceException.
		/// </summary>
		public EmailForgetRequestData (EmailForgetRequestData in_data){
			this.email = in_data.email;
		}
	}
	//
	[System.Serializable ()]
	public class EmailForgetResponseData {
		//
		public EmailForgetResponseData (){
		}
		/// <summary>
		/// There is nothing to copy because the response defines no fields, so the result matches
		/// the empty constructor.
		/// </summary>
		public EmailForgetResponseData (EmailForgetResponseData in_data){
		}
	}

	// ================================================
	// request class
	//
	public class EmailForget : ConnBase<EmailForgetRequestData, EmailForgetResponseData> {
		// for testing
		private FileIO<EmailForgetRequestData> file_request = new FileIO<EmailForgetRequestData>("EmailForgetRequestData", "EmailForget_Request.dat");
		private FileIO<EmailForgetResponseData> file_response = new FileIO<EmailForgetResponseData>("EmailForgetResponseData", "EmailForget_Response.dat");
		// ================================================
		// initial values
		//
		public EmailForget () {
		}
		//
		public void Start () {
			// Both URL builders read m_base_url as the path that follows m_sdk_url, so these
			// values must be set before either builder runs.
			m_class_name = "EmailForget";
			m_base_url = "/app/email_forget";
			m_tag = "sdkapi_email_forget";
		}
		// ================================================
		// override
		//
		public override void CreateHttpHeaders () {
		}
		//
		public override void CreateHttpRequestString () {
			// The stage is recorded before any building, so m_eConnectStatus shows which step was
			// last entered.
			m_eConnectStatus = eConnectStatus.kCreateRequestString;

			StringBuilder url_str_builder = new StringBuilder(1024);
			url_str_builder.Append("https://");
			url_str_builder.Append(m_sdk_url);
			url_str_builder.Append(m_base_url);
			url_str_builder.Append("?email="); url_str_builder.Append(EscapeQueryValue(m_request_data.email));
			url_str_builder.Append("&os_sys="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.os_sys));
			// The key sent is game, while the value comes from game_name.
			url_str_builder.Append("&game="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.game_name));
			url_str_builder.Append("&system_number="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.system_number));
			url_str_builder.Append("&device_id="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.device_id));
			url_str_builder.Append("&game_version="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.game_version));
			url_str_builder.Append("&timestamp="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.timestamp));
			url_str_builder.Append("&ip="); url_str_builder.Append(EscapeQueryValue(m_request_base_data.ip));

			m_conn_url = url_str_builder.ToString();
		}
		//
		public override void CreateHttpRequestData () {
			m_eConnectStatus = eConnectStatus.kCreateRequestData;

			// Here the URL has no query part, and the same values go into m_conn_data under the
			// same keys that the query string uses.
			StringBuilder url_str_builder = new StringBuilder(128);
			url_str_builder.Append("https://");
			url_str_builder.Append(m_sdk_url);
			url_str_builder.Append(m_base_url);

			m_conn_url = url_str_builder.ToString();

			// set HTTP request data
			m_conn_data = new Dictionary<string,string>();  // clear
			m_conn_data.Add("email", m_request_data.email);
			m_conn_data.Add("os_sys", m_request_base_data.os_sys);
			m_conn_data.Add("game", m_request_base_data.game_name);
			m_conn_data.Add("system_number", m_request_base_data.system_number);
			m_conn_data.Add("device_id", m_request_base_data.device_id);
			m_conn_data.Add("game_version", m_request_base_data.game_version);
			m_conn_data.Add("timestamp", m_request_base_data.timestamp);
			m_conn_data.Add("ip", m_request_base_data.ip);
		}
		//
		public override void ProcessJSON (string rawJSON) {
			m_eConnectStatus = ConnBase<EmailForgetRequestData, EmailForgetResponseData>.eConnectStatus.kParseData;

			// ResetFlags is called before any field from this response is stored.
			ResetFlags ();

			JSONObject baseJSON = new JSONObject(rawJSON);

			// BaseData ----
			baseJSON.GetField("succ", delegate(JSONObject json_data) {
				// Each field that is present goes to its handler, and a missing one calls
				// CannotFindBaseDataField instead; succ is read as an integer and stored as text,
				// so 1 becomes "1".
				PutBaseDataIn ("succ", json_data.i.ToString());
			}, CannotFindBaseDataField);

			baseJSON.GetField("errorMsg", delegate(JSONObject json_data) {
				PutBaseDataIn ("errorMsg", json_data.str);
			}, CannotFindBaseDataField);

			baseJSON.GetField("runtime", delegate(JSONObject json_data) {
				// runtime is read as a float and converted with the current culture, so 0.5 may be
				// stored as "0,5" on some locales.
				PutBaseDataIn ("runtime", json_data.f.ToString());
			}, CannotFindBaseDataField);
		}

		public override void ProcessError (string ErrorMessage) {

		}
		// ================================================
		// private
		//
		protected override void PutDataIn (string field_name, string field_data) {
		}
		//
		private static string EscapeQueryValue (string value) {
			// Null passes through as null, which StringBuilder.Append adds as nothing, giving an
			// empty value such as email=; Uri.EscapeDataString itself would throw
			// ArgumentNullException on null.
			return value == null ? null : Uri.EscapeDataString(value);
		}
	}
}
