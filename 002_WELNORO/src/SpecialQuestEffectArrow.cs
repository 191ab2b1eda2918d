/*
 * Arrow effect whose two variants exclude each other: each setter shows one and hides the other.
 */
using UnityEngine;

public class SpecialQuestEffectArrow : MonoBehaviour
{
    [SerializeField] private GameObject m_arrowMiddle;
    [SerializeField] private GameObject m_arrowBig;

    public void SetMiddle()
    {
        m_arrowMiddle.SetActive(true);
        m_arrowBig.SetActive(false);
    }

    public void SetBig()
    {
        m_arrowMiddle.SetActive(false);
        m_arrowBig.SetActive(true);
    }
}
