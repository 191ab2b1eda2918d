/*
 * Exposes the friend ranking area of the stage popup: each of its two arrows can be shown or
 * hidden separately, and callers get its scroll view controller to fill the list.
 */
using UnityEngine;

namespace RailMap
{
    public class StageInfoFriendRanking : MonoBehaviour
    {
        [SerializeField] GameObject m_leftArrow;
        [SerializeField] GameObject m_rightArrow;
        [SerializeField] ScrollViewController m_scrollView;

        public void LeftArrowEnable(bool isEnable)
        {
            m_leftArrow.SetActive(isEnable);
        }

        public void RightArrowEnable(bool isEnable)
        {
            m_rightArrow.SetActive(isEnable);
        }

        public ScrollViewController GetScrollViewController()
        {
            return m_scrollView;
        }
    }
}
