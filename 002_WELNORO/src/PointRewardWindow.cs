/*
 * Holds inspector-assigned references of the point reward window prefab, which PointRankingReward
 * reads to show the point total and build the scroll list.
 */
using UnityEngine;

public class PointRewardWindow : MonoBehaviour
{
    public ScrollViewController m_scrollviewcontroller;
    public UIScrollView m_scrollview;
    public GameObject m_scrollbarObj;
    public GameObject m_gridObject;
    public UIWidget m_widget;
    public UILabel m_point;
}
