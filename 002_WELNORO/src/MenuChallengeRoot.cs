/*
 * Fills a challenge list screen from the event stage grade data already held in
 * SCAPI_EventStageLevelList_Base.Data. Start sets the two title labels from GlobalParamObject,
 * wires the back button to return to the special root menu, then adds one list item per grade
 * entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuChallengeRoot : MonoBehaviour {

  [SerializeField]
  private	GameObject	m_table;

  [SerializeField]
  private	UILabel	m_titleLabel;

  [SerializeField]
  private	UILabel m_subTitleLabel;

  [SerializeField]
  private ButtonObject m_backButton;

  [SerializeField]
  private GameObject m_listItemPrefab;

  private	void	Start()
  {
    initTitleLabel();
    initBackButton();
    generateItemList();
  }

  private void	initTitleLabel()
  {
    m_titleLabel.text		  = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventTitle;
    m_subTitleLabel.text	= SingletonMonoBehaviour<GlobalParamObject>.Instance.EventSubTitle;
  }

  private	void	initBackButton()
  {
    if (m_backButton)
    {
      m_backButton.callBack = delegate(int _, int __)
      {
        Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_ROOT, false, 20);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
      };
      m_backButton.enableBack();
    }
  }

  private	void	generateItemList()
  {
    // Only entries flagged is_challenge_target are listed, highest grade_type first: grade types
    // 1, 3, 2 would be added as 3, 2, 1, each handed to its item through SetData.
    List<SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA> gradeDataList = SCAPI_EventStageLevelList_Base.Data.TERM_EVENT_STAGE_GRADE_DATA
      .Where(x => x.is_challenge_target)
        .OrderByDescending(x => x.grade_type)
        .ToList()
        ;

    foreach(SCAPI_EventStageLevelList_Base._EVENT_STAGE_GRADE_DATA item in gradeDataList)
    {
      NGUITools.AddChild(m_table, m_listItemPrefab)
        .GetComponent<SpecialListChallenge>()
          .SetData(item);
    }
  }
}
