/*
 * Shows the substory panel linked to a main stage. SetStory looks up the substory entry, fills
 * labels and banner, and installs a handler that swaps arrow visibility as the centred window
 * changes. The arrows centre either the main or the substory window. SetCloseButton must run
 * before OnClick_GoSubStory, which closes the popup through that button's handler and then
 * switches to the special menu.
 */
using UnityEngine;
using System.Linq;
using ValraLix;
using static Menu;

namespace RailMap
{
    public class StageInfoSubstory : MonoBehaviour
    {
        [SerializeField] GameObject m_substoryWindow;
        [SerializeField] GachaArrow m_arrow;
        [SerializeField] UICenterOnChild m_childrenWindows;
        [SerializeField] UILabel m_name;
        [SerializeField] UILabel m_title;
        ButtonObject m_closeButton;
        [SerializeField] Transform m_mainStage;
        [SerializeField] Transform m_subStage;

        SCAPI_StageInfo._SUBSTORY_STAGE_LIST stageInfo;

        public void SubstoryOff()
        {
            m_arrow.gameObject.SetActive(false);
            m_substoryWindow.SetActive(false);
        }

        public void SetStory(int stageNo)
        {
            // First throws when no substory entry has this stage as its main-stage condition; if
            // several match, the first is used.
            stageInfo = SCAPI_StageInfo.Data.SUBSTORY_STAGE_LIST.First(_substory => _substory.cond_main_stage_id == stageNo);
            m_title.text = stageInfo.stage_name;
            m_name.text = stageInfo.character_name;
            SingletonMonoBehaviour<WebFileManager>.Instance.Texture(this.gameObject, "scroll/pos_sub/character/image", stageInfo.banner_url, WebFileManager.TYPE.BANNER);
            // After centring finishes, the arrow leading to the other window is scaled to full
            // height and the opposite one to zero height. The left arrow keeps x at -1 as a mirror
            // image.
            m_childrenWindows.onFinished = () =>
            {
                if (m_childrenWindows.centeredObject == m_substoryWindow)
                {
                    TweenScale.Begin(m_arrow.left, 0.2f, new Vector3(-1, 1, 1));
                    TweenScale.Begin(m_arrow.right, 0.2f, new Vector3(1, 0, 1));
                }
                else
                {
                    TweenScale.Begin(m_arrow.left, 0.2f, new Vector3(-1, 0, 1));
                    TweenScale.Begin(m_arrow.right, 0.2f, new Vector3(1, 1, 1));
                }
            };
        }

        public void OnClick_GoSubStory()
        {
            // Closes the popup first, then records the substory stage as the quest return target
            // before changing menus.
            m_closeButton.callBack(0, m_closeButton.callBackParam);
            SingletonMonoBehaviour<GlobalParamObject>.Instance.SetReturnTargetQuest(stageInfo.stage_master_id, 0, StageType.Substory, TermStageType.Normal);
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_ROOT, false, 20, null);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        }

        public void SetCloseButton(ButtonObject button)
        {
            m_closeButton = button;
        }

        public void TapCallback()
        {
            // The null check makes a tap before SetCloseButton do nothing.
            if (m_closeButton != null) m_closeButton.callBack(0, m_closeButton.callBackParam);
        }

        public void OnClick_RightArrow()
        {
            m_childrenWindows.CenterOn(m_subStage);
        }

        public void OnClick_LeftArrow()
        {
            m_childrenWindows.CenterOn(m_mainStage);
        }
    }
}
