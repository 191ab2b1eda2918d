/*
 * Holds inspector-assigned references for a ranking detail window: a diver info prefab, scroll
 * list parts, a face icon object and a rank value label.
 */
using UnityEngine;

public class RankingDetailWindow : MonoBehaviour
{
    public GameObject prefabDiverInfo;
    public ScrollViewController m_scrollviewcontroller;
    public UIScrollView m_scrollview;
    public GameObject m_scrollBarObj;
    public GameObject m_Container;
    public UIWidget m_widget;
    public GameObject m_faceicon;
    public UILabel m_rankvalue;
}
