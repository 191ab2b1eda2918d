/*
 * Logs in with a Facebook id and stores the fb_id, sign and uid the server replies with. Start
 * sets the endpoint path. CreateHttpRequestString builds a query URL, and CreateHttpRequestData
 * builds a bare URL plus a dictionary. Both send the request's facebook_id under the name fb_id
 * together with the base fields. ProcessJSON reads the base fields and three data fields, handing
 * ids to the id helper and sign to PutDataIn, which stores it as fb_sign.
 */
using System.Collections.Generic;
using System;
using System.Text;

namespace WELNORO {
    public class FBLogin : ConnBase<FBLoginRequestData, FBLoginResponseData> {
        /// <summary>
        /// Request and response FileIO instances, named for this endpoint's types and .dat files.
        /// </summary>
        private FileIO<FBLoginRequestData> file_request = new FileIO<FBLoginRequestData>("FBLoginRequestData", "FBLogin_Request.dat");
        private FileIO<FBLoginResponseData> file_response = new FileIO<FBLoginResponseData>("FBLoginResponseData", "FBLogin_Response.dat");

        public FBLogin() : base() {
        }

        /// <summary>
        /// Sets the identifiers the builders read. Start must run before them, because m_base_url
        /// is the path of each URL.
        /// </summary>
        public void Start() {
            m_class_name = "FBLogin";
            m_base_url = "/app/fb_login";
            m_tag = "sdkapi_fb_login";
        }

        #region override function

        public override void CreateHttpHeaders() {
        }

        public override void CreateHttpRequestString() {
            m_eConnectStatus = eConnectStatus.kCreateRequestString;
            StringBuilder sb = new StringBuilder(256);
            sb.Append("https://" + m_sdk_url + m_base_url);
            // Values are concatenated without escaping. A null value concatenates as empty, so it
            // would be sent as fb_id= with a blank value.
            sb.Append("?" + "fb_id" + "=" + m_request_data.facebook_id);
            sb.Append("&" + "os_sys" + "=" + m_request_base_data.os_sys);
            sb.Append("&" + "game" + "=" + m_request_base_data.game_name);
            sb.Append("&" + "system_number" + "=" + m_request_base_data.system_number);
            sb.Append("&" + "device_id" + "=" + m_request_base_data.device_id);
            sb.Append("&" + "game_version" + "=" + m_request_base_data.game_version);
            sb.Append("&" + "timestamp" + "=" + m_request_base_data.timestamp);
            sb.Append("&" + "ip" + "=" + m_request_base_data.ip);
            m_conn_url = sb.ToString();
        }

        public override void CreateHttpRequestData() {
            m_eConnectStatus = eConnectStatus.kCreateRequestData;
            StringBuilder sb = new StringBuilder(128);
            sb.Append("https://" + m_sdk_url + m_base_url);
            m_conn_url = sb.ToString();

            // A new dictionary per call. It holds raw values under the same keys as the query
            // string, with facebook_id sent as fb_id.
            m_conn_data = new Dictionary<string, string>();
            m_conn_data.Add("fb_id", m_request_data.facebook_id);
            m_conn_data.Add("os_sys", m_request_base_data.os_sys);
            m_conn_data.Add("game", m_request_base_data.game_name);
            m_conn_data.Add("system_number", m_request_base_data.system_number);
            m_conn_data.Add("device_id", m_request_base_data.device_id);
            m_conn_data.Add("game_version", m_request_base_data.game_version);
            m_conn_data.Add("timestamp", m_request_base_data.timestamp);
            m_conn_data.Add("ip", m_request_base_data.ip);
        }

        public override void ProcessJSON(string rawJSON) {
            m_eConnectStatus = eConnectStatus.kParseData;
            // Only m_bParseError is cleared before the fields are read.
            m_bParseError = false;
            JSONObject Start_JSONObject = new JSONObject(rawJSON);
            {
                // Each GetField calls its delegate when the key exists. A missing base field goes
                // to CannotFindBaseDataField, and a missing data field goes to
                // CannotFindDataField.
                Start_JSONObject.GetField("succ", delegate (JSONObject json_data) {
                    // succ is stored as the decimal text of its integer value, so 1 becomes "1".
                    PutBaseDataIn("succ", json_data.i.ToString());
                }, this.CannotFindBaseDataField);
                Start_JSONObject.GetField("errorMsg", delegate (JSONObject json_data) {
                    PutBaseDataIn("errorMsg", json_data.str);
                }, this.CannotFindBaseDataField);
                Start_JSONObject.GetField("runtime", delegate (JSONObject json_data) {
                    PutBaseDataIn("runtime", json_data.f.ToString());
                }, this.CannotFindBaseDataField);
                Start_JSONObject.GetField("fb_id", delegate (JSONObject json_data) {
                    // fb_id and uid are passed to the id helper as whole JSONObjects, not as their
                    // .str text.
                    PutDataIn_ID_WithCheckDataType("fb_id", json_data);
                }, this.CannotFindDataField);
                Start_JSONObject.GetField("sign", delegate (JSONObject json_data) {
                    PutDataIn("sign", json_data.str);
                }, this.CannotFindDataField);
                Start_JSONObject.GetField("uid", delegate (JSONObject json_data) {
                    PutDataIn_ID_WithCheckDataType("uid", json_data);
                }, this.CannotFindDataField);
            }
        }

        public override void ProcessError(string ErrorMessage) {
        }

        /// <summary>
        /// Maps a reply key to a response field: fb_id to fb_id, sign to fb_sign, uid to uid.
        /// Unmatched names fall through with nothing stored. The string comparison is ordinal, so
        /// case must match exactly.
        /// </summary>
        protected override void PutDataIn(string field_name, string field_data) {
            if (field_name.Equals("fb_id")) {
                m_response_data.fb_id = field_data;
            } else if (field_name.Equals("sign")) {
                m_response_data.fb_sign = field_data;
            } else if (field_name.Equals("uid")) {
                m_response_data.uid = field_data;
            }
        }

        #endregion
    } // class
} // namespace
