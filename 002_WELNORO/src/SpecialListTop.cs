/*
 * Top row of a special list. It exposes its schedule label and shows or hides the banner, total
 * and result markers.
 */
using UnityEngine;

public class SpecialListTop : SpecialListBase
{
    [SerializeField] private UILabel m_timeSchedule;
    [SerializeField] private GameObject m_bannerObj;
    [SerializeField] private UILabel m_bannerMsg;
    [SerializeField] private GameObject m_totalObj;
    [SerializeField] private GameObject m_resultObj;

    public UILabel GetTimeScheduleLabel()
    {
        return m_timeSchedule;
    }

    /// <summary>
    /// The ranking and point messages share one banner object and label, so the last call decides
    /// the text. The text is set even when the flag hides the banner.
    /// </summary>
    public void ShowRankingMsg(bool flag)
    {
        m_bannerObj.SetActive(flag);
        m_bannerMsg.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_list_ranking");
    }

    public void ShowPointMsg(bool flag)
    {
        m_bannerObj.SetActive(flag);
        m_bannerMsg.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_list_point");
    }

    public void ShowGetTotalMsg(bool flag)
    {
        m_totalObj.SetActive(flag);
    }

    public void ShowResultMsg(bool flag)
    {
        m_resultObj.SetActive(flag);
    }
}
