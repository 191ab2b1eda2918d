/*
 * Base for special-list rows. It positions the row, hands out indexed child objects and wires the
 * row's button with a callback and parameter.
 */
using UnityEngine;

public class SpecialListBase : MonoBehaviour
{
    [SerializeField] protected Transform m_transform;
    [SerializeField] protected GameObject[] m_objects;
    [SerializeField] protected ButtonObject m_button;

    public void SetPosition(Vector3 position)
    {
        m_transform.localPosition = position;
    }

    public GameObject GetObject(int index)
    {
        // A null array or an index past the end gives null, while a negative index throws
        // IndexOutOfRangeException.
        if(m_objects != null && index < m_objects.Length)
        {
            return m_objects[index];
        }

        return null;
    }

    public void SetButton(ButtonObject.callbackButton callback, int param)
    {
        m_button.callBackParam = param;
        m_button.callBack = callback;
    }
}
