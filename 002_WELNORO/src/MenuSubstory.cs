/*
 * Holds the substory screen's back button and list view. SetBackButton stores the callback
 * parameter and the callback before enabling the back button.
 */
using UnityEngine;

public class MenuSubstory : MonoBehaviour {

    public enum ObjectType
    {
        NEW = 0,
        CLEAR = 1,
        LOCK = 2,
        QUEST = 3,

        TIME = 4,
        NO_CONTINUE = 5,
        KEY = 6,
    }
    [SerializeField] private ButtonObject m_backButton;
    [SerializeField] private GameObject m_listView;

    public void SetBackButton(ButtonObject.callbackButton callback, int param)
    {
        m_backButton.callBackParam = param;
        m_backButton.callBack = callback;
        m_backButton.enableBack();
    }

    public GameObject GetScrollView()
    {
        return m_listView;
    }
}
