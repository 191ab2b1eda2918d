/*
 * Registers a new account from a facebook_id, email, username and birthday, plus the shared fields
 * in m_request_base_data, against the /app/fb_reg endpoint. Start sets the path and tag and must
 * run before a request is built. The request is built either as one URL with the three
 * user-supplied text fields escaped, or as a bare URL plus an unescaped field dictionary.
 * ProcessJSON fills the base reply fields and then, through PutDataIn, the response's fb_id,
 * fb_sign, uid and result_game. The request sends facebook_id, but the reply is read under fb_id.
 */
using System.Collections.Generic;
using System;
using System.Text;

namespace WELNORO {
    [Serializable]
    public class FBRegisterRequestData {
        public string facebook_id;
        public string email;
        public string username;
        public string birthday;

        public FBRegisterRequestData() {

        }

        /// <summary>
        /// Copies all four fields from in_data; a null argument throws NullReferenceException.
        /// </summary>
        public FBRegisterRequestData(FBRegisterRequestData in_data) {
            facebook_id = in_data.facebook_id;
            email = in_data.email;
            username = in_data.username;
            birthday = in_data.birthday;
        }
    }

    [Serializable]
    public class FBRegisterResponseData {
        public string fb_id;
        public string fb_sign;
        public string uid;
        public string result_game;

        public FBRegisterResponseData() {

        }

        /// <summary>
        /// Copies all four response fields; a null in_data throws NullReferenceException.
        /// </summary>
        public FBRegisterResponseData(FBRegisterResponseData in_data) {
            fb_id = in_data.fb_id;
            fb_sign = in_data.fb_sign;
            uid = in_data.uid;
            result_game = in_data.result_game;
        }
    }

    public class FBRegister : ConnBase<FBRegisterRequestData, FBRegisterResponseData> {
        private FileIO<FBRegisterRequestData> file_request = new FileIO<FBRegisterRequestData>("FBRegisterRequestData", "FBRegister_Request.dat");
        private FileIO<FBRegisterResponseData> file_response = new FileIO<FBRegisterResponseData>("FBRegisterResponseData", "FBRegister_Response.dat");

        public FBRegister() : base() {
        }

        /// <summary>
        /// Call this before either Create method, since both prefix the URL with m_base_url.
        /// </summary>
        public void Start() {
            m_class_name = "FBRegister";
            m_base_url = "/app/fb_reg";
            m_tag = "sdkapi_fb_register";
        }

        #region override function

        public override void CreateHttpHeaders() {
        }

        /// <summary>
        /// facebook_id opens the query after ?, followed by the three user fields and then the
        /// seven base fields, each joined with &amp;. This request carries no sign parameter.
        /// </summary>
        public override void CreateHttpRequestString() {
            m_eConnectStatus = eConnectStatus.kCreateRequestString;
            StringBuilder sb = new StringBuilder(256);
            sb.Append("https://" + m_sdk_url + m_base_url);
            sb.Append("?" + "facebook_id" + "=" + m_request_data.facebook_id);
            // email, username and birthday are URL encoded before they go into the
            // query.
            sb.Append("&" + "email" + "=" + Uri.EscapeDataString(m_request_data.email ?? ""));
            // The ?? "" guard is needed because Uri.EscapeDataString throws ArgumentNullException
            // on null; with the guard, a missing value is sent as an empty parameter. For example,
            // a username of a b is sent as a%20b.
            sb.Append("&" + "username" + "=" + Uri.EscapeDataString(m_request_data.username ?? ""));
            sb.Append("&" + "birthday" + "=" + Uri.EscapeDataString(m_request_data.birthday ?? ""));
            sb.Append("&" + "os_sys" + "=" + m_request_base_data.os_sys);
            sb.Append("&" + "game" + "=" + m_request_base_data.game_name);
            sb.Append("&" + "system_number" + "=" + m_request_base_data.system_number);
            sb.Append("&" + "device_id" + "=" + m_request_base_data.device_id);
            sb.Append("&" + "game_version" + "=" + m_request_base_data.game_version);
            sb.Append("&" + "timestamp" + "=" + m_request_base_data.timestamp);
            sb.Append("&" + "ip" + "=" + m_request_base_data.ip);
            m_conn_url = sb.ToString();
        }

        /// <summary>
        /// Same eleven fields as the query form, but m_conn_url is only the endpoint and the values
        /// go into a new m_conn_data exactly as given, so email, username and birthday may be
        /// stored as null. The keys are distinct, so Add does not throw.
        /// </summary>
        public override void CreateHttpRequestData() {
            m_eConnectStatus = eConnectStatus.kCreateRequestData;
            StringBuilder sb = new StringBuilder(128);
            sb.Append("https://" + m_sdk_url + m_base_url);
            m_conn_url = sb.ToString();

            m_conn_data = new Dictionary<string, string>();
            m_conn_data.Add("facebook_id", m_request_data.facebook_id);
            m_conn_data.Add("email", m_request_data.email);
            m_conn_data.Add("username", m_request_data.username);
            m_conn_data.Add("birthday", m_request_data.birthday);
            m_conn_data.Add("os_sys", m_request_base_data.os_sys);
            m_conn_data.Add("game", m_request_base_data.game_name);
            m_conn_data.Add("system_number", m_request_base_data.system_number);
            m_conn_data.Add("device_id", m_request_base_data.device_id);
            m_conn_data.Add("game_version", m_request_base_data.game_version);
            m_conn_data.Add("timestamp", m_request_base_data.timestamp);
            m_conn_data.Add("ip", m_request_base_data.ip);
        }

        /// <summary>
        /// Reads succ, errorMsg and runtime into the base reply and fb_id, sign, uid and
        /// result_game into m_response_data, in that order. m_bParseError is reset first so a flag
        /// from a previous reply is not kept.
        /// </summary>
        public override void ProcessJSON(string rawJSON) {
            m_eConnectStatus = eConnectStatus.kParseData;
            m_bParseError = false;
            JSONObject Start_JSONObject = new JSONObject(rawJSON);
            {
                Start_JSONObject.GetField("succ", delegate (JSONObject json_data) {
                    // Passed through ToString because PutBaseDataIn takes a string.
                    PutBaseDataIn("succ", json_data.i.ToString());
                }, this.CannotFindBaseDataField);
                Start_JSONObject.GetField("errorMsg", delegate (JSONObject json_data) {
                    PutBaseDataIn("errorMsg", json_data.str);
                }, this.CannotFindBaseDataField);
                Start_JSONObject.GetField("runtime", delegate (JSONObject json_data) {
                    PutBaseDataIn("runtime", json_data.f.ToString());
                }, this.CannotFindBaseDataField);
                // The id fields go through PutDataIn_ID_WithCheckDataType as JSONObject values,
                // while sign and result_game are read directly as str.
                Start_JSONObject.GetField("fb_id", delegate (JSONObject json_data) {
                    PutDataIn_ID_WithCheckDataType("fb_id", json_data);
                }, this.CannotFindDataField);
                // Stored in fb_sign by PutDataIn, not under a field called sign.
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
        }

        /// <summary>
        /// Empty, so an error message passed here leaves this object's state unchanged.
        /// </summary>
        public override void ProcessError(string ErrorMessage) {
        }

        /// <summary>
        /// Exact, case-sensitive name match. The JSON key sign lands in fb_sign, and unknown names
        /// fall through without effect.
        /// </summary>
        protected override void PutDataIn(string field_name, string field_data) {
            if (field_name.Equals("fb_id")) {
                m_response_data.fb_id = field_data;
            } else if (field_name.Equals("sign")) {
                m_response_data.fb_sign = field_data;
            } else if (field_name.Equals("uid")) {
                m_response_data.uid = field_data;
            } else if (field_name.Equals("result_game")) {
                m_response_data.result_game = field_data;
            }
        }

        #endregion
    } // class
} // namespace
