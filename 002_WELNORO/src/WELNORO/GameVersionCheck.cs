/*
 * Sends the game-version check for this client and stores the server's reply in a
 * GameVersionCheckResponseData. Start must run before either request builder, because it sets the
 * path the builders append. CreateHttpRequestString puts the shared base fields plus
 * client_version into a query string, while CreateHttpRequestData puts the same eight pairs into
 * m_conn_data and leaves the URL without a query. ProcessJSON then reads the reply: succ, errorMsg
 * and runtime go to PutBaseDataIn, and the game fields go to PutDataIn, which copies them into
 * m_response_data.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

namespace WELNORO
{
    public class GameVersionCheck : ConnBase<GameVersionCheckRequestData, GameVersionCheckResponseData>
    {
        private FileIO<GameVersionCheckRequestData> file_request = new FileIO<GameVersionCheckRequestData>("GameVersionCheckRequestData", "GameVersionCheck_Request.dat");
        private FileIO<GameVersionCheckResponseData> file_response = new FileIO<GameVersionCheckResponseData>("GameVersionCheckResponseData", "GameVersionCheck_Response.dat");

        public GameVersionCheck()
        {

        }

        /// <summary>
        /// Not run by the constructor: until a caller invokes Start, m_base_url and the other two
        /// values stay unset, and both builders would append an unset path.
        /// </summary>
        public void Start()
        {
            m_class_name = "GameVersionCheck";
            m_base_url = "/app/game_version";
            m_tag = "sdkapi_game_version_check";
        }

        #region CreateHttpHeaders

        /// <summary>
        /// Left empty because this request adds no headers of its own.
        /// </summary>
        public override void CreateHttpHeaders()
        {
        }

        #endregion

        #region CreateHttpRequestString

        public override void CreateHttpRequestString()
        {
            // Records which builder ran last, so the status shows the query-string form was
            // chosen.
            m_eConnectStatus = eConnectStatus.kCreateRequestString;

            StringBuilder conn_url = new StringBuilder(1024);   //內容 > 512
            conn_url.Append("https://");
            conn_url.Append(m_sdk_url);
            conn_url.Append(m_base_url);
            conn_url.Append("?os_sys=");
            conn_url.Append(m_request_base_data.os_sys);
            conn_url.Append("&game=");
            conn_url.Append(m_request_base_data.game_name);
            conn_url.Append("&system_number=");
            conn_url.Append(m_request_base_data.system_number);
            conn_url.Append("&device_id=");
            conn_url.Append(m_request_base_data.device_id);
            conn_url.Append("&game_version=");
            conn_url.Append(m_request_base_data.game_version);
            conn_url.Append("&timestamp=");
            conn_url.Append(m_request_base_data.timestamp);
            conn_url.Append("&ip=");
            conn_url.Append(m_request_base_data.ip);
            conn_url.Append("&client_version=");
            // client_version is the one value taken from m_request_data; every other parameter
            // comes from the shared m_request_base_data.
            conn_url.Append(m_request_data.client_version);
            m_conn_url = conn_url.ToString();
        }

        #endregion

        #region CreateHttpRequestData

        public override void CreateHttpRequestData()
        {
            m_eConnectStatus = eConnectStatus.kCreateRequestData;

            // Holds only the scheme, host and path, because here the parameters travel in
            // m_conn_data instead of the URL.
            StringBuilder conn_url = new StringBuilder(128);
            conn_url.Append("https://");
            conn_url.Append(m_sdk_url);
            conn_url.Append(m_base_url);
            m_conn_url = conn_url.ToString();

            // A new dictionary is made on each call, so calling this twice does not make
            // Dictionary.Add throw on duplicate keys.
            m_conn_data = new Dictionary<string, string>();
            m_conn_data.Add("os_sys", m_request_base_data.os_sys);
            m_conn_data.Add("game", m_request_base_data.game_name);
            m_conn_data.Add("system_number", m_request_base_data.system_number);
            m_conn_data.Add("device_id", m_request_base_data.device_id);
            m_conn_data.Add("game_version", m_request_base_data.game_version);
            m_conn_data.Add("timestamp", m_request_base_data.timestamp);
            m_conn_data.Add("ip", m_request_base_data.ip);            
            m_conn_data.Add("client_version", m_request_data.client_version);
        }

        #endregion


        #region Process


        public override void ProcessJSON(string rawJSON)
        {
            m_eConnectStatus = eConnectStatus.kParseData;
            // Cleared before parsing, so a failure from an earlier reply does not carry over to
            // this one.
            m_bParseError = false;

            var j = new JSONObject(rawJSON, -2, false, false);
            // GetField runs the first delegate only when the key exists and otherwise calls the
            // second one. Each field is looked up on its own, so one missing key does not stop the
            // others from being read.
            j.GetField("succ", (json_data) =>
            {
                // succ is read as an integer and runtime as a float, and both are turned to text
                // because PutBaseDataIn takes strings.
                PutBaseDataIn("succ", json_data.i.ToString());
            }
            , CannotFindBaseDataField);

            j.GetField("errorMsg", (json_data) =>
            {
                PutBaseDataIn("errorMsg", json_data.str);
            }
            , CannotFindBaseDataField);

            j.GetField("runtime", (json_data) =>
            {
                PutBaseDataIn("runtime", json_data.f.ToString());
            }
            , CannotFindBaseDataField);

            j.GetField("stage", (json_data) =>
            {
                // The numeric stage is passed on as text and turned back into a number by
                // int.Parse in PutDataIn.
                PutDataIn("stage", json_data.i.ToString());
            }
            , CannotFindDataField);
            
            j.GetField("stage_version", (json_data) =>
            {
                PutDataIn("stage_version", json_data.str);
            }
            , CannotFindDataField);

            j.GetField("game_url", (json_data) =>
            {
                PutDataIn("game_url", json_data.str);
            }
            , CannotFindDataField);

            j.GetField("game_data", (json_data) =>
            {
                PutDataIn("game_data", json_data.str);
            }
            , CannotFindDataField);

            j.GetField("game_stage_url", (json_data) =>
            {
                PutDataIn("game_stage_url", json_data.str);
            }
            , CannotFindDataField);

            j.GetField("game_stage_data", (json_data) =>
            {
                PutDataIn("game_stage_data", json_data.str);
            }
            , CannotFindDataField);
        }

        public override void ProcessError(string ErrorMessage)
        {

        }

        /// <summary>
        /// Field names it does not recognise fall through every branch and are ignored.
        /// </summary>
        protected override void PutDataIn(string field_name, string field_data)
        {
            if (field_name.Equals("stage"))
            {
                // int.Parse throws FormatException on non-numeric text. The enum cast has no range
                // check, so "3" becomes (eGameVersionStageType)3 even if no member has that value.
                m_response_data.stage_type = (eGameVersionStageType)int.Parse(field_data);
            }
            else if (field_name.Equals("stage_version"))
            {
                m_response_data.stage_version = field_data;
            }
            else if (field_name.Equals("game_url"))
            {
                m_response_data.game_url = field_data;
            }
            else if (field_name.Equals("game_data"))
            {
                m_response_data.game_data = field_data;
            }
            else if (field_name.Equals("game_stage_url"))
            {
                m_response_data.game_stage_url = field_data;
            }
            else if (field_name.Equals("game_stage_data"))
            {
                m_response_data.game_stage_data = field_data;
            }
        }


        #endregion
    }
}
