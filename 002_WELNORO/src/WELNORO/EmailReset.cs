/*
 * Resets an email account's password using a reset key, and reports only whether the reset worked.
 * The request holds the email, the new password and the reset key. After Start sets the endpoint
 * path, one builder makes a query URL with those three values escaped and the base fields
 * appended. The other builder makes a bare URL plus a dictionary. The reply has no endpoint
 * fields, so ProcessJSON reads only succ, errorMsg and runtime, and PutDataIn is empty.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

namespace WELNORO
{
	#region Request Data

	/*
	 	See SDK comment rules. Response data must follow spec. Optional field from sdk can be put in
	 */
	[System.Serializable]
	public class EmailResetRequestData
	{
		public string email;           //使用者註冊帳號
		public string new_password;    //新設密碼
		public string reset_key;       //重設金鑰

		public EmailResetRequestData()
		{

		}

		/// <summary>
		/// Copies the three fields one by one. A null in_data throws NullReferenceException.
		/// </summary>
		public EmailResetRequestData(EmailResetRequestData in_data)
		{
			email = in_data.email;
			new_password = in_data.new_password;
			reset_key = in_data.reset_key;
		}
	}

	#endregion

	#region Response Data

	/*
		See SDK comment rules. Response data must follow spec. Optional field from sdk can be put in
	 */
	[System.Serializable]
	public class EmailResetResponseData
	{
		//無回傳參數。
		public EmailResetResponseData()
		{

		}

		/// <summary>
		/// The response type has no fields, so there is nothing to copy.
		/// </summary>
		public EmailResetResponseData(EmailResetResponseData in_data)
		{
			
		}
	}

	#endregion
		
	public class EmailReset : ConnBase<EmailResetRequestData, EmailResetResponseData> 
	{
		private FileIO<EmailResetRequestData> file_request = new FileIO<EmailResetRequestData>("EmailResetRequestData", "EmailReset_Request.dat");
		private FileIO<EmailResetResponseData> file_response = new FileIO<EmailResetResponseData>("EmailResetResponseData", "EmailReset_Response.dat");

		public EmailReset(){
			
		}
		
		/// <summary>
		/// Sets the identifiers the builders read. Run it first, because m_base_url is the path of
		/// every request URL.
		/// </summary>
		public void Start()
		{
			m_class_name = "EmailReset";
			
			m_base_url = "/app/email_reset";
			
			m_tag = "sdkapi_email_reset";
		}
		
		
		
		
		#region implemented abstract members of ConnBase
		
		public override void CreateHttpHeaders ()
		{
		}
		
		public override void CreateHttpRequestString ()
		{
			m_eConnectStatus = eConnectStatus.kCreateRequestString;
			
			// 256 is only the starting capacity. The builder grows past it when the values are
			// longer.
			StringBuilder sb = new StringBuilder(256);
			
			sb.Append("https://");
			sb.Append(m_sdk_url);
			sb.Append(m_base_url);
			
			// These three values are escaped with no null fallback. Each must be non-null here,
			// because Uri.EscapeDataString throws ArgumentNullException on null. An email of a+b
			// is sent as a%2Bb.
			sb.Append("?email=");
			sb.Append(System.Uri.EscapeDataString(m_request_data.email));
			
			sb.Append("&new_passwd=");
			sb.Append(System.Uri.EscapeDataString(m_request_data.new_password));
			
			sb.Append("&reset_key=");
			sb.Append(System.Uri.EscapeDataString(m_request_data.reset_key));
						
			// The base fields are appended unescaped.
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
			
			// Only scheme, host and path go into m_conn_url, and every parameter goes into
			// m_conn_data.
			StringBuilder sb = new StringBuilder(128);
			
			sb.Append("https://");
			sb.Append(m_sdk_url);
			sb.Append(m_base_url);
			
			m_conn_url = sb.ToString();
			
			
			// A new dictionary per call. Raw values are keyed email, new_passwd and reset_key,
			// followed by the seven base fields.
			m_conn_data = new Dictionary<string, string> ();
			m_conn_data.Add("email", m_request_data.email);
			m_conn_data.Add("new_passwd", m_request_data.new_password);
			m_conn_data.Add("reset_key", m_request_data.reset_key);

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
			
			// Each GetField calls its delegate when the key exists and CannotFindBaseDataField
			// when it does not.
			JSONObject j = new JSONObject(rawJSON);
			
			//base data include succ, errorMsg, runtime
			j.GetField("succ", delegate(JSONObject json_data) {
				// succ is stored as its integer's decimal text, so 1 becomes "1".
				PutBaseDataIn("succ", json_data.i.ToString());
			}, CannotFindBaseDataField);
			
			j.GetField("errorMsg", delegate(JSONObject json_data) {
				PutBaseDataIn("errorMsg", json_data.str);
			}, CannotFindBaseDataField);
			
			j.GetField("runtime", delegate(JSONObject json_data) {
				PutBaseDataIn("runtime", json_data.f.ToString());
			}, CannotFindBaseDataField);
		}
		
		
		public override void ProcessError (string ErrorMessage){
		}
		
		
		/// <summary>
		/// The reply defines no data fields, so nothing is stored.
		/// </summary>
		protected override void PutDataIn (string field_name, string field_data)
		{
			
		}
		
		#endregion
		
	}
}
