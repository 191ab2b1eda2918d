/*
 * Requests a MyCard payment auth code from the server and reads back the auth code and transaction
 * id. The two Serializable data classes hold the request fields and the parsed response.
 * MyCardAuthCode extends ConnBase and fills in its hooks. Start sets the class name, endpoint path
 * and tag. CreateHttpRequestString or CreateHttpRequestData then builds the URL, or the URL plus
 * form fields, from the request and base data, and stamps an MD5 key from CreateKey. ProcessJSON
 * and PutDataIn move the server's JSON reply into the response data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.CodeDom;

namespace WELNORO
{
    /// <summary>
    /// Caller-supplied fields for the auth code request. The key field is overwritten by CreateKey
    /// whenever a request is built.
    /// </summary>
    [Serializable]
    public class MyCardAuthCodeRequestData
    {
        public string uid;
        public string sid;
        public string product_id;
        public string area;
        public string key;

        public MyCardAuthCodeRequestData() {}

        /// <summary>
        /// Copies all five fields from another instance. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public MyCardAuthCodeRequestData(MyCardAuthCodeRequestData in_data)
        {
            this.uid = in_data.uid;
            this.sid = in_data.sid;
            this.product_id = in_data.product_id;
            this.area = in_data.area;
            this.key = in_data.key;
        }
    }
    /// <summary>
    /// Holds the parsed reply. PutDataIn fills authcode from "auth_code" and tid from "id".
    /// </summary>
    [Serializable]
    public class MyCardAuthCodeResponseData
    {
        public string authcode;
        public string tid;

        public MyCardAuthCodeResponseData() {}
        /// <summary>
        /// Copies both fields from in_data.
        /// </summary>
        public MyCardAuthCodeResponseData(MyCardAuthCodeResponseData in_data)
        {
            this.authcode = in_data.authcode;
            this.tid = in_data.tid;
        }
    }
    /// <summary>
    /// Handles the relationships and steps between the server and client to create a MyCardAuthCode
    /// </summary>
    public class MyCardAuthCode : ConnBase<MyCardAuthCodeRequestData, MyCardAuthCodeResponseData>
    {
        private FileIO<MyCardAuthCodeRequestData> file_request = new FileIO<MyCardAuthCodeRequestData>("MyCardAuthCodeRequestData", "MyCardAuthCodeRequestData.dat");
        private FileIO<MyCardAuthCodeResponseData> file_response = new FileIO<MyCardAuthCodeResponseData>("MyCardAuthCodeResponseData", "MyCardAuthCodeResponseData.dat");

        private string m_key = "YOUR_KEY";
        private string m_key2 = "YOUR_KEY2";
        private string m_authcode = "YOUR_AUTH_CODE";
        private string m_key1 = "YOUR_KEY1";

        public MyCardAuthCode() { }

        /// <summary>
        /// Sets the class name, base url and tag of this connection
        /// </summary>
        public void Start()
        {
            // Start must run before either request builder, because both read m_base_url when
            // assembling the URL.
            m_class_name = "MyCardAuthCode";
            m_base_url = "/app/mycard_pay";
            m_tag = "sdkapi_mycard_authcode";
        }

        /// <summary>
        /// Concatenates the field values with no separators, in a fixed order: uid, sid,
        /// product_id, area, then os_sys, game_name, system_number, device_id, game_version,
        /// timestamp, ip, and finally m_key1 and m_key2. The MD5 of that string is the result.
        /// Changing the order or the set of values changes the digest.
        /// </summary>
        public string CreateKey()
        {
            StringBuilder sb = new StringBuilder(256);
            sb.Append(m_request_data.uid);
            sb.Append(m_request_data.sid);
            sb.Append(m_request_data.product_id);
            sb.Append(m_request_data.area);
            sb.Append(m_request_base_data.os_sys);
            sb.Append(m_request_base_data.game_name);
            sb.Append(m_request_base_data.system_number);
            sb.Append(m_request_base_data.device_id);
            sb.Append(m_request_base_data.game_version);
            sb.Append(m_request_base_data.timestamp);
            sb.Append(m_request_base_data.ip);
            sb.Append(m_key1);
            sb.Append(m_key2);

            // A null field adds nothing to the concatenated string, because StringBuilder.Append
            // of a null string appends nothing.
            String md5key = WELNORO.Utilities.Md5Sum(sb.ToString());
            return md5key;
            
        }
        
        /// <summary>
        /// Creates the https headers based on the server's requirements
        /// </summary>
        public override void CreateHttpHeaders()
        {

        }

        /// <summary>
        /// Creates the https url based on the server's requirements 
        /// </summary>
        public override void CreateHttpRequestString()
        {
            // Records the build stage in the shared connection status before any work is done.
            m_eConnectStatus = eConnectStatus.kCreateRequestString;

            StringBuilder sb = new StringBuilder(1024);

            // The URL is built from m_sdk_url plus m_base_url, followed by every field as a query
            // parameter. Note that game_name is sent under the parameter name "game".
            sb.Append("https://");
            sb.Append(m_sdk_url);
            sb.Append(m_base_url);
            sb.Append("?uid=");
            sb.Append(m_request_data.uid);
            sb.Append("&sid=");
            sb.Append(m_request_data.sid);
            sb.Append("&product_id=");
            sb.Append(m_request_data.product_id);
            sb.Append("&area=");
            sb.Append(m_request_data.area);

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

            // The key is computed and stored in m_request_data only at this point. The key
            // therefore always reflects the request values in place when the request is built.
            m_request_data.key = CreateKey();
            sb.Append("&key=");
            sb.Append(m_request_data.key);

            m_conn_url = sb.ToString();
        }

        /// <summary>
        /// Creates the https data based on the server's requirements 
        /// </summary>
        public override void CreateHttpRequestData()
        {
            // Builds the same endpoint without a query string. The fields go into m_conn_data
            // instead.
            m_eConnectStatus = eConnectStatus.kCreateRequestData;
            StringBuilder sb = new StringBuilder(256);
            sb.Append("https://");
            sb.Append(m_sdk_url);
            sb.Append(m_base_url);

            m_conn_url = sb.ToString();

            // A fresh dictionary on each call keeps the Add calls below from throwing on duplicate
            // keys if the request is built more than once.
            m_conn_data = new Dictionary<string, string>();

            m_conn_data.Add("uid", m_request_data.uid);
            m_conn_data.Add("sid", m_request_data.sid);
            m_conn_data.Add("product_id", m_request_data.product_id);
            m_conn_data.Add("area", m_request_data.area);


            m_conn_data.Add("os_sys", m_request_base_data.os_sys);
            m_conn_data.Add("game", m_request_base_data.game_name);
            m_conn_data.Add("system_number", m_request_base_data.system_number);
            m_conn_data.Add("device_id", m_request_base_data.device_id);
            m_conn_data.Add("game_version", m_request_base_data.game_version);
            m_conn_data.Add("timestamp", m_request_base_data.timestamp);
            m_conn_data.Add("ip", m_request_base_data.ip);

            // Uses the same key computation as the URL form, so both request styles carry a
            // matching key for identical data.
            m_request_data.key = CreateKey();
            m_conn_data.Add("key", m_request_data.key);

            
        }

        /// <summary>
        /// Processes the data of the server's response
        /// </summary>
        /// <param name="rawJSON">the serer's response in brut form. In JSON Format</param>
        public override void ProcessJSON(string rawJSON)
        {
            // Marks the parse stage and clears the parse error flag before reading any field.
            m_eConnectStatus = eConnectStatus.kParseData;
            m_bParseError = false;

            JSONObject json = new JSONObject(rawJSON);

            // Base fields are read by type: succ as an integer (json_data.i), errorMsg as a
            // string, and runtime as a float. All three are stored as strings. A missing field
            // goes to CannotFindBaseDataField.
            json.GetField("succ", delegate(JSONObject json_data) { PutBaseDataIn("succ", json_data.i.ToString()); }, CannotFindBaseDataField);
            json.GetField("errorMsg", delegate(JSONObject json_data) { PutBaseDataIn("errorMsg", json_data.str); }, CannotFindBaseDataField);

            json.GetField("runtime", delegate(JSONObject json_data) { PutBaseDataIn("runtime", json_data.f.ToString()); }, CannotFindBaseDataField);

            // auth_code and id go through the base class's type-checked path. If either is
            // missing, CannotFindDataField is called instead.
            json.GetField("auth_code", delegate(JSONObject json_data) { PutDataIn_ID_WithCheckDataType("auth_code", json_data); }, CannotFindDataField);
            json.GetField("id", delegate(JSONObject json_data) { PutDataIn_ID_WithCheckDataType("id", json_data); }, CannotFindDataField);        
        }

        public override void ProcessError(string ErrorMessage)
        {
        }

        /// <summary>
        /// Puts the data of the server's response into the response data of the ConnBase object.
        /// </summary>
        /// <param name="field_name">the name of the field we are currently trying to fill in</param>
        /// <param name="field_data">the value associated with the field</param>
        protected override void PutDataIn(string field_name, string field_data)
        {
            // Only "auth_code" and "id" are mapped, to authcode and tid respectively. Any other
            // field name leaves the response data unchanged.
            if (field_name.Equals("auth_code"))
            {
                m_response_data.authcode = field_data;
            }
            else if (field_name.Equals("id"))
            {
                m_response_data.tid = field_data;
            }
        }
    }




}
