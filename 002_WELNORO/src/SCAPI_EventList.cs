/*
 * Requests the list of serial-code events and keeps the parsed reply in the static Data for
 * callers to read. Open always appends the fixed language segment "JA", so the request does not
 * vary with any client setting. Done refreshes time and token and succeeds only on RESULT 1.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_EventList : SCAPI_Base
{
    [Serializable]
    public class _SERIAL_CODE_EVENTS
    {
        public int serial_master_id;
        public string event_title;
        public int regist_limit_count;
        public string language_code;
        public long start_at;
        public long end_at;
        public string banner_url;
    }
    
    [Serializable]
    public class EventResult
    {
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
        /// <summary>
        /// Defaults to 1, so a reply that lacks a RESULT field counts as success.
        /// </summary>
        public int RESULT = 1;

        public List<_SERIAL_CODE_EVENTS> SERIAL_CODE_EVENTS = new List<_SERIAL_CODE_EVENTS>();
    }

    public static EventResult Data;

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectGet_SID("/event/serialcode/get/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/JA");
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<EventResult>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        if (Data.RESULT == 1)
        {
            return true;
        }
        return false;
    }
}
