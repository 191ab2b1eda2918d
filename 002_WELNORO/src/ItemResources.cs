/*
 * Shows the player's money, exchange points and diver count against the limit on labels,
 * refreshing them from SaveData every frame. It opens and closes the panel by tweening its Y scale
 * between 0 and 1, and Start collapses it so it stays hidden until Show is called.
 */
using UnityEngine;

public class ItemResources : MonoBehaviour
{
    private const float _animationSpeed = 0.2f;

    [SerializeField]
    private UILabel lblHaveMoney = null;	// 持ち金

    [SerializeField]
    private UILabel lblExchangePoint = null;	// 交換ポイント

    [SerializeField]
    private UILabel lblHaveDiver = null;	// 所持ダイバー

    [SerializeField]
    private UILabel lblMaxDiver = null;	// 持てる限界数

	// Use this for initialization
	void Start ()
    {
        // A zero duration applies the collapsed scale at once instead of animating it.
        TweenScale.Begin(gameObject, 0.0f, new Vector3(1, 0, 1));
	}
	
	// Update is called once per frame
	void Update ()
    {
        setMoney();
        setExchangePoint();
        setHaveDiver();
	}

    public void setPosition(float height)
    {
        gameObject.transform.localPosition = new Vector3(0, height, 0);
    }

    public void Show()
    {
        TweenScale.Begin(gameObject, _animationSpeed, new Vector3(1, 1, 1));
    }

    public void Hide()
    {
        TweenScale.Begin(gameObject, _animationSpeed, new Vector3(1, 0, 1));
    }

    private void setMoney()
    {
        if (null != lblHaveMoney)
        {
            lblHaveMoney.text = SaveData.Data.Money.ToString();
        }
    }

    private void setExchangePoint()
    {
        if (null != lblExchangePoint)
        {
            lblExchangePoint.text = SaveData.Data.ExChangePoint.ToString();
        }
    }

    private void setHaveDiver()
    {
        if (null != lblHaveDiver)
        {
            // The shown count is one less than the list size.
            lblHaveDiver.text = (SaveData.Data.diverList.Count - 1).ToString();
        }

        if (null != lblMaxDiver)
        {
            lblMaxDiver.text = string.Format("/{0}", SaveData.Data.CardMax);
        }

        // The colour test uses the raw list size, not the shown value: with CardMax 50 and 51
        // entries the labels read 50 and /50 and turn red.
        if (SaveData.Data.CardMax < SaveData.Data.diverList.Count)
        {
            Color color = Color.red;
            lblHaveDiver.color = color;
            lblMaxDiver.color = color;
        }
        else
        {
            Color color = Color.white;
            lblHaveDiver.color = color;
            lblMaxDiver.color = color;
        }
    }
}
