/*
 * Generic base for a Unity component that sends one HTTP GET or POST request through Unity's WWW,
 * waits for it in a coroutine with a time limit, and turns the reply into typed response data and
 * callbacks. A subclass builds the URL and form fields, may add headers, and parses the JSON; its
 * parser feeds values back through PutBaseDataIn and PutDataIn. ConnectToSDK is the entry point:
 * it resets the base response, copies request base data, fires OnStart, builds the request, calls
 * GET or POST, then fires OnWaiting. WaitForRequest later fires OnFinish, OnError or OnTimeout.
 * m_eConnectStatus is shared by the request methods and both coroutines and tracks how far the
 * request got.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace WELNORO
{

    public abstract partial class ConnBase<T1, T2> : MonoBehaviour where T1 : new() where T2 : new()
    {
        /// <summary>
        /// Fired by ConnectToSDK with m_request_data before the subclass builds the URL or form
        /// data.
        /// </summary>
        [UnityEngine.HideInInspector]
        public callbackEventWithRequestData OnStart;
        /// <summary>
        /// Fired at the end of ConnectToSDK even when GET or POST returned false, but not after the
        /// early returns for a missing URL or missing POST data.
        /// </summary>
        [UnityEngine.HideInInspector]
        public callbackEventWithRequestData OnWaiting;
        [UnityEngine.HideInInspector]
        public callbackEventWithRequestData OnFailed;
        /// <summary>
        /// Fired by WaitForRequest with m_response_data when a reply left m_response_base_data.succ
        /// equal to 1.
        /// </summary>
        [UnityEngine.HideInInspector]
        public callbackEventWithResponseData OnFinish;
        [UnityEngine.HideInInspector]
        public callbackEventWithResponseData OnSave;
        [UnityEngine.HideInInspector]
        public callbackEventWithResponseData OnLoad;
        /// <summary>
        /// The id is either a local code in the 180000 range (missing URL, missing data, WWW
        /// creation, failed connection) or the succ value of the reply, so server-side errors
        /// usually arrive with id 0.
        /// </summary>
        [UnityEngine.HideInInspector]
        public callbackEventWithIDString OnError;
        /// <summary>
        /// Called with id 180001 when WaitForTimeout reached ConnectionTimeout before the WWW
        /// finished.
        /// </summary>
        [UnityEngine.HideInInspector]
        public callbackEventWithIDString OnTimeout;
        [UnityEngine.HideInInspector]
        public callbackEventWithString OnCannotFindField;

        /// <summary>
        /// Request in flight; WaitForRequest disposes it and sets it to null on timeout, so GetWWW
        /// can return null afterwards.
        /// </summary>
        protected WWW m_www;
        /// <summary>
        /// Rebuilt on every GET or POST: cleared, given the default header, then extended by the
        /// subclass in CreateHttpHeaders.
        /// </summary>
        protected Dictionary<string, string> m_headers;
        /// <summary>
        /// Created lazily by CreateItems; AddItem and AddItems only log an error until it exists.
        /// </summary>
        protected List<ConnectDataItem> m_items;
        /// <summary>
        /// Raw reply body or transport error of the last request; both are cleared by ResetRawData
        /// at the start of each GET or POST.
        /// </summary>
        protected string m_rawJSON;
        protected string m_rawERROR;
        protected eConnectStatus m_eConnectStatus;
        /// <summary>
        /// Seconds measured against Time.time, so scaled game time counts rather than wall-clock
        /// time.
        /// </summary>
        protected float ConnectionTimeout = 60.0f;
        protected string m_sdk_url = "sdk.example";

        protected string m_base_url;
        /// <summary>
        /// Full URL set by the subclass builders; ConnectToSDK refuses to send while it is null.
        /// </summary>
        protected string m_conn_url;
        /// <summary>
        /// POST fields set by CreateHttpRequestData; ConnectToSDK refuses a POST while it is null.
        /// </summary>
        protected Dictionary<string, string> m_conn_data;

        /// <summary>
        /// Used as the prefix of ConnectToSDK's log messages.
        /// </summary>
        protected string m_class_name = "ConnBase";
        protected string m_tag = "sdkapi_conn_base";

        /// <summary>
        /// Set by CannotFindBaseDataField and reset by ResetFlags, so it reflects only the reply
        /// parsed last.
        /// </summary>
        protected bool m_bNoBaseField;    // Has RequestBaseData field ? (like succ, error_msg, runtime...)
        protected bool m_bParseBaseError; // Has error on parse BASE data ?

        /// <summary>
        /// Set by CannotFindDataField when a subclass parser looks up a field the reply does not
        /// contain.
        /// </summary>
        protected bool m_bNoField;        // Has specific data field ? (like /fields/...)
        protected bool m_bParseError;     // Has error on parse data ?

        /// <summary>
        /// Becomes true only when PutBaseDataIn parses a succ of 1. It is reset only through
        /// ResetFlags inside a parse, so after a timeout or transport error it still holds the
        /// value from the last parsed reply.
        /// </summary>
        protected bool m_bIsRespSucc;     // Is request success ?

        /// <summary>
        /// Filled field by field by CopyRequestBaseData in ConnectToSDK; subclasses read it when
        /// building the URL or form.
        /// </summary>
        public RequestBase      m_request_base_data  = new RequestBase();
        public ResponseBase     m_response_base_data = new ResponseBase();

        /// <summary>
        /// The new() constraints on T1 and T2 are what allow these instances to be created here.
        /// The caller fills m_request_data before ConnectToSDK, and the subclass fills
        /// m_response_data in PutDataIn.
        /// </summary>
        public T1 m_request_data = new T1();
        public T2 m_response_data = new T2();

        /// <summary>
        /// Request-side callbacks receive T1, response-side callbacks receive T2, and error and
        /// timeout callbacks receive a numeric id with a message.
        /// </summary>
        [HideInInspector]
        public delegate void callbackEventWithRequestData(T1 data);
        [HideInInspector]
        public delegate void callbackEventWithResponseData(T2 data);
        [HideInInspector]
        public delegate void callbackEventWithIDString(int id, string msg);
        [HideInInspector]
        public delegate void callbackEventWithString(string msg);

        /// <summary>
        /// Called by GET and POST after the default header is already in m_headers, so a subclass
        /// adds to it with AddHeader; adding an existing key such as "X-VER" makes Dictionary.Add
        /// throw.
        /// </summary>
        public abstract void CreateHttpHeaders();
        /// <summary>
        /// Must set m_conn_url, query string included, before ConnectToSDK sends a GET.
        /// </summary>
        public abstract void CreateHttpRequestString();
        /// <summary>
        /// Must set m_conn_url and m_conn_data before ConnectToSDK sends a POST.
        /// </summary>
        public abstract void CreateHttpRequestData();

        /// <summary>
        /// Receives the reply already trimmed to its outermost braces. It must set
        /// m_response_base_data.succ through PutBaseDataIn, because WaitForRequest picks OnFinish
        /// or OnError from succ right after this call.
        /// </summary>
        public abstract void ProcessJSON(string rawJSON);
        /// <summary>
        /// Called with the WWW error text after succ has been forced to 0; setting succ to 1 here
        /// would route the result to OnFinish instead of OnError.
        /// </summary>
        public abstract void ProcessError(string ErrorMessage);

        /// <summary>
        /// Subclass parsers call this first so the flags describe only the current reply.
        /// </summary>
        protected void ResetFlags()
        {
            m_bNoBaseField    = false;
            m_bParseBaseError = false;
            
            m_bNoField        = false;
            m_bParseError     = false;

            m_bIsRespSucc     = false;
        }

        public bool IsNoBaseField()
        {
            return m_bNoBaseField;
        }

        public bool IsNoField()
        {
            return m_bNoField;
        }

        public bool IsParseBaseError()
        {
            return m_bParseBaseError;
        }

        public bool IsParseError()
        {
            return m_bParseError;
        }

        // If the success flag is not 1, IsAnyError() will return TRUE
        public bool IsAnyError()
        {
            return !m_bIsRespSucc;
        }

        /// <summary>
        /// These getters read values written by PutBaseDataIn or WaitForRequest; after
        /// ResetBaseData they return 0, an empty string and "0".
        /// </summary>
        public int GetResponseSucc()
        {
            return m_response_base_data.succ;
        }

        public string GetResponseErrorMessage()
        {
            return m_response_base_data.error_msg;
        }

        public string GetResponseProcessTime()
        {
            return m_response_base_data.process_time;
        }

        public WWW GetWWW()
        {
            return m_www;
        }

        public eConnectStatus GetConnStat()
        {
            return m_eConnectStatus;
        }

        public void SetSDKURL(string in_url)
        {
            m_sdk_url = in_url;
        }

        /// <summary>
        /// Returns a new dictionary on each call, so GET and POST never share or change one header
        /// set between requests.
        /// </summary>
        protected Dictionary<string, string> CreateDefaultHeaders()
        {
            Dictionary<string, string> default_header = new Dictionary<string, string>()
            {
                { "X-VER", "1.1.2" }
            };

            return default_header;
        }

        /// <summary>
        /// Does nothing if the headers dictionary was never created.
        /// </summary>
        public void ClearHeaders()
        {
            if (m_headers == null)
            {
                return;
            }

            m_headers.Clear();
        }

        /// <summary>
        /// Requires CreateHeaders to have run first. A duplicate key makes Dictionary.Add throw
        /// instead of replacing the value.
        /// </summary>
        public void AddHeader(string in_key, string in_value)
        {
            if (m_headers == null)
            {
                Debug.LogError("AddHeader() > Error : no items object.");
                return;
            }

            m_headers.Add(in_key, in_value);
        }

        public void CreateHeaders()
        {
            CreateHeaders(null);
        }

        /// <summary>
        /// Creates the dictionary only if missing and keeps existing entries, so callers clear it
        /// first when they want a fresh set, as GET and POST do.
        /// </summary>
        public void CreateHeaders(Dictionary<string, string> headers)
        {
            if (m_headers == null)
            {
                m_headers = new Dictionary<string, string>();
            } 

            AddHeaders(headers);
        }

        /// <summary>
        /// A null argument is ignored. Each entry is added with Dictionary.Add, so a key already
        /// present throws.
        /// </summary>
        public void AddHeaders(Dictionary<string, string> headers)
        {
            if (m_headers == null)
            {
                Debug.LogError("AddHeaders() > Error: no headers object.");
                return;
            }

            if (headers == null)
            {
                return;
            }

            foreach (KeyValuePair<string, string> entry in headers)
            {
                m_headers.Add(entry.Key, entry.Value);
            }
        }

        public void ClearItems(){
            if (m_items == null)
            {
                return;
            }

            m_items.Clear();
        }

        public void CreateItems()
        {
            CreateItems(null);
        }

        /// <summary>
        /// Same lazy-create-then-merge pattern as CreateHeaders; items already in the list are
        /// kept.
        /// </summary>
        public void CreateItems(List<ConnectDataItem> items)
        {
            if (m_items == null)
            {
                m_items = new List<ConnectDataItem>();
            }

            AddItems(items);
        }

        public void AddItem(ConnectDataItem ItemIcon)
        {
            if (m_items == null)
            {
                Debug.LogError("AddItems() > Error : no items object.");
                return;
            }

            m_items.Add(ItemIcon);
        }

        public void AddItems(List<ConnectDataItem> items)
        {
            if (m_items == null)
            {
                Debug.LogError("AddItems() > Error : no items object.");
                return;
            }

            if (items == null)
            {
                return;
            }

            foreach (ConnectDataItem item in items)
            {
                m_items.Add(item);
            }
        }

        /// <summary>
        /// Called at the start of ConnectToSDK so a failed request cannot report the previous
        /// request's succ, message or time.
        /// </summary>
        public void ResetBaseData()
        {
            m_response_base_data.succ = 0;
            m_response_base_data.error_msg = string.Empty;
            m_response_base_data.process_time = "0";
        }

        public void ResetRawData()
        {
            m_rawJSON = null;
            m_rawERROR = null;
        }

        /// <summary>
        /// Clears the eight delegates that SetupCallback assigns; OnCannotFindField is left as it
        /// is.
        /// </summary>
        public void ResetCallback()
        {
            OnStart         = null;
            OnWaiting       = null;
            OnFailed        = null;
            OnFinish        = null;
            OnSave          = null;
            OnLoad          = null;
            OnError         = null;
            OnTimeout       = null;
        }

        /// <summary>
        /// Only non-null arguments replace a handler, so passing null keeps the current one;
        /// ResetCallback is the way to remove handlers.
        /// </summary>
        public void SetupCallback( 
			callbackEventWithRequestData cbStart, 
			callbackEventWithRequestData cbWaiting, 
			callbackEventWithRequestData cbFailed, 
			callbackEventWithResponseData cbFinish, 
			callbackEventWithResponseData cbSave, 
			callbackEventWithResponseData cbLoad, 
			callbackEventWithIDString cbError, 
			callbackEventWithIDString cbTimeout ){

            if (cbStart != null) 
            {
                OnStart         = cbStart;
            }

            if (cbWaiting != null)
            {
                OnWaiting       = cbWaiting;
            }

            if (cbFailed != null)
            {
				OnFailed        = cbFailed;
            }

            if (cbFinish != null)
            {
				OnFinish        = cbFinish;
            }

            if (cbSave != null)
            {
                OnSave          = cbSave;
            }

            if (cbLoad != null)
            {
				OnLoad          = cbLoad;
            }

            if (cbError != null)
            {
                OnError         = cbError;
            }

            if (cbTimeout != null)
            {
                OnTimeout       = cbTimeout;
            }
        }

        public bool GET(string url)
        {
            // Status moves through start and send states, but it is already kConnectWaiting when
            // this returns, because the coroutine runs up to its first yield inside
            // StartCoroutine.
            m_eConnectStatus = eConnectStatus.kConnectStart;
            ResetRawData();

            // Setup Headers
            ClearHeaders();
            // Clearing first keeps headers from the previous request from piling up. The default
            // header goes in before CreateHttpHeaders so the subclass builds on top of it.
            CreateHeaders(CreateDefaultHeaders());
            CreateHttpHeaders();

            // Create WWW
            m_www = new WWW(url, null, m_headers);

            if (m_www == null) {
                Debug.LogError("WWW : GET : error! www == null");
                OnError(180009, "Cannot create WWW object. (GET)");
                return false;
            }

            m_eConnectStatus = eConnectStatus.kSendGETRequest;
            StartCoroutine(WaitForRequest());

            m_eConnectStatus = eConnectStatus.kConnectWaiting;
            return true;
        }
            
        /// <summary>
        /// Same flow as GET, but the body and the content type come from a WWWForm; post must not
        /// be null, since it is enumerated directly.
        /// </summary>
        public bool POST(string url, Dictionary<string, string> post)
        {
            m_eConnectStatus = eConnectStatus.kConnectStart;
            ResetRawData();

            // Create WWWForm
            WWWForm form = new WWWForm();

            if (form == null)
            {
                Debug.LogError("WWW : POST : error! form == null");
                OnError(180009, "Cannot create WWWForm object. (POST)");
                return false;
            }

            // Setup Headers
            ClearHeaders();
            CreateHeaders(CreateDefaultHeaders());
            CreateHttpHeaders();

            // WWWForm - Headers
            Dictionary<string, string> form_headers = form.headers;
            if (m_headers != null)
            {
                foreach (KeyValuePair<string, string> entry in m_headers)
                {
                    form_headers.Add(entry.Key, entry.Value);
                }
            }

            // WWWForm - Form data
            foreach (var post_arg in post)
            {
                form.AddField(post_arg.Key, post_arg.Value);
            }

            // Create WWW
            m_www = new WWW(url, form.data, form_headers);

            if (m_www == null)
            {
                Debug.LogError("WWW : POST : error! www == null");
                OnError(180009, "Cannot create WWW object. (POST)");
                return false;
            }

            m_eConnectStatus = eConnectStatus.kSendPOSTRequest;
            StartCoroutine(WaitForRequest());

            m_eConnectStatus = eConnectStatus.kConnectWaiting;
            return true;
        }

        /// <summary>
        /// Runs as a coroutine started by GET or POST. It waits for completion or timeout and then
        /// sorts the outcome into one of four cases: timeout, a body containing "notfile=", a body
        /// with no JSON braces, or JSON handed to ProcessJSON. A finished request with an error
        /// goes to ProcessError instead.
        /// </summary>
        public IEnumerator WaitForRequest()
        {
            m_eConnectStatus = eConnectStatus.kConnectWaiting;

            if (m_www == null)
            {
                Debug.LogError("WaitForRequest : error! www == null");
                OnError(180009, "Cannot create WWW object. (POST)");
                m_eConnectStatus = eConnectStatus.kConnectErrorNotInit;
                yield break;
            }

            // Suspends until WaitForTimeout ends; the only signal of a timeout is that it left
            // m_eConnectStatus at kConnectTimeout.
            yield return StartCoroutine(WaitForTimeout());

            // Timeout
            if (m_eConnectStatus == eConnectStatus.kConnectTimeout)
            {
                if (OnTimeout != null)
                {
                    OnTimeout(180001, "Request Timeout!");
                }

                m_www.Dispose();
                m_www = null;
                yield break;
            }

            m_eConnectStatus = eConnectStatus.kReceivedData;

            // has data, not error
            if (m_www.error == null)
            {
                m_rawJSON  = m_www.text;
                m_rawERROR = null;

                // responseNoFile
                if (m_rawJSON.Contains("notfile=")) 
                {
                    m_eConnectStatus = eConnectStatus.kConnectErrorResponseNoFile;

                    m_rawERROR = m_www.text;
                    m_response_base_data.succ = 0;
                    m_response_base_data.error_msg = m_rawERROR;
                    m_response_base_data.process_time = "0";

                    if (OnError != null)
                    {
                        OnError(m_response_base_data.succ, m_response_base_data.error_msg);
                    }

                    yield break;
                }

                // Cleanup the string
                int str_start = m_rawJSON.IndexOf("{");
                int str_end   = m_rawJSON.LastIndexOf("}");

                // No opening brace, or the last closing brace comes before the first opening one,
                // so the body is passed to OnError as the message.
                if (str_start < 0 || str_end < str_start)
                {
                    m_eConnectStatus = eConnectStatus.kConnectError;
                    m_response_base_data.succ = 0;
                    m_response_base_data.error_msg = m_rawJSON;
                    m_response_base_data.process_time = "0";

                    if (OnError != null)
                    {
                        OnError(m_response_base_data.succ, m_response_base_data.error_msg);
                    }

                    yield break;
                }

                string newJSON = m_rawJSON.Substring(str_start, (str_end-str_start+1) );
                
                ProcessJSON(newJSON);
                
                m_eConnectStatus = eConnectStatus.kConnectFinished;

                // The branch depends on succ as the parser left it, not on m_bIsRespSucc.
                if (m_response_base_data.succ == 1)
                {
                    if (OnFinish != null)
                    {
                        OnFinish(m_response_data);
                    }
                } else {
                    if (OnError != null)
                    {
                        OnError(m_response_base_data.succ, m_response_base_data.error_msg);
                    }
                }
            }
            // has data, but is error message , ex. Error 404
            else if (m_www.isDone)
            {
                m_rawJSON  = null;
                m_rawERROR = m_www.error;

                m_response_base_data.succ = 0;
                m_response_base_data.error_msg = m_rawERROR;
                m_response_base_data.process_time = "0";

                ProcessError(m_rawERROR);

                m_eConnectStatus = eConnectStatus.kConnectError;

                if (m_response_base_data.succ == 1)
                {
                    if (OnFinish != null)
                    {
                        OnFinish(m_response_data);
                    }
                } else {
                    if (OnError != null)
                    {
                        OnError(m_response_base_data.succ, m_response_base_data.error_msg);
                    }
                }
            }
            // no data, not error
            else
            {
                Debug.LogError("WWW is not done : \n" + m_www.error);
            }
        }

        public IEnumerator WaitForTimeout()
        {
            return WaitForTimeout(ConnectionTimeout);
        }

        /// <summary>
        /// Polls once per frame while the WWW is not done. Example: with timeout 60 and a start at
        /// Time.time 10, the first frame at 70 or later sets kConnectTimeout and leaves the loop.
        /// If the request is already done, the status is left untouched. m_www must not be null;
        /// WaitForRequest checks this before starting it.
        /// </summary>
        public IEnumerator WaitForTimeout(float timeout)
        {
            float requestTime = Time.time;

            while (!m_www.isDone)
            {
                if (Time.time - requestTime < timeout)
                {
                    yield return null;
                }
                else
                {
                    m_eConnectStatus = eConnectStatus.kConnectTimeout;
                    break;
                }
            }

            // Waits one more frame before returning control to WaitForRequest.
            yield return null;
            yield break;
        }

        /// <summary>
        /// Order matters: base data is reset and copied before the subclass builders run, because
        /// they read m_request_base_data. A connType other than GET or POST sends nothing but still
        /// fires OnStart and OnWaiting.
        /// </summary>
        public void ConnectToSDK(eConnectType connType)
        {
            bool bSucc = false;
            
            ResetBaseData();

            // Request Base Data
            CopyRequestBaseData(ObjectManager.inst.CreateRequestBaseData());

            // OnStart
            if (OnStart != null) 
            {
                OnStart(m_request_data);
            }
            
            switch (connType)
            {
            case eConnectType.kHttpGET:

                // GET - Request data 
                CreateHttpRequestString();

                // prepare URL
                if (m_conn_url == null) 
                {
                    Debug.LogError(m_class_name + ".ConnectToSDK() - Error: Please Set Connection URL!");
                    if (OnError != null) {
                        OnError(180000, "Error: Please Set Connection URL!");
                    }

                    return;
                }

                // A false return from GET adds a 180004 error on top of any error GET reported
                // itself.
                bSucc = GET(m_conn_url);
                if (!bSucc)
                {
                    if (OnError != null) {
                        OnError(180004, "Error: connection failed. (GET)");
                    }
                }

                break;
            case eConnectType.kHttpPOST:
                // POST - Request data 
                CreateHttpRequestData();

                // prepare URL
                if (m_conn_url == null) 
                {
                    Debug.LogError(m_class_name + ".ConnectToSDK() - Error: Please Set Connection URL!");
                    if (OnError != null) {
                        OnError(180000, "Error: Please Set Connection URL!");
                    }

                    return;
                }

                // check arguments
                if (m_conn_data == null) 
                {
                    Debug.LogError(m_class_name + ".ConnectToSDK() - Error: Please Set Connection DATA!");
                    if (OnError != null) {
                        OnError(180002, "Error: Please Set Connection DATA!");
                    }

                    return;
                }

                bSucc = POST(m_conn_url, m_conn_data);

                if (!bSucc)
                {
                    if (OnError != null) {
                        OnError(180004, "Error: connection failed. (POST)");
                    }
                }

                break;
            }

            // OnWaiting
            if (OnWaiting != null) 
            {
                OnWaiting(m_request_data);
            }
        }
            
        /// <summary>
        /// Passed to JSONObject.GetField as the not-found callback; the field name is not used and
        /// only the flag is set.
        /// </summary>
        public void CannotFindDataField(string field_name)
        {
            m_bNoField = true;
            
        }

        /// <summary>
        /// Not-found callback for the succ, errorMsg and runtime fields; sets only the base-field
        /// flag.
        /// </summary>
        public void CannotFindBaseDataField(string field_name)
        {
            m_bNoBaseField = true;
        }

        /// <summary>
        /// Accepts IDs sent either as JSON numbers or strings. A number such as 12345 is stored as
        /// "12345" through its integer value; any other JSON type is stored as an empty string.
        /// </summary>
        protected void PutDataIn_ID_WithCheckDataType(string field_name, JSONObject json_data)
        {
            if (json_data.IsNumber)
            {
                PutDataIn(field_name, json_data.i.ToString());
            } 
            else if (json_data.IsString)
            {
                PutDataIn(field_name, json_data.str);
            } 
            else 
            {
                PutDataIn(field_name, string.Empty);
            }
        }

        /// <summary>
        /// Subclasses map a field name to a member of m_response_data; CheckDataIn is available for
        /// validation.
        /// </summary>
        protected abstract void PutDataIn(string field_name, string field_data);

        /// <summary>
        /// Rejects a null name, null data or an empty name; empty data is accepted.
        /// </summary>
        protected bool CheckDataIn(string field_name, string field_data)
        {
            if (field_name == null)
            {
                Debug.LogError("CheckDataIn() > field_name = null");
                return false;
            }

            if (field_data == null)
            {
                Debug.LogError("CheckDataIn(" + field_name + ") > field_data = null");
                return false;
            }

            if (field_name.Length == 0)
            {
                Debug.LogError("CheckDataIn() > field_name is empty");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unknown names are ignored. A succ value is parsed with int.Parse, so non-integer text
        /// throws; "1" sets m_bIsRespSucc to true and "0" sets it to false.
        /// </summary>
        protected void PutBaseDataIn(string field_name, string field_data)
        {
            if (!CheckDataIn(field_name, field_data))
            {
                return;
            }

            if (field_name.Equals("succ")) {

                m_response_base_data.succ = int.Parse(field_data);
                m_bIsRespSucc = (m_response_base_data.succ == 1);

            }
            else if (field_name.Equals("errorMsg")) {

                m_response_base_data.error_msg = field_data;

            }
            else if (field_name.Equals("runtime")) {

                m_response_base_data.process_time = field_data;

            }
        }
    
        /// <summary>
        /// data must not be null; the seven fields are copied one by one.
        /// </summary>
        public void CopyRequestBaseData(RequestBase data)
        {
            m_request_base_data.os_sys          = data.os_sys;
            m_request_base_data.game_name       = data.game_name;
            m_request_base_data.system_number   = data.system_number;
            m_request_base_data.device_id       = data.device_id;
            m_request_base_data.game_version    = data.game_version;
            m_request_base_data.timestamp       = data.timestamp;
            m_request_base_data.ip              = data.ip;
        }

    }

}
