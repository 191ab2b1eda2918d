/*
 * Serializable UnityEvent carrying a footer tab id for inspector-wired listeners.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class FooterChangeEvent : UnityEvent<FooterRoot.TAB_ID>
{
}
