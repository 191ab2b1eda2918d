/*
 * Sends an email and password to the email_login endpoint through ConnBase and reads back the
 * account identifiers. Start sets the class name, path and tag that both request builders use, so
 * it must run before them. CreateHttpRequestString packs everything into one query string, while
 * CreateHttpRequestData produces a base URL plus a dictionary. ProcessJSON stores succ, errorMsg
 * and runtime through PutBaseDataIn, sends sign straight to PutDataIn, and hands email_id and uid,
 * as raw JSON values, to PutDataIn_ID_WithCheckDataType.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace WELNORO
{
	#region Request Data

	/*
	 	See SDK comment rules. Response data must follow spec. Optional field from sdk can be put in
	 */

	#endregion

	#region Response Data

	/*
		See SDK comment rules. Response data must follow spec. Optional field from sdk can be put in
	 */
	/*
	 	不知道為什麼，不能和其他的資料放在這一個檔案內，
	 			不然會在工具的 parser 的時候出錯
			不能和 namespace 放在一起
	 */
	#endregion

	public class EmailLogin : ConnBase<EmailLoginRequestData, EmailLoginResponseData> 
	{
		private FileIO<EmailLoginRequestData> file_request = new FileIO<EmailLoginRequestData>("EmailLoginRequestData", "EmailLogin_Request.dat");
		private FileIO<EmailLoginResponseData> file_response = new FileIO<EmailLoginResponseData>("EmailLoginResponseData", "EmailLogin_Response.dat");

		public EmailLogin(){

		}

		public void Start()
		{
			m_class_name = "EmailLogin";

			// This path is appended after m_sdk_url by both request builders.
			m_base_url = "/app/email_login";

			m_tag = "sdkapi_email_login";
		}

		#region implemented abstract members of ConnBase

		public override void CreateHttpHeaders ()
		{
		}

		public override void CreateHttpRequestString ()
		{
			m_eConnectStatus = eConnectStatus.kCreateRequestString;

			StringBuilder sb = new StringBuilder(256);

			sb.Append("https://");
			sb.Append(m_sdk_url);
			sb.Append(m_base_url);

			sb.Append("?email=");
			// Only email and password are escaped here; for example a password p&w=1 becomes
			// p%26w%3D1, so it cannot end its parameter early. A null email or password makes
			// EscapeDataString throw ArgumentNullException, and the m_request_base_data values
			// that follow are appended as they are.
			sb.Append(System.Uri.EscapeDataString(m_request_data.email));

			sb.Append("&passwd=");
			sb.Append(System.Uri.EscapeDataString(m_request_data.password));

			sb.Append("&os_sys=");
			sb.Append(m_request_base_data.os_sys);

			sb.Append("&game=");
			sb.Append(m_request_base_data.game_name);

			sb.Append("&system_number=");
			sb.Append(m_request_base_data.system_number);

			sb.Append("&device_id=");
			sb.Append(m_request_base_data.device_id);

			sb.Append("&game_version=");
			sb.Append(m_request_base_data.game_version);

			sb.Append("&timestamp=");
			sb.Append(m_request_base_data.timestamp);

			sb.Append("&ip=");
			sb.Append(m_request_base_data.ip);

			m_conn_url = sb.ToString();
		}

		public override void CreateHttpRequestData ()
		{
			m_eConnectStatus = eConnectStatus.kCreateRequestData;

			StringBuilder sb = new StringBuilder(128);

			sb.Append("https://");
			sb.Append(m_sdk_url);
			sb.Append(m_base_url);

			m_conn_url = sb.ToString();


			// A new dictionary is made on each call, so Add never meets an earlier key; password
			// is stored under passwd to match the query string, and the values go in unescaped.
			m_conn_data = new Dictionary<string, string> ();
			m_conn_data.Add("email", m_request_data.email);
			m_conn_data.Add("passwd", m_request_data.password);

			m_conn_data.Add("os_sys", m_request_base_data.os_sys);
			m_conn_data.Add("game", m_request_base_data.game_name);
			m_conn_data.Add("system_number", m_request_base_data.system_number);
			m_conn_data.Add("device_id", m_request_base_data.device_id);
			m_conn_data.Add("game_version", m_request_base_data.game_version);
			m_conn_data.Add("timestamp", m_request_base_data.timestamp);
			m_conn_data.Add("ip", m_request_base_data.ip);
		}

		public override void ProcessJSON (string rawJSON)
		{
			m_eConnectStatus = eConnectStatus.kParseData;

			ResetFlags();

			JSONObject j = new JSONObject(rawJSON);

			//base data include succ, errorMsg, runtime
			j.GetField("succ", delegate(JSONObject json_data) {
				// A missing base field calls CannotFindBaseDataField, while the email_id, sign and
				// uid fields below call CannotFindDataField when missing.
				PutBaseDataIn("succ", json_data.i.ToString());
			}, CannotFindBaseDataField);

			j.GetField("errorMsg", delegate(JSONObject json_data) {
				PutBaseDataIn("errorMsg", json_data.str);
			}, CannotFindBaseDataField);

			j.GetField("runtime", delegate(JSONObject json_data) {
				// Like succ, runtime is stored as text, here from its float value converted with
				// the current culture.
				PutBaseDataIn("runtime", json_data.f.ToString());
			}, CannotFindBaseDataField);

			//data part
			j.GetField ("email_id", delegate(JSONObject json_data) {
				// email_id and uid pass the whole JSONObject rather than a string, which leaves
				// the handling of the value's type to PutDataIn_ID_WithCheckDataType.
				PutDataIn_ID_WithCheckDataType("email_id", json_data);
			}, CannotFindDataField);

			j.GetField ("sign", delegate(JSONObject json_data) {
				// sign is taken as a string and ends up in email_sign through PutDataIn.
				PutDataIn("sign", json_data.str);
			}, CannotFindDataField);

			j.GetField ("uid", delegate(JSONObject json_data) {
				PutDataIn_ID_WithCheckDataType("uid", json_data);
			}, CannotFindDataField);
		}

		public override void ProcessError (string ErrorMessage)
		{
		}


		protected override void PutDataIn (string field_name, string field_data)
		{
			// Maps JSON field names to response fields: email_id and uid keep their names, sign
			// goes to email_sign, and any other name is ignored without error.
			if (field_name.Equals ("email_id")) {
				m_response_data.email_id = field_data;
			} else if (field_name.Equals ("sign")) {
				m_response_data.email_sign = field_data;
			} else if (field_name.Equals ("uid")) {
				m_response_data.uid = field_data;
			} else {
				return;
			}
		}

		#endregion
	}
}
