/*
 * Holds the references to one diver list's scroll view, widget, scroll bar and grid, which
 * MenuDiverSelect reads back through its getters.
 */
using UnityEngine;


public class MenuDiverScroll : MonoBehaviour
{
    // -- Public Fields

    public UIScrollView	scrollView;
    public UIWidget			widget;
    public GameObject		scrollViewObject;
    public GameObject		scrollBarObject;
    public GameObject		gridObject;
}
