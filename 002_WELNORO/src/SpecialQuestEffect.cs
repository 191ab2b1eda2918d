/*
 * Serializable effect slot kept in MenuSpecialTop's array. It can switch on an exclamation mark,
 * re-lay out its grid, or add arrow and value effects as children of its parent object.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SpecialQuestEffect
{
    [SerializeField] private GameObject m_parent;
    [SerializeField] private GameObject m_exclamationPoint;
    [SerializeField] private UIGrid m_grid;

    public void ExclamationPointActive()
    {
        m_exclamationPoint.SetActive(true);
    }

    public void SetGridPosition()
    {
        m_grid.Reposition();
    }

    public void CreateQuestArrow(GameObject target, bool isMiddle)
    {
        // The target prefab must carry a SpecialQuestEffectArrow. isMiddle true picks the middle
        // arrow and false picks the big one.
        GameObject effect = NGUITools.AddChild(m_parent, target);
        SpecialQuestEffectArrow arrow = effect.GetComponent<SpecialQuestEffectArrow>();
        if(isMiddle) {
            arrow.SetMiddle();
        }
        else {
            arrow.SetBig();
        }
    }

    public void CreateQuestValue(GameObject target, string text)
    {
        GameObject effect = NGUITools.AddChild(m_parent, target);
        SpecialQuestEffectValue value = effect.GetComponent<SpecialQuestEffectValue>();
        value.SetValueText(text);
    }
}
