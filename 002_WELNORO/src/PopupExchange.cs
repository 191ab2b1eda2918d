/*
 * Confirm dialog for buying an exchange item in a chosen quantity. Show records the
 * MenuExchangeItems parent and calls initData, which sets the unit price and the highest allowed
 * count, then sets "switch" to open. The plus and minus buttons keep the count between 1 and
 * _maxcnt, and updateItem redraws the total. Confirming hides the dialog and starts
 * purchaseItemStart, which sends the purchase and summary requests and waits for the client. When
 * ErrorCode is positive it opens a one-button popup whose OK also asks the parent to rebuild the
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupExchange : MonoBehaviour {
    const int _iconDiver		= 4;		// SimpleItemForMenu CategoryType
    const int _iconCustomSkill	= 6;		// SimpleItemForMenu CategoryType
    const int _min      = 1;
    /// <summary>
    /// Most units one purchase can take, before the points and remain limits apply.
    /// </summary>
    const int _max      = 10;

    [SerializeField]
    private GameObject _faceIconObject;
    [SerializeField]
    private GameObject _simpleIconObject;
    [SerializeField]
    private UILabel _lblTitle;
    [SerializeField]
    private GameObject _iconObject;
    [SerializeField]
    private UILabel _lblCount;
    [SerializeField]
    private UILabel _lblNeed;
    [SerializeField]
    private UILabel _lblCurrent;
    [SerializeField]
    private UILabel _lblContent;

    /// <summary>
    /// Chosen quantity, starting at 1 on each initData.
    /// </summary>
    private int _count;
    /// <summary>
    /// Upper bound for _count, set in initData from points, _max and remain.
    /// </summary>
    private int _maxcnt;
    /// <summary>
    /// Unit price: the sale price when positive, else the normal price.
    /// </summary>
    private int _price;
    private int _sum;
    private GameObject _diverObject;
    private ExchangeItemInfo _mInfo;
    private MenuExchangeItems _parent;

    public void Show(GameObject go, ExchangeItemInfo info)
    {
        _parent = go.GetComponent<MenuExchangeItems>();
        initData(info);
        MenuUtil.SetBool(gameObject, null, "switch", true);
    }

    public void Hide()
    {
        // Clearing the icon here keeps the next initData from stacking a second icon.
        NGUITools.DestroyChildren(_iconObject.transform);
        MenuUtil.SetBool(gameObject, null, "switch", false);
    }

    public void OnConfirm()
    {
        Hide();
        StartCoroutine("purchaseItemStart");
    }

    public void purchaseItem()
    {
        StartCoroutine("purchaseItemStart");
        Hide();
    }

    IEnumerator purchaseItemStart()
    {
			// The request parameter is "itemID/count/unitPrice", e.g. "12/3/80"; the summary
			// request is sent the same string.
			string param = string.Format("{0}/{1}/{2}",_mInfo.itemID, _count, _price);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EXCHANGE_ITEM_PURCHASE, param);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION, param);
        while (true == SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
            yield return new WaitForSeconds(0.01f);
        }
        // The result popup opens only when ErrorCode is positive.
        if(SingletonMonoBehaviour<ServerClient>.Instance.ErrorCode > 0) {
            {
                yield return StartCoroutine("purchaseItemEnd");
            }
        }
		yield return null;
    }

    IEnumerator purchaseItemEnd()
    {
        Menu.MenuSubRoot.OpenPopup(4, null, false);
        // The common popup is found two levels up from this dialog.
        GameObject obj = base.gameObject.transform.Find("../../common_popup_1btn(Clone)").gameObject;
        ButtonObject btn = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();

        if (btn != null)
        {
            btn.callBack = delegate (int idx, int param) {
                Menu.MenuSubRoot.ClosePopup();
                // After closing, the parent re-filters the list so the changed SaveData shows.
                _parent.resetItemList();
            };
        }

        var s = SingletonMonoBehaviour<MessageData>.Instance;
        MenuUtil.LabelText(obj, "pos/title_txt", s.Get("menu", "exshop_pop_title"), false);
        MenuUtil.LabelText(obj, "pos/txt", string.Format(s.Get("menu", "exshop_pop_desc"), _mInfo.title), false);

		yield return null;
    }

    public void onButtonMinus() {
        // The count never drops below 1, and the labels are redrawn either way.
        if(1 < _count) {
            _count--;
        }
        updateItem();
    }
    public void onButtonPlus() {
        // The count stops at _maxcnt, and the labels are redrawn only when it changes.
        if(_maxcnt > _count) {
            _count++;
            updateItem();
        }
    }

    private void updateItem()
    {
        _lblCount.text = string.Format("{0}個", _count.ToString());

        // For example, unit price 80 with count 3 needs 240.
        _sum = _price * _count;

        _lblNeed.text = _sum.ToString();
        _lblCurrent.text = SaveData.Data.ExChangePoint.ToString();
    }

    public void initData(ExchangeItemInfo info)
    {
        _mInfo		= info;
        _lblTitle.text = info.title;
        _count = 1;
        _price = (0 < info.sale ? info.sale : info.price);
        // The most points can buy, capped at _max: 500 points at price 80 give 500 / 80 = 6, and
        // 1000 points give 10. With fewer points than one unit this is 0, and plus stays disabled.
        _maxcnt = (SaveData.Data.ExChangePoint > _price * _max ? _max : SaveData.Data.ExChangePoint / _price);
        // A positive remain caps it further (remain 2 gives 2); remain 0 or -1 leaves it
        // unchanged.
        if(_maxcnt > info.remain && info.remain > 0) {
            _maxcnt = info.remain;
        }
        updateItem();

        GameObject go = NGUITools.AddChild(_iconObject, _simpleIconObject);
        SimpleItemForMenu simpleItem = go.GetComponent<SimpleItemForMenu>();
        simpleItem.initItemWithExchangeItemInfo(_mInfo);
        // Only diver items get the tap handler that opens the profile view.
        if (info.itemType == _iconDiver) {
            ButtonObject bo = go.GetComponent<ButtonObject>();
            if (null != bo) {
                bo.callBackParam = info.diverID;
                bo.callBackTap = selectCallbackTap;
            }
        }
    }
    private void selectCallbackTap(int idx, int param)
    {
        if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive()) {
            return;
        }

        Menu.MenuSubRoot.OpenProfileExchangeItem(_mInfo, null);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }
}
