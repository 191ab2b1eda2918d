/*
 * Logs in with a stored fast_id and fast_sign against the /app/fast_login endpoint, adding the
 * shared fields from m_request_base_data. Start fixes the path and tag and must run before either
 * request builder. The request is built as one query URL or as a bare URL plus a dictionary of the
 * same nine fields. ProcessJSON copies the base reply fields and the response's fast_id, sign and
 * uid into place through PutBaseDataIn, PutDataIn and PutDataIn_ID_WithCheckDataType. On the wire
 * the signature travels as sign in both directions, while the classes name it fast_sign.
 */
using System.Collections.Generic;
using System;
using System.Text;

namespace WELNORO {
    [Serializable]
    public class FastLoginRequestData {
        public string fast_id;
        public string fast_sign;

        public FastLoginRequestData() {

        }

        /// <summary>
        /// Copies both fields; a null in_data throws NullReferenceException.
        /// </summary>
        public FastLoginRequestData(FastLoginRequestData in_data) {
            fast_id = in_data.fast_id;
            fast_sign = in_data.fast_sign;
        }
    }

    [Serializable]
    public class FastLoginResponseData {
        public string fast_id;
        public string fast_sign;
        public string uid;

        public FastLoginResponseData() {

        }

        /// <summary>
        /// Copies all three fields; a null in_data throws NullReferenceException.
        /// </summary>
        public FastLoginResponseData(FastLoginResponseData in_data) {
            fast_id = in_data.fast_id;
            fast_sign = in_data.fast_sign;
            uid = in_data.uid;
        }
    }

    public class FastLogin : ConnBase<FastLoginRequestData, FastLoginResponseData> {
        private FileIO<FastLoginRequestData> file_request = new FileIO<FastLoginRequestData>("FastLoginRequestData", "FastLogin_Request.dat");
        private FileIO<FastLoginResponseData> file_response = new FileIO<FastLoginResponseData>("FastLoginResponseData", "FastLogin_Response.dat");

        public FastLogin() : base() {
        }

        /// <summary>
        /// Must run before building a request, since both builders read m_base_url.
        /// </summary>
        public void Start() {
            m_class_name = "FastLogin";
            m_base_url = "/app/fast_login";
            m_tag = "sdkapi_fast_login";
        }

        #region override function

        public override void CreateHttpHeaders() {
        }

        /// <summary>
        /// fast_id comes first after ?, the seven base fields follow with &amp;, and fast_sign is
        /// sent last under the key sign. The 1024 passed to StringBuilder is only a starting
        /// capacity, and the buffer grows if the URL is longer. A null value concatenates as empty,
        /// giving for example fast_id=.
        /// </summary>
        public override void CreateHttpRequestString() {
            m_eConnectStatus = eConnectStatus.kCreateRequestString;
            StringBuilder sb = new StringBuilder(1024);
            sb.Append("https://" + m_sdk_url + m_base_url);
            sb.Append("?" + "fast_id" + "=" + m_request_data.fast_id);
            sb.Append("&" + "os_sys" + "=" + m_request_base_data.os_sys);
            sb.Append("&" + "game" + "=" + m_request_base_data.game_name);
            sb.Append("&" + "system_number" + "=" + m_request_base_data.system_number);
            sb.Append("&" + "device_id" + "=" + m_request_base_data.device_id);
            sb.Append("&" + "game_version" + "=" + m_request_base_data.game_version);
            sb.Append("&" + "timestamp" + "=" + m_request_base_data.timestamp);
            sb.Append("&" + "ip" + "=" + m_request_base_data.ip);
            sb.Append("&" + "sign" + "=" + m_request_data.fast_sign);
            m_conn_url = sb.ToString();
        }

        /// <summary>
        /// Form variant: m_conn_url is only the endpoint, and the nine pairs, fast_sign again under
        /// sign, go into a new m_conn_data. No key repeats, so Add will not throw, and null values
        /// are kept as null.
        /// </summary>
        public override void CreateHttpRequestData() {
            m_eConnectStatus = eConnectStatus.kCreateRequestData;
            StringBuilder sb = new StringBuilder(128);
            sb.Append("https://" + m_sdk_url + m_base_url);
            m_conn_url = sb.ToString();

            m_conn_data = new Dictionary<string, string>();
            m_conn_data.Add("fast_id", m_request_data.fast_id);
            m_conn_data.Add("os_sys", m_request_base_data.os_sys);
            m_conn_data.Add("game", m_request_base_data.game_name);
            m_conn_data.Add("system_number", m_request_base_data.system_number);
            m_conn_data.Add("device_id", m_request_base_data.device_id);
            m_conn_data.Add("game_version", m_request_base_data.game_version);
            m_conn_data.Add("timestamp", m_request_base_data.timestamp);
            m_conn_data.Add("ip", m_request_base_data.ip);
            m_conn_data.Add("sign", m_request_data.fast_sign);
        }

        /// <summary>
        /// Parses in a fixed order: succ, errorMsg and runtime through PutBaseDataIn with
        /// CannotFindBaseDataField, then fast_id, sign and uid into m_response_data with
        /// CannotFindDataField. m_bParseError is cleared before any field is read.
        /// </summary>
        public override void ProcessJSON(string rawJSON) {
            m_eConnectStatus = eConnectStatus.kParseData;
            m_bParseError = false;
            JSONObject Start_JSONObject = new JSONObject(rawJSON);
            {
                Start_JSONObject.GetField("succ", delegate (JSONObject json_data) {
                    // Turned into text with ToString because PutBaseDataIn takes a string.
                    PutBaseDataIn("succ", json_data.i.ToString());
                }, this.CannotFindBaseDataField);
                Start_JSONObject.GetField("errorMsg", delegate (JSONObject json_data) {
                    PutBaseDataIn("errorMsg", json_data.str);
                }, this.CannotFindBaseDataField);
                Start_JSONObject.GetField("runtime", delegate (JSONObject json_data) {
                    PutBaseDataIn("runtime", json_data.f.ToString());
                }, this.CannotFindBaseDataField);
                // fast_id and uid are passed as JSONObject to PutDataIn_ID_WithCheckDataType; sign
                // is read as str.
                Start_JSONObject.GetField("fast_id", delegate (JSONObject json_data) {
                    PutDataIn_ID_WithCheckDataType("fast_id", json_data);
                }, this.CannotFindDataField);
                Start_JSONObject.GetField("sign", delegate (JSONObject json_data) {
                    PutDataIn("sign", json_data.str);
                }, this.CannotFindDataField);
                Start_JSONObject.GetField("uid", delegate (JSONObject json_data) {
                    PutDataIn_ID_WithCheckDataType("uid", json_data);
                }, this.CannotFindDataField);
            }
        }

        /// <summary>
        /// Empty, so this class reacts to no error message.
        /// </summary>
        public override void ProcessError(string ErrorMessage) {
        }

        /// <summary>
        /// Matches names exactly and case-sensitively. sign is stored in fast_sign, and any other
        /// name is ignored.
        /// </summary>
        protected override void PutDataIn(string field_name, string field_data) {
            if (field_name.Equals("fast_id")) {
                m_response_data.fast_id = field_data;
            } else if (field_name.Equals("sign")) {
                m_response_data.fast_sign = field_data;
            } else if (field_name.Equals("uid")) {
                m_response_data.uid = field_data;
            }
        }

        #endregion
    } // class
} // namespace
