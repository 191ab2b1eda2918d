/*
 * Sends a password change for an email account and reads back only whether it worked. The request
 * holds the account email with the old and new passwords. Start sets the endpoint path. Then one
 * of two builders turns the request and the shared base fields into a request: either a URL with a
 * query string, or a bare URL plus a key/value dictionary. The reply carries only the base fields
 * succ, errorMsg and runtime, so the response type has no fields and PutDataIn stores nothing.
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
	public class EmailPasswordUpdateRequestData
	{
		public string email;           //使用者註冊帳號
		public string new_password;    //新的密碼
		public string old_password;     //舊有密碼

		public EmailPasswordUpdateRequestData()
		{

		}

		/// <summary>
		/// Copies each field from in_data one by one. Strings are immutable, so the copy shares no
		/// changeable state with the source. A null in_data throws NullReferenceException.
		/// </summary>
		public EmailPasswordUpdateRequestData(EmailPasswordUpdateRequestData in_data)
		{
			email = in_data.email;
			new_password = in_data.new_password;
			old_password = in_data.old_password;
		}
	}

	#endregion

	#region Response Data

	/*
		See SDK comment rules. Response data must follow spec. Optional field from sdk can be put in
	 */
	[System.Serializable]
	public class EmailPasswordUpdateResponseData
	{
		public EmailPasswordUpdateResponseData()
		{

		}

		/// <summary>
		/// The response type has no fields, so there is nothing to copy.
		/// </summary>
		public EmailPasswordUpdateResponseData(EmailPasswordUpdateResponseData in_data)
		{

		}
	}

	#endregion
	public class EmailPasswordUpdate : ConnBase<EmailPasswordUpdateRequestData, EmailPasswordUpdateResponseData> 
	{
		/// <summary>
		/// Request and response FileIO instances, each built from a type name and a .dat file name
		/// specific to this endpoint.
		/// </summary>
		private FileIO<EmailPasswordUpdateRequestData> file_request = new FileIO<EmailPasswordUpdateRequestData>("EmailPasswordUpdateRequestData", "EmailPasswordUpdate_Request.dat");
		private FileIO<EmailPasswordUpdateResponseData> file_response = new FileIO<EmailPasswordUpdateResponseData>("EmailPasswordUpdateResponseData", "EmailPasswordUpdate_Response.dat");

		public EmailPasswordUpdate(){

		}

		/// <summary>
		/// Sets the identifiers the request builders read. m_base_url is appended to every URL, so
		/// Start has to run before CreateHttpRequestString or CreateHttpRequestData.
		/// </summary>
		public void Start()
		{
			m_class_name = "EmailPasswordUpdate";

			m_base_url = "/app/email_passwd_update";

			m_tag = "sdkapi_email_passwd_update";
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

			// The three user-entered values are escaped, and a null becomes an empty string. A
			// password of p&q=1 therefore goes out as p%26q%3D1 and cannot split into extra
			// parameters. The query names are new_passwd and old_passwd, not the field names.
			sb.Append("?email=");
			sb.Append(System.Uri.EscapeDataString(m_request_data.email ?? ""));
			sb.Append("&new_passwd=");
			sb.Append(System.Uri.EscapeDataString(m_request_data.new_password ?? ""));
			sb.Append("&old_passwd=");
			sb.Append(System.Uri.EscapeDataString(m_request_data.old_password ?? ""));

			// The base fields are appended as they are, without escaping.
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

			// In this variant m_conn_url holds only scheme, host and path, and every parameter
			// travels in m_conn_data.
			StringBuilder sb = new StringBuilder(128);

			sb.Append("https://");
			sb.Append(m_sdk_url);
			sb.Append(m_base_url);

			m_conn_url = sb.ToString();


			// A new dictionary is created on every call, so building again never makes Add throw
			// on a duplicate key. The values here are raw: nulls stay null and nothing is escaped.
			m_conn_data = new Dictionary<string, string> ();
			m_conn_data.Add("email", m_request_data.email);
			m_conn_data.Add("new_passwd", m_request_data.new_password);
			m_conn_data.Add("old_passwd", m_request_data.old_password);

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

			// Each GetField runs its delegate when the key is present and otherwise calls the
			// fallback. A missing base field therefore goes to CannotFindBaseDataField and does
			// not stop the other lookups.
			JSONObject j = new JSONObject(rawJSON);

			//base data include succ, errorMsg, runtime
			j.GetField("succ", delegate(JSONObject json_data) {
				// succ is read as an integer and stored as its decimal text, so 1 becomes "1".
				PutBaseDataIn("succ", json_data.i.ToString());
			}, CannotFindBaseDataField);

			j.GetField("errorMsg", delegate(JSONObject json_data) {
				PutBaseDataIn("errorMsg", json_data.str);
			}, CannotFindBaseDataField);

			j.GetField("runtime", delegate(JSONObject json_data) {
				// runtime is read as a float and turned into text with the current culture's
				// number format.
				PutBaseDataIn("runtime", json_data.f.ToString());
			}, CannotFindBaseDataField);
		}


		public override void ProcessError (string ErrorMessage){
		}


		/// <summary>
		/// The reply has no endpoint-specific fields, so nothing is stored.
		/// </summary>
		protected override void PutDataIn (string field_name, string field_data)
		{

		}

		#endregion
	}
}
