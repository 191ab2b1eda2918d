/*
 * Holds inspector-assigned references of the ranking reward window prefab; PointRankingReward
 * fills its container and resizes its widget as bands are added.
 */
using UnityEngine;

public class RankingRewardWindow : MonoBehaviour
{
    public ScrollViewController m_scrollviewcontroller;
    public UIScrollView m_scrollview;
    public GameObject m_scrollbarObj;
    public GameObject m_Container;
    public UIWidget m_widget;
}
