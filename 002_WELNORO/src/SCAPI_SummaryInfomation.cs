/*
 * Fetches summary info with a GET request and provides static helpers that read the stored reply.
 * Done parses the reply into the static Data, applies CURRENT_TIME and reports RESULT, and returns
 * true only for 1. Done does not touch the access token. Data starts null, so IsUpdateSpecialStage
 * and the two hasUnrecievedReward properties rely on Done having stored a reply first.
 */
using System.Collections.Generic;
using LitJson;
using System;

/// <summary>
/// サマリー情報取得APIアクセスクラス.
/// </summary>
public class SCAPI_SummaryInfomation : SCAPI_Base
{
	public static SummaryInfomation Data;

	/// <summary>
	/// サマリー情報を取得する
	/// </summary>
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// Uses GET rather than POST, with the session id and token joined by "@".
		sc.createConnectGet_SID("/user/profile/summaryInfo/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	/// <summary>
	/// 通信完了通知
	/// </summary>
	/// <param name="res">通信先から返却されたデータ.</param>
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<SummaryInfomation>(res);

        UpdateTime(Data.CURRENT_TIME);
        ResultCode(Data.RESULT);

        switch (Data.RESULT)
		{
            case 1:
                return true;

            default:
                return false;
		}
	}

    /// <summary>
    /// Returns true as soon as any id in the weekly, term or substory list is missing from
    /// SaveData.Data.specialStageList. For example, WEEK [3,5] with a saved list [3] returns true
    /// on 5. It returns false when the connection is inactive, when Data is null, when RESULT is
    /// not 1, or when every id is already saved, including when all three lists are empty.
    /// </summary>
    public static bool IsUpdateSpecialStage()
    {
        if (ServerClient.Instance.ConnectActive && Data != null)
        {
            if (Data.RESULT == 1)
            {
                foreach (int stageId in Data.SPECIAL_STAGE_WEEK)
                {
                    if (!SaveData.Data.specialStageList.Contains(stageId))
                    {
                        return true;
                    }
                }
                foreach (int stageId in Data.SPECIAL_STAGE_TERM)
                {
                    if (!SaveData.Data.specialStageList.Contains(stageId))
                    {
                        return true;
                    }
                }
                foreach (int stageId in Data.SPECIAL_STAGE_SUBSTORY)
                {
                    if (!SaveData.Data.specialStageList.Contains(stageId))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public static bool hasUnrecievedReward_Normal
    {
        get
        {
            // True when at least one normal mission is counted as completed. It reads Data
            // directly, so Data must already hold a reply.
            return 0 < Data.COMPLETED_NORMAL_MISSION_COUNT;
        }
    }

    public static bool hasUnrecievedReward_Term
    {
        get
        {
            // A daily count or a term count above zero is enough on its own.
            return 0 < Data.COMPLETED_DAILY_MISSION_COUNT || 0 < Data.COMPLETED_TERM_MISSION_COUNT;
        }
    }

    [System.Serializable]
    public class _card_detail
    {
        public int diver = 0;
        public int material = 0;
    }

    [System.Serializable]
    public class _PRESENT_BOX_COUNT
    {
        public int total;
        public int card;
        public int not_card;
        /// <summary>
        /// Initialised so that card_detail exists even when the reply omits it.
        /// </summary>
        public _card_detail card_detail = new _card_detail();
    }

    [System.Serializable]
    public class GachaHomeBannerData 
    {
        public int gacha_master_id;
        public int status;
        public string url;
        public long closed_at;
    }

    [System.Serializable]
    public class SummaryInfomation
    {
        public int RESULT;
        /// <summary>
        /// These defaults let a reply that omits fields still give zero counts and empty lists,
        /// which IsUpdateSpecialStage then iterates directly.
        /// </summary>
        public long NOTICE_UPDATE_TIME = 0;
        public int FRIEND_REQUEST_COUNT = 0;
        public _PRESENT_BOX_COUNT PRESENT_BOX_COUNT = new _PRESENT_BOX_COUNT();
        public int COMPLETED_NORMAL_MISSION_COUNT = 0;
        public int COMPLETED_DAILY_MISSION_COUNT = 0;
        public int COMPLETED_TERM_MISSION_COUNT = 0;
        public int EXCHANGE_POINT_SALE_FLAG = 0;
        public long CURRENT_TIME;
        public List<int> SPECIAL_STAGE_TERM = new List<int>();
        public List<int> SPECIAL_STAGE_WEEK = new List<int>();
        public List<int> SPECIAL_STAGE_SUBSTORY = new List<int>();

        public List<GachaHomeBannerData> GACHA_NOTICE_LIST = new List<GachaHomeBannerData>();
        public List<GachaHomeBannerData> GACHA_OPEN_LIST = new List<GachaHomeBannerData>();
    }
}
