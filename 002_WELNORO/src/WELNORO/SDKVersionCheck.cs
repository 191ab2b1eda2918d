/*
 * Defines the request and response records for the SDK-version check, and the connection class
 * that sends it and parses the reply. As with the game check, Start must run before the builders,
 * which combine m_request_base_data with sdk_version into either a query string or m_conn_data.
 * ProcessJSON fills SDKVersionCheckResponseData through PutDataIn, which skips any pair that
 * CheckDataIn rejects. It then reads stage_type to choose between sdk_domain and sdk_stage_domain
 * and passes the chosen value to ObjectManager.inst.ResetSDKURL. The reply to this request can
 * therefore change the SDK URL that ObjectManager holds.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace WELNORO
{
    /// <summary>
    /// Carries only sdk_version; the device, game and time fields come from m_request_base_data in
    /// the connection class.
    /// </summary>
    [System.Serializable]
    public class SDKVersionCheckRequestData
    {
        public string sdk_version;

        public SDKVersionCheckRequestData()
        {
        }

        /// <summary>
        /// Dereferences in_data directly, so passing null throws NullReferenceException.
        /// </summary>
        public SDKVersionCheckRequestData(SDKVersionCheckRequestData in_data)
        {
            this.sdk_version = in_data.sdk_version;
        }
    }

    /// <summary>
    /// Holds two domain/data pairs, the normal one and the stage one; ProcessJSON picks between
    /// them based on stage_type.
    /// </summary>
    [System.Serializable]
    public class SDKVersionCheckResponseData
    {
        public eSDKVersionStageType stage_type;
        public string stage_version;
        public string sdk_domain;
        public string sdk_data;
        public string sdk_stage_domain;
        public string sdk_stage_data;

        public SDKVersionCheckResponseData()
        {

        }

        /// <summary>
        /// Copies all six fields one by one. Later assignments to the copy's fields leave in_data
        /// unchanged.
        /// </summary>
        public SDKVersionCheckResponseData(SDKVersionCheckResponseData in_data)
        {
            this.stage_type = in_data.stage_type;
            this.stage_version = in_data.stage_version;
            this.sdk_domain = in_data.sdk_domain;
            this.sdk_data = in_data.sdk_data;
            this.sdk_stage_domain = in_data.sdk_stage_domain;
            this.sdk_stage_data = in_data.sdk_stage_data;
        }
    }

    public class SDKVersionCheck : ConnBase<SDKVersionCheckRequestData, SDKVersionCheckResponseData>
    {
        private FileIO<SDKVersionCheckRequestData> file_request = new FileIO<SDKVersionCheckRequestData>("SDKVersionCheckRequestData", "SDKVersionCheck_Request.dat");
        private FileIO<SDKVersionCheckResponseData> file_response = new FileIO<SDKVersionCheckResponseData>("SDKVersionCheckResponseData", "SDKVersionCheck_Response.dat");

        public SDKVersionCheck()
        {
        }

        /// <summary>
        /// Sets the path and tag that the builders and the base class read; call it before building
        /// a request.
        /// </summary>
        public void Start()
        {
            m_class_name = "SDKVersionCheck";
            m_base_url = "/app/sdk_version";
            m_tag = "sdkapi_sdk_version_check";
        }


        #region CreateHttpHeaders

        public override void CreateHttpHeaders()
        {
        }

        #endregion

        #region CreateHttpRequestString

        public override void CreateHttpRequestString()
        {
            m_eConnectStatus = eConnectStatus.kCreateRequestString;

            // 256 is only the starting capacity; StringBuilder grows if the parameters make the
            // URL longer.
            StringBuilder conn_url = new StringBuilder(256);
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
            // sdk_version comes from m_request_data and is the last parameter; the seven before it
            // are shared with the game check.
            conn_url.Append("&sdk_version=");
            conn_url.Append(m_request_data.sdk_version);
            m_conn_url = conn_url.ToString();
        }

        #endregion

        #region CreateHttpRequestData

        public override void CreateHttpRequestData()
        {
            m_eConnectStatus = eConnectStatus.kCreateRequestData;

            StringBuilder conn_url = new StringBuilder(128);
            conn_url.Append("https://");
            conn_url.Append(m_sdk_url);
            conn_url.Append(m_base_url);
            m_conn_url = conn_url.ToString();

            // A new dictionary each call keeps Dictionary.Add from throwing on keys left over from
            // an earlier build.
            m_conn_data = new Dictionary<string, string>();
            m_conn_data.Add("os_sys", m_request_base_data.os_sys);
            m_conn_data.Add("game", m_request_base_data.game_name);
            m_conn_data.Add("system_number", m_request_base_data.system_number);
            m_conn_data.Add("device_id", m_request_base_data.device_id);
            m_conn_data.Add("game_version", m_request_base_data.game_version);
            m_conn_data.Add("timestamp", m_request_base_data.timestamp);
            m_conn_data.Add("ip", m_request_base_data.ip);
            m_conn_data.Add("sdk_version", m_request_data.sdk_version);
        }

        #endregion


        #region Process

        public override void ProcessJSON(string rawJSON)
        {
            m_eConnectStatus = eConnectStatus.kParseData;
            m_bParseError = false;

            // All fields are parsed first, so m_response_data.stage_type is set before the domain
            // switch below reads it.
            var j = new JSONObject(rawJSON, -2, false, false);
            j.GetField("succ", (json_data) =>
            {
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

            // If "stage" is missing, stage_type keeps whatever value m_response_data already held,
            // and the switch acts on that value.
            j.GetField("stage", (json_data) =>
            {
                PutDataIn("stage", json_data.i.ToString());
            }
            , CannotFindDataField);

            j.GetField("stage_version", (json_data) =>
            {
                PutDataIn("stage_version", json_data.str);
            }
            , CannotFindDataField);

            j.GetField("sdk_domain", (json_data) =>
            {
                PutDataIn("sdk_domain", json_data.str);
            }
            , CannotFindDataField);

            j.GetField("sdk_data", (json_data) =>
            {
                PutDataIn("sdk_data", json_data.str);
            }
            , CannotFindDataField);

            j.GetField("sdk_stage_domain", (json_data) =>
            {
                PutDataIn("sdk_stage_domain", json_data.str);
            }
            , CannotFindDataField);

            j.GetField("sdk_stage_data", (json_data) =>
            {
                PutDataIn("sdk_stage_data", json_data.str);
            }
            , CannotFindDataField);

            #region 判斷按哪個domain通訊
            // Example: with stage set to Normal, url becomes sdk_domain and is passed on. With
            // Redirection, sdk_stage_domain is passed on instead. With ForceUpdate, url stays null
            // and ResetSDKURL is not called.
            string url = null;
            switch (m_response_data.stage_type)
            {
                case eSDKVersionStageType.kSDKVersionStageNormal:
                    url = m_response_data.sdk_domain;

                    ObjectManager.inst.ResetSDKURL(url);
                    break;

                case eSDKVersionStageType.kSDKVersionStageForceUpdate:
                    // No URL reset here, so the SDK URL held by ObjectManager stays as it was.
                    break;

                case eSDKVersionStageType.kSDKVersionStageRedirection:
                    //可遊玩 & 讓玩家進入遊戲
                    url = m_response_data.sdk_stage_domain;

                    ObjectManager.inst.ResetSDKURL(url);
                    break;

                default:
                    // Covers stage values that match none of the three named cases. A value other
                    // than 0 falls back to sdk_domain, but only when that string is non-empty; for
                    // example, stage 7 with sdk_domain set resets to sdk_domain.
                    if (m_response_data.stage_type != 0)
                    {
                        if (m_response_data.sdk_domain.Length > 0)
                        {
                            url = m_response_data.sdk_domain;

                            ObjectManager.inst.ResetSDKURL(url);
                        }
                    }
                    break;
            }
            #endregion
        }

        public override void ProcessError(string ErrorMessage)
        {
        }

        protected override void PutDataIn(string field_name, string field_data)
        {
            // When CheckDataIn rejects the pair, the matching response field is left as it was.
            if(!CheckDataIn(field_name, field_data))
            {
                return;
            }
            if (field_name.Equals("stage"))
            {
                // int.Parse throws FormatException on non-numeric text. The enum cast accepts any
                // integer, which is how unnamed values reach the default branch of the switch.
                m_response_data.stage_type = (eSDKVersionStageType)int.Parse(field_data);
            }
            else if (field_name.Equals("stage_version"))
            {
                m_response_data.stage_version = field_data;
            }
            else if (field_name.Equals("sdk_domain"))
            {
                m_response_data.sdk_domain = field_data;
            }
            else if (field_name.Equals("sdk_data"))
            {
                m_response_data.sdk_data = field_data;
            }
            else if (field_name.Equals("sdk_stage_domain"))
            {
                m_response_data.sdk_stage_domain = field_data;
            }
            else if (field_name.Equals("sdk_stage_data"))
            {
                m_response_data.sdk_stage_data = field_data;
            }
        }

        #endregion
    }
}
