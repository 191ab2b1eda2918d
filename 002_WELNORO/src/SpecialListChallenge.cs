/*
 * Row for a challenge stage. SetData stores the grade entry and fills the name and cleared-count
 * labels. Each of the three click handlers writes that entry's stage id and reward tab 1 to the
 * GlobalParamObject singleton before switching sub-menu.
 */
using UnityEngine;

public class SpecialListChallenge : MonoBehaviour
{
    [SerializeField] private UILabel m_stageNameLabel;
    [SerializeField] private UILabel m_clearedCountLabel;

    /// <summary>
    /// Null until SetData runs, and every click handler reads stage_id from it.
    /// </summary>
    private SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA gradeData;
    
    public void SetData(SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA data)
    {
        this.gradeData = data;
        this.m_stageNameLabel.text = gradeData.stage_name;
        this.m_clearedCountLabel.text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "challenge_cleared_count"), gradeData.challenge_cleared_count );
    }

    /// <summary>
    /// Body and list taps lead to the same point-ranking menu, and only the reward button goes to
    /// the point-reward menu.
    /// </summary>
    public void OnClickBody()
    {
        SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID = this.gradeData.stage_id;
        SingletonMonoBehaviour<GlobalParamObject>.Instance.RewardTab = 1; //1：獲得報酬の大タグ。「0」が獲得難易度
        //獲得難易度選択シーンへ
        Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_POINT_RANKING, false,  20);
        SoundManager.Instance.PlaySE_ButtonSysOK();
    }

    public void OnClickRewardButton()
    {
        SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID = gradeData.stage_id;
        SingletonMonoBehaviour<GlobalParamObject>.Instance.RewardTab = 1; //1：獲得報酬の大タグ。「0」が獲得難易度
        //獲得報酬報酬確認シーンへ
        Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_POINT_REWARD, false,  20);
        SoundManager.Instance.PlaySE_ButtonSysOK();
    }
    public void OnClickListButton()
    {
        SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID = this.gradeData.stage_id;
        SingletonMonoBehaviour<GlobalParamObject>.Instance.RewardTab = 1; //1：獲得報酬の大タグ。「0」が獲得難易度
        //獲得難易度選択シーンへ
        Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_POINT_RANKING, false,  20);
        SoundManager.Instance.PlaySE_ButtonSysOK();
    }
}
