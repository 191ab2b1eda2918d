/*
 * Binds a Facebook identity to an existing fast account, and stores the reserved id, sign and uid
 * the server returns. The request carries the fast account's id and sign, plus the Facebook id,
 * email, birthday and name. Start sets the path. Both builders send all of these with the base
 * fields, and the fast account's sign goes out under the name sign. ProcessJSON routes the reply
 * fields into the response, and PutDataIn maps the reply's sign into fb_sign.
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
	public class FBBindRequestData
	{
		public string fast_id;       //原有一般帳號的唯一ID。
		public string fast_sign;     //原有一般帳號認證碼。
		public string facebook_id;   //綁定後的FBUID。
		public string email;         //FB信箱。
		public string birthday;      //FB生日。
		public string username;      //FB名稱。

		public FBBindRequestData()
		{

		}

		/// <summary>
		/// Copies all six request fields. A null in_data throws NullReferenceException.
		/// </summary>
		public FBBindRequestData(FBBindRequestData in_data)
		{
			fast_id = in_data.fast_id;
			fast_sign = in_data.fast_sign;
			facebook_id = in_data.facebook_id;
			email = in_data.email;
			birthday = in_data.birthday;
			username = in_data.username;
		}
	}

	#endregion

	#region Response Data

	/*
		See SDK comment rules. Response data must follow spec. Optional field from sdk can be put in
	 */
	[System.Serializable]
	public class FBBindResponseData
	{
		public string fb_id;    //FB新綁定後轉換成該遊戲商的保留帳號。
		public string fb_sign;  //FB新綁定後轉換成該遊戲商的保留碼。
		public string uid;      //綁定後的FBUID。

		public FBBindResponseData()
		{

		}

		/// <summary>
		/// Copies fb_id, fb_sign and uid. A null in_data throws NullReferenceException.
		/// </summary>
		public FBBindResponseData(FBBindResponseData in_data)
		{
			fb_id = in_data.fb_id;
			fb_sign = in_data.fb_sign;
			uid = in_data.uid;
		}
	}

	#endregion


	public class FBBind : ConnBase<FBBindRequestData, FBBindResponseData> 
	{
		private FileIO<FBBindRequestData> file_request = new FileIO<FBBindRequestData>("FBBindRequestData", "FBBind_Request.dat");
		private FileIO<FBBindResponseData> file_response = new FileIO<FBBindResponseData>("FBBindResponseData", "FBBind_Response.dat");

		public FBBind(){

		}

		/// <summary>
		/// Sets the identifiers the builders read. It must run before them, because m_base_url is
		/// the path of each URL.
		/// </summary>
		public void Start()
		{
			m_class_name = "FBBind";

			m_base_url = "/app/fb_bind";

			m_tag = "sdkapi_fb_bind";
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

			// Every value, base fields included, passes through EscapeValue. A null yields null,
			// which StringBuilder.Append adds as nothing, so that parameter is sent as name= with
			// an empty value.
			sb.Append("?fast_id=");
			sb.Append(EscapeValue(m_request_data.fast_id));


			// fast_sign is not placed here. It is appended last, as sign.
			sb.Append("&facebook_id=");
			sb.Append(EscapeValue(m_request_data.facebook_id));

			sb.Append("&email=");
			sb.Append(EscapeValue(m_request_data.email));
			sb.Append("&birthday=");
			sb.Append(EscapeValue(m_request_data.birthday));
			sb.Append("&username=");
			sb.Append(EscapeValue(m_request_data.username));

			sb.Append("&os_sys=");
			sb.Append(EscapeValue(m_request_base_data.os_sys));

			sb.Append("&game=");
			sb.Append(EscapeValue(m_request_base_data.game_name));

			sb.Append("&system_number=");
			sb.Append(EscapeValue(m_request_base_data.system_number));

			sb.Append("&device_id=");
			sb.Append(EscapeValue(m_request_base_data.device_id));

			sb.Append("&game_version=");
			sb.Append(EscapeValue(m_request_base_data.game_version));

			sb.Append("&timestamp=");
			sb.Append(EscapeValue(m_request_base_data.timestamp));

			sb.Append("&ip=");
			sb.Append(EscapeValue(m_request_base_data.ip));

			sb.Append("&sign=");
			// The fast account's sign closes the query under the name sign.
			sb.Append(EscapeValue(m_request_data.fast_sign));

			m_conn_url = sb.ToString();
		}

		public override void CreateHttpRequestData ()
		{
			m_eConnectStatus = eConnectStatus.kCreateRequestData;

			StringBuilder sb = new StringBuilder(128);

			sb.Append("https://");
			sb.Append(m_sdk_url);
			sb.Append(m_base_url);

			// The dictionary variant keeps only scheme, host and path in m_conn_url.
			m_conn_url = sb.ToString();


			// A new dictionary per call with raw, unescaped values. It has the same eleven keys as
			// the query string, with fast_sign keyed as sign.
			m_conn_data = new Dictionary<string, string> ();
			m_conn_data.Add("fast_id", m_request_data.fast_id);
			m_conn_data.Add("facebook_id", m_request_data.facebook_id);
			m_conn_data.Add("email", m_request_data.email);
			m_conn_data.Add("birthday", m_request_data.birthday);
			m_conn_data.Add("username", m_request_data.username);

			m_conn_data.Add("os_sys", m_request_base_data.os_sys);
			m_conn_data.Add("game", m_request_base_data.game_name);
			m_conn_data.Add("system_number", m_request_base_data.system_number);
			m_conn_data.Add("device_id", m_request_base_data.device_id);
			m_conn_data.Add("game_version", m_request_base_data.game_version);
			m_conn_data.Add("timestamp", m_request_base_data.timestamp);
			m_conn_data.Add("ip", m_request_base_data.ip);
			m_conn_data.Add("sign", m_request_data.fast_sign);
		}

		public override void ProcessJSON (string rawJSON)
		{
			m_eConnectStatus = eConnectStatus.kParseData;

			// Only m_bParseError is cleared before parsing starts.
			m_bParseError = false;

			// Each GetField calls its delegate when the key is present and the fallback otherwise.
			// Base fields and data fields have separate fallbacks.
			JSONObject j = new JSONObject(rawJSON);

			//base data include succ, errorMsg, runtime
			j.GetField("succ", delegate(JSONObject json_data) {
				PutBaseDataIn("succ", json_data.i.ToString());
			}, CannotFindBaseDataField);

			j.GetField("errorMsg", delegate(JSONObject json_data) {
				PutBaseDataIn("errorMsg", json_data.str);
			}, CannotFindBaseDataField);

			j.GetField("runtime", delegate(JSONObject json_data) {
				PutBaseDataIn("runtime", json_data.f.ToString());
			}, CannotFindBaseDataField);

			//data part
			j.GetField ("fb_id", delegate(JSONObject json_data) {
				// fb_id and uid go to the id helper as raw JSONObjects. sign is read as a string.
				PutDataIn_ID_WithCheckDataType("fb_id", json_data);
			}, CannotFindDataField);

			j.GetField ("sign", delegate(JSONObject json_data) {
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
		/// Returns null for null, and otherwise the percent-encoded form from Uri.EscapeDataString,
		/// so "a b" becomes "a%20b".
		/// </summary>
		private static string EscapeValue(string value)
		{
			return value == null ? null : System.Uri.EscapeDataString(value);
		}


		/// <summary>
		/// Maps a reply key to a response field: fb_id to fb_id, sign to fb_sign, uid to uid. Any
		/// other name returns with nothing stored. The match is ordinal and case-sensitive.
		/// </summary>
		protected override void PutDataIn (string field_name, string field_data)
		{
			if (field_name.Equals ("fb_id")) {
				m_response_data.fb_id = field_data;
			} else if (field_name.Equals ("sign")) {
				m_response_data.fb_sign = field_data;
			} else if (field_name.Equals ("uid")) {
				m_response_data.uid = field_data;
			} else {
				return;
			}

		}

		#endregion
	}
}
