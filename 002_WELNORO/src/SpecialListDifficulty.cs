/*
 * Difficulty row that adds a settable AP text label.
 */
using UnityEngine;

public class SpecialListDifficulty : SpecialListBase
{
    [SerializeField] private UILabel m_apText;

    public void SetAPText(string text)
    {
        m_apText.text = text;
    }
}
