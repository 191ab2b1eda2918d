/*
 * Signs in with a stored email account id and its sign code, and records the email_id, sign and
 * uid the server sends back. Start sets the endpoint path. One of the two builders turns the
 * request and the shared base fields into either a query URL or a bare URL plus a dictionary.
 * ProcessJSON then routes each reply field into the response object, through PutDataIn or the id
 * helper. The reply key sign is stored in email_sign.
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
	[System.Serializable]
	public class EmailPlayRequestData
	{
		public string email_id;           //該組電子郵件帳號唯一代號
		public string email_sign;         //本次登入的驗證碼
		public EmailPlayRequestData()
		{

		}

		/// <summary>
		/// Copies both fields one by one. A null in_data throws NullReferenceException.
		/// </summary>
		public EmailPlayRequestData(EmailPlayRequestData in_data)
		{
			email_id = in_data.email_id;
			email_sign = in_data.email_sign;
		}
	}

	#endregion

	#region Response Data

	/*
		See SDK comment rules. Response data must follow spec. Optional field from sdk can be put in
	 */
	[System.Serializable]
	public class EmailPlayResponseData
	{
		public string email_id;    //該組電子郵件帳號唯一代號
		public string email_sign;  //由伺服器所提供的驗證碼
		public string uid;         //若與FB綁定則有該欄位若無，登入狀態為未登入

		public EmailPlayResponseData()
		{

		}

		/// <summary>
		/// Copies all three fields. A null in_data throws NullReferenceException.
		/// </summary>
		public EmailPlayResponseData(EmailPlayResponseData in_data)
		{
			email_id = in_data.email_id;
			email_sign = in_data.email_sign;
			uid = in_data.uid;
		}
	}

	#endregion
	public class EmailPlay : ConnBase<EmailPlayRequestData, EmailPlayResponseData> 
	{
		private FileIO<EmailPlayRequestData> file_request = new FileIO<EmailPlayRequestData>("EmailPlayRequestData", "EmailPlay_Request.dat");
		private FileIO<EmailPlayResponseData> file_response = new FileIO<EmailPlayResponseData>("EmailPlayResponseData", "EmailPlay_Response.dat");

		public EmailPlay(){

		}

		/// <summary>
		/// Sets the identifiers the builders read. Start has to run first, because m_base_url forms
		/// the path of every request URL.
		/// </summary>
		public void Start()
		{
			m_class_name = "EmailPlay";

			m_base_url = "/app/email_play";

			m_tag = "sdkapi_email_play";
		}




		#region implemented abstract members of ConnBase

		public override void CreateHttpHeaders ()
		{
		}

		public override void CreateHttpRequestString ()
		{
			m_eConnectStatus = eConnectStatus.kCreateRequestString;

			StringBuilder sb = new StringBuilder(1024);

			sb.Append("https://");
			sb.Append(m_sdk_url);
			sb.Append(m_base_url);

			// email_id and sign are appended without escaping, so their stored values go into the
			// query exactly as they are.
			sb.Append("?email_id=");
			sb.Append(m_request_data.email_id);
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
			// sign comes last, after the base fields, and carries email_sign under the shorter
			// name.
			sb.Append("&sign=");
			sb.Append(m_request_data.email_sign);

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


			// A new dictionary per call, so Add never meets a duplicate key from an earlier build.
			// Values are raw, and null entries are kept.
			m_conn_data = new Dictionary<string, string> ();
			m_conn_data.Add("email_id", m_request_data.email_id);

			m_conn_data.Add("os_sys", m_request_base_data.os_sys);
			m_conn_data.Add("game", m_request_base_data.game_name);
			m_conn_data.Add("system_number", m_request_base_data.system_number);
			m_conn_data.Add("device_id", m_request_base_data.device_id);
			m_conn_data.Add("game_version", m_request_base_data.game_version);
			m_conn_data.Add("timestamp", m_request_base_data.timestamp);
			m_conn_data.Add("ip", m_request_base_data.ip);
			// Same key set as the query string: email_id, the seven base fields, then sign.
			m_conn_data.Add("sign", m_request_data.email_sign);
		}

		public override void ProcessJSON (string rawJSON)
		{
			m_eConnectStatus = eConnectStatus.kParseData;

			ResetFlags();

			// Each GetField calls its delegate when the key exists and the given fallback when it
			// does not. Base fields and data fields have separate fallbacks.
			JSONObject j = new JSONObject(rawJSON);

			//base data include succ, errorMsg, runtime
			j.GetField("succ", delegate(JSONObject json_data) {
				// succ is stored as the decimal text of its integer value, so 0 becomes "0".
				PutBaseDataIn("succ", json_data.i.ToString());
			}, CannotFindBaseDataField);

			j.GetField("errorMsg", delegate(JSONObject json_data) {
				PutBaseDataIn("errorMsg", json_data.str);
			}, CannotFindBaseDataField);

			j.GetField("runtime", delegate(JSONObject json_data) {
				PutBaseDataIn("runtime", json_data.f.ToString());
			}, CannotFindBaseDataField);

			//data part
			j.GetField ("email_id", delegate(JSONObject json_data) {
				// Ids are passed as the whole JSONObject, not as .str, so
				// PutDataIn_ID_WithCheckDataType receives the raw JSON value.
				PutDataIn_ID_WithCheckDataType("email_id", json_data);
			}, CannotFindDataField);

			j.GetField ("sign", delegate(JSONObject json_data) {
				// sign is taken as its string value, and PutDataIn files it under email_sign.
				PutDataIn("sign", json_data.str);
			}, CannotFindDataField);

			j.GetField ("uid", delegate(JSONObject json_data) {
				PutDataIn_ID_WithCheckDataType("uid", json_data);
			}, CannotFindDataField);
		}

		public override void ProcessError (string ErrorMessage)
		{
		}


		/// <summary>
		/// Maps a reply key to a response field: email_id to email_id, sign to email_sign, uid to
		/// uid. Any other name returns with nothing stored. string.Equals is ordinal here, so
		/// "Sign" would not match.
		/// </summary>
		protected override void PutDataIn (string field_name, string field_data)
		{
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
