/*
 * Registers a new fast account by sending a key and the shared fields from m_request_base_data to
 * the /app/fast_reg endpoint. The reply is parsed into a FastRegisterResponseData, and, unlike the
 * other calls of this shape, it is written to its own file when succ equals 1. Start sets the path
 * and tag and must run before a request is built. GetRequestFile and GetResponseFile hand out the
 * same FileIO instances this object uses, so callers reach the file that ProcessJSON writes.
 */
using System.Collections.Generic;
using System;
using System.Text;

namespace WELNORO {
    [Serializable]
    public class FastRegisterRequestData {
        public string key;

        public FastRegisterRequestData() {

        }

        /// <summary>
        /// Copies key; a null in_data throws NullReferenceException.
        /// </summary>
        public FastRegisterRequestData(FastRegisterRequestData in_data) {
            key = in_data.key;
        }
    }

    [Serializable]
    public class FastRegisterResponseData {
        public string fast_id;
        public string fast_sign;
        public string uid;
        public string result_game;

        public FastRegisterResponseData() {

        }

        /// <summary>
        /// Copies all four fields; a null in_data throws NullReferenceException.
        /// </summary>
        public FastRegisterResponseData(FastRegisterResponseData in_data) {
            fast_id = in_data.fast_id;
            fast_sign = in_data.fast_sign;
            uid = in_data.uid;
            result_game = in_data.result_game;
        }
    }

    public class FastRegister : ConnBase<FastRegisterRequestData, FastRegisterResponseData> {
        private FileIO<FastRegisterRequestData> file_request = new FileIO<FastRegisterRequestData>("FastRegisterRequestData", "FastRegister_Request.dat");
        private FileIO<FastRegisterResponseData> file_response = new FileIO<FastRegisterResponseData>("FastRegisterResponseData", "FastRegister_Response.dat");

        public FastRegister() : base() {
        }

        #region Get File
        /// <summary>
        /// Returns the object's own FileIO instance rather than a new one.
        /// </summary>
        public FileIO<FastRegisterRequestData> GetRequestFile() {
            return file_request;
        }

        /// <summary>
        /// Returns the same FileIO that ProcessJSON saves successful replies through.
        /// </summary>
        public FileIO<FastRegisterResponseData> GetResponseFile() {
            return file_response;
        }
        #endregion


        /// <summary>
        /// Must run before either Create method, because both prefix the URL with m_base_url.
        /// </summary>
        public void Start() {
            m_class_name = "FastRegister";
            m_base_url = "/app/fast_reg";
            m_tag = "sdkapi_fast_regiester";
        }

        #region override function

        public override void CreateHttpHeaders() {
        }

        /// <summary>
        /// No id is sent here. The query opens with os_sys after ?, the other six base fields
        /// follow with &amp;, and key comes last. A null key concatenates as empty, giving key=.
        /// </summary>
        public override void CreateHttpRequestString() {
            m_eConnectStatus = eConnectStatus.kCreateRequestString;
            StringBuilder sb = new StringBuilder(256);
            sb.Append("https://" + m_sdk_url + m_base_url);
            sb.Append("?" + "os_sys" + "=" + m_request_base_data.os_sys);
            sb.Append("&" + "game" + "=" + m_request_base_data.game_name);
            sb.Append("&" + "system_number" + "=" + m_request_base_data.system_number);
            sb.Append("&" + "device_id" + "=" + m_request_base_data.device_id);
            sb.Append("&" + "game_version" + "=" + m_request_base_data.game_version);
            sb.Append("&" + "timestamp" + "=" + m_request_base_data.timestamp);
            sb.Append("&" + "ip" + "=" + m_request_base_data.ip);
            sb.Append("&" + "key" + "=" + m_request_data.key);
            m_conn_url = sb.ToString();
        }

        /// <summary>
        /// Form variant: m_conn_url holds only the endpoint, and the seven base pairs plus key go
        /// into a new m_conn_data. The keys are distinct, so Add does not throw on duplicates.
        /// </summary>
        public override void CreateHttpRequestData() {
            m_eConnectStatus = eConnectStatus.kCreateRequestData;
            StringBuilder sb = new StringBuilder(256);
            sb.Append("https://" + m_sdk_url + m_base_url);
            m_conn_url = sb.ToString();

            m_conn_data = new Dictionary<string, string>();
            m_conn_data.Add("os_sys", m_request_base_data.os_sys);
            m_conn_data.Add("game", m_request_base_data.game_name);
            m_conn_data.Add("system_number", m_request_base_data.system_number);
            m_conn_data.Add("device_id", m_request_base_data.device_id);
            m_conn_data.Add("game_version", m_request_base_data.game_version);
            m_conn_data.Add("timestamp", m_request_base_data.timestamp);
            m_conn_data.Add("ip", m_request_base_data.ip);
            m_conn_data.Add("key", m_request_data.key);
        }

        /// <summary>
        /// Reads succ, errorMsg and runtime into the base reply, then fast_id, sign, uid and
        /// result_game into m_response_data, before deciding whether to save. m_bParseError is
        /// reset first so an earlier failure flag is not kept.
        /// </summary>
        public override void ProcessJSON(string rawJSON) {
            m_eConnectStatus = eConnectStatus.kParseData;
            m_bParseError = false;
            JSONObject Start_JSONObject = new JSONObject(rawJSON);
            {
                Start_JSONObject.GetField("succ", delegate (JSONObject json_data) {
                    // Passed as text through ToString because PutBaseDataIn takes a string.
                    PutBaseDataIn("succ", json_data.i.ToString());
                }, this.CannotFindBaseDataField);
                Start_JSONObject.GetField("errorMsg", delegate (JSONObject json_data) {
                    PutBaseDataIn("errorMsg", json_data.str);
                }, this.CannotFindBaseDataField);
                Start_JSONObject.GetField("runtime", delegate (JSONObject json_data) {
                    PutBaseDataIn("runtime", json_data.f.ToString());
                }, this.CannotFindBaseDataField);
                // The id fields go through PutDataIn_ID_WithCheckDataType as JSONObject; sign and
                // result_game are read as str.
                Start_JSONObject.GetField("fast_id", delegate (JSONObject json_data) {
                    PutDataIn_ID_WithCheckDataType("fast_id", json_data);
                }, this.CannotFindDataField);
                Start_JSONObject.GetField("sign", delegate (JSONObject json_data) {
                    PutDataIn("sign", json_data.str);
                }, this.CannotFindDataField);
                Start_JSONObject.GetField("uid", delegate (JSONObject json_data) {
                    PutDataIn_ID_WithCheckDataType("uid", json_data);
                }, this.CannotFindDataField);
                Start_JSONObject.GetField("result_game", delegate (JSONObject json_data) {
                    PutDataIn("result_game", json_data.str);
                }, this.CannotFindDataField);
            }

            // This check has to follow the parsing above, because only then does
            // m_response_base_data.succ reflect this reply. With succ 1 the filled m_response_data
            // is saved; any other value, such as 0, saves nothing.
            if (m_response_base_data.succ == 1) {
                file_response.SaveDataToFile(m_response_data, true);
            }
        }

        /// <summary>
        /// Empty, so an error message passed here changes nothing, including the saved file.
        /// </summary>
        public override void ProcessError(string ErrorMessage) {
        }

        /// <summary>
        /// Exact, case-sensitive match. sign goes to fast_sign, and unknown names have no effect.
        /// </summary>
        protected override void PutDataIn(string field_name, string field_data) {
            if (field_name.Equals("fast_id")) {
                m_response_data.fast_id = field_data;
            } else if (field_name.Equals("sign")) {
                m_response_data.fast_sign = field_data;
            } else if (field_name.Equals("uid")) {
                m_response_data.uid = field_data;
            } else if (field_name.Equals("result_game")) {
                m_response_data.result_game = field_data;
            }
        }
        #endregion
    } // class
} // namespace
