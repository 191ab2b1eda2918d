/*
 * Drives the special-quest top menu from the static SCAPI_EventStageEntrance.Data. Start stops
 * unless that data loaded with RESULT 1. It then picks a recommendation (the first entrance
 * banner, else the week stage info), adds week bonus effects, shows the banner and its period, and
 * marks updated quest categories with exclamation points. The public QuestTo methods are button
 * handlers: most skip while the server client is busy, refresh a stage list and hand control to
 * the sibling MenuSpecialRoot. QuestToRecommend routes by the banner's stage type, and the Force
 * variants check the stage id before forcing a move.
 */
using System;
using System.Linq;
using UnityEngine;

public class MenuSpecialTop : MonoBehaviour
{
    [SerializeField] private Transform m_transform;
    [SerializeField] private UILabel m_message;
    [SerializeField] private UILabel m_periodLabel;
    [SerializeField] private GameObject m_eventCoin;
    [SerializeField] private GameObject m_eventAp;
    [SerializeField] private GameObject m_eventExp;
    [SerializeField] private GameObject m_eventDrop;
    [SerializeField] private GameObject m_eventBox;
    /// <summary>
    /// One effect slot per quest category, indexed by the QuestType constants 0 to 4.
    /// </summary>
    [SerializeField] private SpecialQuestEffect[] m_questEffects = new SpecialQuestEffect[] {
        new SpecialQuestEffect(),
        new SpecialQuestEffect(),
        new SpecialQuestEffect(),
        new SpecialQuestEffect(),
        new SpecialQuestEffect()
    };
    [SerializeField] private UICompositeToggle m_substoryToggle;
    [SerializeField] private UICompositeToggle m_challengeToggle;

    /// <summary>
    /// Found in Start among the parent's children, and used by every category handler and force
    /// move.
    /// </summary>
    private MenuSpecialRoot m_special;
    private MessageData m_messages;
    /// <summary>
    /// Holds the first entrance banner, or null when the list is empty. Null switches the
    /// recommendation to the week stage info.
    /// </summary>
    private SCAPI_EventStageEntrance._STAGE_ENTRANCE_BANNER_LIST m_recommend;
    private long m_masterCheckTime;

    private bool m_isRunning = true;
    /// <summary>
    /// Cleared when entrance data is missing, or when there is neither a banner nor a week stage
    /// with a positive id. While false, the banner, week effects, recommend button and week button
    /// do nothing.
    /// </summary>
    private bool m_isRecommend = true;

    #region EnumClasses
    /// <summary>
    /// These constants are used here only as indexes into m_questEffects.
    /// </summary>
    private class QuestType
    {
        public const int TERM = 0; // ノーマルクエスト
        public const int KEY = 1; // KEYクエスト
        public const int WEEK = 2; // サブクエストクエスト
        public const int SUBSTORY = 3; // 幕間クエスト
        public const int CHALLENGE = 4; // 挑戦クエスト
    }
    #endregion EnumClass
    #region MonoBehaviours
    private void Start()
    {
        // m_special is found first, so the quest routing methods have it even without entrance data.
        m_special = m_transform.parent.GetComponentInChildren<MenuSpecialRoot>();

        // Without successful entrance data nothing else is built.
        if(SCAPI_EventStageEntrance.Data == null || SCAPI_EventStageEntrance.Data.RESULT != 1)
        {
            // With both flags false, Update and every recommendation path return early, and
            // m_messages and m_recommend stay unset.
            m_isRunning = false;
            m_isRecommend = false;
            return;
        }

        // m_messages is loaded before SetWeekQuestEffect and SetBanner, because both format
        // messages through it.
        m_messages = SingletonMonoBehaviour<MessageData>.Instance;

        // Only the first banner is ever used.
        if(0 < SCAPI_EventStageEntrance.Data.STAGE_ENTRANCE_BANNER_LIST.Count) {
            m_recommend = SCAPI_EventStageEntrance.Data.STAGE_ENTRANCE_BANNER_LIST[0];
        }
        if(m_recommend == null) {
            // The week fallback must exist with a positive id. So when m_isRecommend stays true
            // without a banner, WEEK_STAGE_INFO is non-null, and SetBanner and GetDisableTime rely
            // on that.
            SCAPI_EventStageEntrance._WEEK_STAGE_INFO weekStageInfo = SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO;
            if(weekStageInfo == null || weekStageInfo.id <= 0) {
                m_isRecommend = false;
            }
        }

        SetWeekQuestEffect();

        m_message.text = m_messages.Get("menu", "special_recommend_quest_message");

        SetBanner();

        // エフェクト作成
        if(SCAPI_EventStageEntrance.IsUpdateEventTermStage(TermStageType.Normal)) {
            m_questEffects[QuestType.TERM].ExclamationPointActive();
        }
        if(SCAPI_EventStageEntrance.IsUpdateEventTermStage(TermStageType.KeyLocked)) {
            m_questEffects[QuestType.KEY].ExclamationPointActive();
        }
        if(SCAPI_EventStageEntrance.IsUpdateEventWeekStage()) {
            m_questEffects[QuestType.WEEK].ExclamationPointActive();
        }
        // An empty substory list turns its toggle off and gets no exclamation mark.
        // QuestToSubstory then only plays the NG sound.
        if(SCAPI_EventStageEntrance.Data.SUBSTORY_STAGE_LIST.Count == 0) {
            m_substoryToggle.booleanValue = false;
        }
        else if(SCAPI_EventStageEntrance.IsUpdateEventSubstoryStage()) {
            m_questEffects[QuestType.SUBSTORY].ExclamationPointActive();
        }
        // The same rule applies to the challenge list, whose update check goes through the
        // term-stage test with the Challenge type.
        if(SCAPI_EventStageEntrance.Data.SP_STAGE_CHALLENGE_LIST.Count == 0) {
            m_challengeToggle.booleanValue = false;
        }
        else if(SCAPI_EventStageEntrance.IsUpdateEventTermStage(TermStageType.Challenge)) {
            Debug.LogError(m_questEffects.Count());
            Debug.LogError((int)QuestType.CHALLENGE);
            m_questEffects[QuestType.CHALLENGE].ExclamationPointActive();
        }
    }

    private void SetWeekQuestEffect()
    {
        if(!m_isRecommend) {
            return;
        }

        // All week bonuses go into the WEEK slot, one child effect per active event.
        SpecialQuestEffect questEffect = m_questEffects[QuestType.WEEK];
        SCAPI_EventStageEntrance._WEEK_STAGE_INFO weekStageInfo = SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO;
        if(weekStageInfo == null) {
            return;
        }

        // AP shows the remaining percentage. An effective amount of 30 gives 100 - 30 = 70, while
        // 0 or less gives 100, and the number goes into the "percent" message.
        if(weekStageInfo.event_ap != null && weekStageInfo.event_ap.event_on) {
            int percentage = weekStageInfo.event_ap.effective_amount > 0
                ? 100 - weekStageInfo.event_ap.effective_amount
                : 100;
            string text = string.Format(m_messages.Get("menu", "percent"), percentage);
            questEffect.CreateQuestValue(m_eventAp, text);
        }
        // Coin and EXP show the raw effective amount through the "scale" message.
        if(weekStageInfo.event_coin != null && weekStageInfo.event_coin.event_on) {
            string text = string.Format(m_messages.Get("menu", "scale"), weekStageInfo.event_coin.effective_amount);
            questEffect.CreateQuestValue(m_eventCoin, text);
        }
        if(weekStageInfo.event_exp != null && weekStageInfo.event_exp.event_on) {
            string text = string.Format(m_messages.Get("menu", "scale"), weekStageInfo.event_exp.effective_amount);
            questEffect.CreateQuestValue(m_eventExp, text);
        }
        // A mid drop rate adds a middle arrow and a big one adds a big arrow. With both on, two
        // arrow effects are created from the same prefab.
        if(weekStageInfo.event_drop_rate_mid != null && weekStageInfo.event_drop_rate_mid.event_on) {
            questEffect.CreateQuestArrow(m_eventDrop, true);
        }
        if(weekStageInfo.event_drop_rate_big != null && weekStageInfo.event_drop_rate_big.event_on) {
            questEffect.CreateQuestArrow(m_eventDrop, false);
        }
        // The treasure box effect always uses the middle arrow.
        if(weekStageInfo.event_treasurebox_drop_rate != null && weekStageInfo.event_treasurebox_drop_rate.event_on) {
            questEffect.CreateQuestArrow(m_eventBox, true);
        }
    }

    private void SetBanner()
    {
        if(!m_isRecommend) {
            return;
        }

        string bannerImage = string.Empty;
        long disabled = 0;
        // A banner supplies its image and disabled_at. Otherwise the week stage's banner_url and
        // event_close_at are used, and Start guarantees these exist whenever m_isRecommend is
        // still true.
        if(m_recommend != null) {
            bannerImage = m_recommend.banner_image;
            disabled = m_recommend.disabled_at;
        }
        else {
            SCAPI_EventStageEntrance._WEEK_STAGE_INFO week = SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO;
            bannerImage = week.banner_url;
            disabled = week.event_close_at;
        }

        // The image is loaded onto the child at "recommended/special_list_top/banner_base". The
        // period label shows the chosen timestamp formatted by GetEndTimeString inside the period
        // message.
        SingletonMonoBehaviour<WebFileManager>.Instance.Texture(gameObject, "recommended/special_list_top/banner_base", bannerImage, WebFileManager.TYPE.BANNER);
        m_periodLabel.text = string.Format(m_messages.Get("menu", "menu_special_top_period"), SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeString(disabled));
    }
    #endregion MonoBehaviours
    #region Recommend
    public void QuestToRecommend()
    {
        if(!m_isRecommend) {
            return;
        }

        // With a banner, the stage type picks the route; without one, the recommendation opens the
        // week stage list.
        if(m_recommend != null) {
            StageType type = GetParseOfStageType();
            switch(type) {
            case StageType.Ranking:
                QuestToDreamMasters();
                break;
            case StageType.Week:
                QuestToWeekForce();
                break;
            case StageType.Substory:
                QuestToSubstoryForce();
                break;
            case StageType.Term:
                QuestToTermForce();
                break;
            // Normal and any unmapped stage type open the map select sub-menu.
            default:
                QuestToNormal();
                break;
            }
        }
        else {
            QuestToWeek();
        }
    }

    private void QuestToSubstoryForce()
    {
        // The recommended stage must be in the current substory list, otherwise the error popup
        // opens instead.
        if(SCAPI_EventStageEntrance.Data.SUBSTORY_STAGE_LIST.Any(_id => _id == m_recommend.stage_master_id)) {
            // The return target (stage id, 0, Substory, Normal) is stored on the GlobalParamObject
            // singleton before MenuSpecialRoot is asked to force the move.
            SingletonMonoBehaviour<GlobalParamObject>.Instance
                .SetReturnTargetQuest(m_recommend.stage_master_id, 0, StageType.Substory, TermStageType.Normal);
            m_special.QuestLevelForceMove();
            SoundManager.Instance.PlaySE_ButtonSysOK();
        }
        else {
            ErrorPopup();
        }
    }

    private void QuestToWeekForce()
    {
        // The same check runs against the week stage list, and a match stores a Week return
        // target.
        if(SCAPI_EventStageEntrance.Data.WEEK_STAGE_LIST.Any(_id => _id == m_recommend.stage_master_id)) {
            SingletonMonoBehaviour<GlobalParamObject>.Instance
                .SetReturnTargetQuest(m_recommend.stage_master_id, 0, StageType.Week, TermStageType.Normal);
            m_special.QuestLevelForceMove();
            SoundManager.Instance.PlaySE_ButtonSysOK();
        }
        else {
            ErrorPopup();
        }
    }

    private void QuestToTermForce()
    {
        // Shared success path: the matched category goes to TermStageType, while the return target
        // is always recorded with TermStageType.Normal.
        Action<TermStageType> quest = type => {
            SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType = type;
            SingletonMonoBehaviour<GlobalParamObject>.Instance
                .SetReturnTargetQuest(m_recommend.stage_master_id, 0, StageType.Term, TermStageType.Normal);
            m_special.QuestLevelForceMove();
            SoundManager.Instance.PlaySE_ButtonSysOK();
        };

        // Lists are checked in the order normal, key-locked, challenge, and the first list that
        // contains the id decides the type.
        if(SCAPI_EventStageEntrance.Data.SP_STAGE_NORMAL_LIST.Any(_id => _id == m_recommend.stage_master_id)) {
            quest(TermStageType.Normal);
        }
        else if(SCAPI_EventStageEntrance.Data.SP_STAGE_KEYLOCKED_LIST.Any(_id => _id == m_recommend.stage_master_id)) {
            quest(TermStageType.KeyLocked);
        }
        else if(SCAPI_EventStageEntrance.Data.SP_STAGE_CHALLENGE_LIST.Any(_id => _id == m_recommend.stage_master_id)) {
            quest(TermStageType.Challenge);
        }
        else {
            ErrorPopup();
        }
    }

    private void QuestToNormal()
    {
        Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MAP_SELECT,
                        false,
                        20);
        SoundManager.Instance.PlaySE_ButtonSysOK();
    }

    private StageType GetParseOfStageType()
    {
        // stage_type 1 to 5 maps to Normal, Term, Week, Ranking and Substory, so 5 routes to
        // QuestToSubstoryForce. Any other number falls back to Normal.
        switch(m_recommend.stage_type)
        {
        case 1: return StageType.Normal;
        case 2: return StageType.Term;
        case 3: return StageType.Week;
        case 4: return StageType.Ranking;
        case 5: return StageType.Substory;
        default: return StageType.Normal;
        }
    }
    #endregion Recommend

    /// <summary>
    /// Each category handler ignores taps while the server client is busy, refreshes that
    /// category's stage list in the entrance data, then calls the matching MenuSpecialRoot
    /// callback.
    /// </summary>
    public void QuestToTerm()
    {
        if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
            return;
        }
        SCAPI_EventStageEntrance.UpdateEventTermStageList(TermStageType.Normal);
        m_special.TopCallback();
    }

    public void QuestToKey()
    {
        if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
            return;
        }
        SCAPI_EventStageEntrance.UpdateEventTermStageList(TermStageType.KeyLocked);
        m_special.KeyLockCallback();
    }

    public void QuestToWeek()
    {
        // The week button also does nothing when there is no recommendation, including when
        // entrance data failed to load.
        if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() || !m_isRecommend) {
            return;
        }
        SCAPI_EventStageEntrance.UpdateEventWeekStageList();
        m_special.WeekCallback();
    }

    public void QuestToSubstory()
    {
        if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
            return;
        }

        // An empty list only plays the NG sound, which matches the toggle switched off in Start.
        if(SCAPI_EventStageEntrance.Data.SUBSTORY_STAGE_LIST.Count == 0) {
            SoundManager.Instance.PlaySE_ButtonSysNG();
        }
        else {
            SCAPI_EventStageEntrance.UpdateEventSubstoryStageList();
            m_special.SubstoryCallback();
        }
    }

    public void QuestToChallenge()
    {
        if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
            return;
        }

        // The same empty-list rule applies to challenge stages.
        if(SCAPI_EventStageEntrance.Data.SP_STAGE_CHALLENGE_LIST.Count == 0) {
            SoundManager.Instance.PlaySE_ButtonSysNG();
        }
        else {
            SCAPI_EventStageEntrance.UpdateEventTermStageList(TermStageType.Challenge);
            m_special.ChallengeCallback();
        }
    }

    public void QuestToDreamMasters()
    {
        if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
            return;
        }

        // Ranking stages leave the special menu for the ranking root sub-menu.
        Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_RANKING_ROOT,
                        false,
                        20);
        SoundManager.Instance.PlaySE_ButtonSysOK();
    }

    private void ErrorPopup()
    {
        // The close action shuts the popup and plays the NG sound again, since the sound also
        // plays when the popup opens.
        Action close = () => {
            Menu.MenuSubRoot.ClosePopup();
            SoundManager.Instance.PlaySE_ButtonSysNG();
        };

        MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
        PopupParts popup = Menu.MenuSubRoot.OpenPopup( 4, null, false );
        // The popup gets the entrance error title and description, and its button 0 runs the close
        // action.
        popup.SetText( message.Get("menu", "special_entrance_error_title"), message.Get("menu", "special_entrance_error_desc") );
        popup.SetButtonCallback( 0, close);

        SoundManager.Instance.PlaySE_ButtonSysNG();
    }

    private long GetDisableTime()
    {
        // Uses the same fallback as SetBanner, so without a banner it reads WEEK_STAGE_INFO, which
        // must be non-null.
        return m_recommend != null
            ? m_recommend.disabled_at
            : SCAPI_EventStageEntrance.Data.WEEK_STAGE_INFO.event_close_at;
    }

    private void Update()
    {
        if(!m_isRunning || !m_isRecommend) {
            return;
        }
    }
}
