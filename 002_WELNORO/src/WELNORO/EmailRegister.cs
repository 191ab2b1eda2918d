/*
 * Registers a new email account with a password and keeps what the server replies: the account id,
 * its sign code, a uid and a game-side result. Start fixes the endpoint path. Then
 * CreateHttpRequestString builds a full query URL with the credentials escaped, or
 * CreateHttpRequestData builds a bare URL plus a dictionary of raw values. ProcessJSON reads the
 * three base fields and then four data fields, routing each through PutDataIn or the id helper
 * into the response object.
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
	public class EmailRegisterRequestData
	{
		public string email;          //使用者註冊帳號
		public string password;          //使用者密碼

		public EmailRegisterRequestData()
		{

		}

		/// <summary>
		/// Copies email and password. A null in_data throws NullReferenceException.
		/// </summary>
		public EmailRegisterRequestData(EmailRegisterRequestData in_data)
		{
			email = in_data.email;
			password = in_data.password;
		}
	}

	#endregion

	#region Response Data

	/*
		See SDK comment rules. Response data must follow spec. Optional field from sdk can be put in
	 */
	[System.Serializable]
	public class EmailRegisterResponseData
	{
		public string email_id;    //該組電子郵件帳號唯一代號
		public string email_sign;  //由伺服器所提供的驗證碼
		public string uid;         //若與FB綁定則有該欄位若無，登入狀態為未登入
		public string result_game; //本次註冊，遊戲內的結果 (SUCCESS/FAIL)

		public EmailRegisterResponseData()
		{

		}

		/// <summary>
		/// Copies all four response fields. A null in_data throws NullReferenceException.
		/// </summary>
		public EmailRegisterResponseData(EmailRegisterResponseData in_data)
		{
			email_id = in_data.email_id;
			email_sign = in_data.email_sign;
			uid = in_data.uid;
			result_game = in_data.result_game;
		}
	}

	#endregion

	public class EmailRegister : ConnBase<EmailRegisterRequestData, EmailRegisterResponseData> 
	{
		/// <summary>
		/// Request and response FileIO instances, named for this endpoint's types and .dat files.
		/// </summary>
		private FileIO<EmailRegisterRequestData> file_request = new FileIO<EmailRegisterRequestData>("EmailRegisterRequestData", "EmailRegister_Request.dat");
		private FileIO<EmailRegisterResponseData> file_response = new FileIO<EmailRegisterResponseData>("EmailRegisterResponseData", "EmailRegister_Response.dat");

		public EmailRegister(){

		}

		/// <summary>
		/// Sets the identifiers the builders read. It must run before either builder, because
		/// m_base_url forms the path of each URL.
		/// </summary>
		public void Start()
		{
			m_class_name = "EmailRegister";

			m_base_url = "/app/email_reg";

			m_tag = "sdkapi_email_register";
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

			// Email and password are escaped, and a null becomes an empty string. For example, a
			// password of p&q=1 becomes p%26q%3D1. The password is sent under the name passwd.
			sb.Append("?email=");
			sb.Append(System.Uri.EscapeDataString(m_request_data.email ?? ""));
			sb.Append("&passwd=");
			sb.Append(System.Uri.EscapeDataString(m_request_data.password ?? ""));

			// The base fields follow as they are, without escaping.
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

			// The dictionary variant puts only scheme, host and path in m_conn_url.
			StringBuilder sb = new StringBuilder(128);

			sb.Append("https://");
			sb.Append(m_sdk_url);
			sb.Append(m_base_url);

			m_conn_url = sb.ToString();


			// A new dictionary each time, so no duplicate keys build up. It holds raw, unescaped
			// values, with the password again keyed as passwd.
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

			// Each GetField calls its delegate if the key exists and the fallback otherwise. A
			// missing field is reported and the rest are still read.
			JSONObject j = new JSONObject(rawJSON);

			//base data include succ, errorMsg, runtime
			j.GetField("succ", delegate(JSONObject json_data) {
				// succ is stored as the decimal text of its integer value.
				PutBaseDataIn("succ", json_data.i.ToString());
			}, CannotFindBaseDataField);

			j.GetField("errorMsg", delegate(JSONObject json_data) {
				PutBaseDataIn("errorMsg", json_data.str);
			}, CannotFindBaseDataField);

			j.GetField("runtime", delegate(JSONObject json_data) {
				// runtime is turned into text with the current culture's float format.
				PutBaseDataIn("runtime", json_data.f.ToString());
			}, CannotFindBaseDataField);

			//data part
			j.GetField ("email_id", delegate(JSONObject json_data) {
				// email_id and uid go through the id helper as raw JSONObjects. sign and
				// result_game are read as strings.
				PutDataIn_ID_WithCheckDataType("email_id", json_data);
			}, CannotFindDataField);

			j.GetField ("sign", delegate(JSONObject json_data) {
				PutDataIn("sign", json_data.str);
			}, CannotFindDataField);

			j.GetField ("uid", delegate(JSONObject json_data) {
				PutDataIn_ID_WithCheckDataType("uid", json_data);
			}, CannotFindDataField);

			j.GetField ("result_game", delegate(JSONObject json_data) {
				// result_game is kept as its raw string, with no check against SUCCESS or FAIL.
				PutDataIn("result_game", json_data.str);
			}, CannotFindDataField);
		}


		public override void ProcessError (string ErrorMessage)
		{
		}


		/// <summary>
		/// Maps a reply key to a response field: sign to email_sign, and email_id, uid and
		/// result_game to fields of the same name. Any other name returns with nothing stored. The
		/// match is ordinal, so case must be exact.
		/// </summary>
		protected override void PutDataIn (string field_name, string field_data)
		{
			if (field_name.Equals ("email_id")) {
				m_response_data.email_id = field_data;
			} else if (field_name.Equals ("sign")) {
				m_response_data.email_sign = field_data;
			} else if (field_name.Equals ("uid")) {
				m_response_data.uid = field_data;
			} else if (field_name.Equals ("result_game")) {
				m_response_data.result_game = field_data;
			} else {
				return;
			}

		}

		#endregion
	}
}
