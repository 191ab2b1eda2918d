/*
 * Value effect that only sets the text of its label.
 */
using UnityEngine;

public class SpecialQuestEffectValue : MonoBehaviour
{
    [SerializeField] private UILabel m_value;

    public void SetValueText(string text)
    {
        m_value.text = text;
    }
}
