/*
 * Holds one exchange-shop entry's data and draws it as a single list row. initWithItemInfo fills
 * the labels and shows the remaining-count and sale blocks only when their values call for them.
 * It picks which widgets blink from how far away endAt is, and starts UpdateTimer, which rewrites
 * the deadline label every 5 seconds. onConfirm checks the effective price against the saved
 * exchange points, then either shows the no-points popup or passes the info to the PopupExchange
 * on the popup object.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExchangeItemInfo
{
    public string		title;
    public int			price;
    public int			sale;
    public int			maximum;
    public int			remain;
    public string		content;
    public int			itemType;
    public int			itemIcon;
    public int			diverID;
    public int			itemID;
    public int			diverLevel;
    public int			diverOverdiveCount;
    public int			diverSkillLevel;
    public int			diverParamPromoteAtk;
    public int			diverParamPromoteLife;
    public int			diverParamPromoteHeal;
    public int			custom_od_skill_release_count;
	public List<DiversData.JSON_OverDiveSkill> overdiveSkill = new List<DiversData.JSON_OverDiveSkill>();
    public DiversData.JSON_CustomOverDiveSkill customOverdiveSkill = new DiversData.JSON_CustomOverDiveSkill();
    public int				bSale;
    public System.DateTime	endAt;

	public ExchangeItemInfo()
	{
        title		= null;
		price		= 0;
		// -1 marks "no sale price"; onConfirm and PopupExchange use sale only when it is positive
		// and fall back to price otherwise.
		sale		= -1;
        maximum		= 0;
        // -1 keeps the remaining-count label hidden, because the label needs both maximum and
        // remain to be positive.
        remain		= -1;
		content		= null;
		itemType	= 0;
		itemIcon	= 0;
		diverID		= -1;
        itemID      = -1;
        // The sale block and the "[s]" price prefix appear only when bSale is positive.
        bSale       = -1;
        // A default DateTime lies far in the past, so endAt minus now is negative and UpdateTimer
        // goes straight to the expired branch.
        endAt       = new System.DateTime();
	}
}
public class ExchangeItem : MonoBehaviour
{
    public int size	= 120;
    const int _iconDiver		= 4;		// SimpleItemForMenu CategoryType
    const int _iconCustomSkill	= 6;		// SimpleItemForMenu CategoryType
    const string _strSale		= "[s]";
    const string _strPoint		= "Pt";
    /// <summary>
    /// With more than 90 whole days left, the deadline label is left out of the blinking list.
    /// </summary>
    const int _maxdays			= 90;		// 日空白で表示可能な最大表示日
    [SerializeField]
    private UILabel _lblTitle;
    [SerializeField]
    private UILabel _lblPrice;
    [SerializeField]
    private UILabel _lblSale;
    [SerializeField]
    private GameObject _saleObject;
    [SerializeField]
    private GameObject _remainObject;
    [SerializeField]
    private UILabel _lblRemain;
    [SerializeField]
    private GameObject _faceIconObject;
    [SerializeField]
    private GameObject _iconObject;
    [SerializeField]
    private GameObject _simpleIconObject;
    [SerializeField]
    private BlinkingObject	blinkingNotice;
    [SerializeField]
    private UILabel _lblDesc;
    [SerializeField]
    private UILabel _lblLimit;

    private ExchangeItemInfo _myInfo;
    /// <summary>
    /// Holds the PopupExchange component that onConfirm opens.
    /// </summary>
    private GameObject _popupObject;
    /// <summary>
    /// The owning list object; popErrWindow finds the common popup relative to it, and
    /// PopupExchange reads MenuExchangeItems from it.
    /// </summary>
    private GameObject _parentObject;

	// Use this for initialization
	public void initWithItemInfo(ExchangeItemInfo info, GameObject parent, GameObject popup)
    {
        _myInfo = info;
        _popupObject	= popup;
        _parentObject	= parent;

        _lblTitle.text = info.title;
        _lblPrice.text = string.Format("{0}{1}", info.price.ToString(), _strPoint);

        // For example, maximum 5 and remain 2 shows the count, while maximum 0 or remain -1 leaves
        // it hidden.
        if(0 < info.maximum && 0 < info.remain)		// maximum = 0: 無制限
        {
            _remainObject.SetActive(true);
			_lblRemain.text = string.Format(EvtaFen.ClientTranslate.UI_Text_TW.exchange_item_info_remain, info.remain);
        }
        if(0 < info.bSale)
        {
            _saleObject.SetActive(true);
            // For example, price 100 and sale 80 give "[s]100Pt" on the price label and "80Pt" on
            // the sale label.
            _lblPrice.text = string.Format("{0}{1}",_strSale, _lblPrice.text);
            _lblSale.text = string.Format("{0}{1}",info.sale.ToString(), _strPoint);
        }

        if(!string.IsNullOrEmpty(info.content))
        {
            _lblDesc.text = info.content;
        }

        if(blinkingNotice != null)
        {
            // Days truncates toward zero, so 90 days and 23 hours counts as 90, is not over
            // _maxdays, and includes _lblLimit.
            System.TimeSpan dt	= (_myInfo.endAt - System.DateTime.UtcNow);
            
            if(_maxdays < (int)dt.Days)
            {
                // 表示しない
                blinkingNotice.list = new List<UIWidget>(){_lblDesc};
            }
            else
            {
                blinkingNotice.list = new List<UIWidget>(){_lblDesc, _lblLimit};
            }
        }

        // Cancelling first stops a second init from stacking another timer; the zero delay fills
        // the deadline label at once.
        if (IsInvoking()) CancelInvoke();
        InvokeRepeating("UpdateTimer", 0, 5);

        // Each call adds a new icon child under _iconObject.
        GameObject go = NGUITools.AddChild(_iconObject, _simpleIconObject);
        SimpleItemForMenu simpleItem = go.GetComponent<SimpleItemForMenu>();
        simpleItem.initItemWithExchangeItemInfo(_myInfo);
        // Only diver items get the tap handler, with diverID as the callback parameter.
        if (info.itemType == _iconDiver) {
            ButtonObject bo = go.GetComponent<ButtonObject>();
            if (null			!= bo){
                bo.callBackParam = info.diverID;
                bo.callBackTap	 = selectCallbackTap;
            }
        }
    }

    private void selectCallbackTap(int idx, int param)
    {
		if( Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive() ){ return; }

        Menu.MenuSubRoot.OpenProfileExchangeItem(_myInfo, null);
        
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

    public void onConfirm() {
        // Effective price: sale when positive, else price (e.g. sale 80, price 100 gives 80).
        int price = (0 < _myInfo.sale ? _myInfo.sale : _myInfo.price);
        
        if(price > SaveData.Data.ExChangePoint) {
            popErrWindow();
        } else if ( null != _popupObject ) {
            PopupExchange pop = _popupObject.GetComponent<PopupExchange>();
            pop.Show(_parentObject, _myInfo);
        }
    }

    public void popErrWindow()
    {
        Menu.MenuSubRoot.OpenPopup(4, null, false);
        // The popup opened by OpenPopup(4) is looked up as a sibling of the parent object, so it
        // must exist at that path.
        GameObject popObj = _parentObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
        ButtonObject btn = popObj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();

        if (btn != null)
        {
            btn.callBack = delegate (int idx, int param) {
                Menu.MenuSubRoot.ClosePopup();
            };
        }

        string poptxt = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "exshop_error_nopoint");
        MenuUtil.LabelText(popObj, "pos/txt", poptxt, false);
    }

	protected virtual void UpdateTimer()
	{
        // The Unity object test also fails once the GameObject is destroyed, which stops timer
        // ticks after teardown.
        if (!gameObject || _myInfo == null)
        {
            return;
        }
        // 購入期限
        System.TimeSpan dt	= (_myInfo.endAt - System.DateTime.UtcNow);
        if(_lblLimit != null)
        {
			var s = SingletonMonoBehaviour<MessageData>.Instance;
			// Picks the largest whole unit: days, else hours, else minutes. Any positive time
			// under a minute (e.g. 40 seconds) shows as 1 minute.
			if(0 < (int)dt.Days)
			{
                _lblLimit.text = string.Format(s.Get("menu", "dc_sale_days"), (int)dt.Days);
			}
			else if(0 < (int)dt.Hours)
			{
                _lblLimit.text = string.Format(s.Get("menu", "dc_sale_hours"), (int)dt.Hours);
			}
			else if(0 < (long)dt.Ticks)
			{
                _lblLimit.text = string.Format(s.Get("menu", "dc_sale_minutes"), Mathf.Max(1, (int)dt.Minutes));
            }
			else
			{
                // Once expired, only the description keeps blinking and the deadline label is
                // hidden.
                if (blinkingNotice != null)
                {
                    // 期限切れ(購入できない場合)
                    blinkingNotice.list.Clear();
                    blinkingNotice.list = new List<UIWidget>(){ _lblDesc };
                    _lblLimit.gameObject.SetActive(false);
                }
			}
        }
    }
}
