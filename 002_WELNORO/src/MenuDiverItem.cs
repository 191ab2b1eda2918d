/*
 * Toggles a menu button's sale badge and new tag; MenuDiverRoot reaches these private setters by
 * name through SendMessage.
 */
using UnityEngine;

public class MenuDiverItem : MonoBehaviour {

    [SerializeField]
    private GameObject saleObj = null;  // セールボタン

    [SerializeField]
    private GameObject newObj = null;   // ニュータグ

    private void setSale(bool flag)
    {
        saleObj.SetActive(flag);
    }

    private void setNew(bool flag)
    {
        newObj.SetActive(flag);
    }
}
