/*
 * Sets the text, coin and point labels of a small exchange popup; each setter skips a label that
 * is unassigned or destroyed.
 */
using UnityEngine;

public class PopupSubExchange : MonoBehaviour
{
    [SerializeField]
    private UILabel _lblText;

    [SerializeField]
    private UILabel _lblCoin;

    [SerializeField]
    private UILabel _lblPoint;

    public void setText( string str )
    {
        if(_lblText) _lblText.text = str;
    }

    public void setCoin( int coin )
    {
        if(_lblCoin) _lblCoin.text = coin.ToString();
    }

    public void setPoint( int point )
    {
        if(_lblPoint) _lblPoint.text = point.ToString();
    }
}
