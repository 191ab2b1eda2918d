/*
 * Runs the exchange shop screen. Start wires the back button and runs getItemList, which shows the
 * connecting popup and requests the item list. It waits until the client is idle, then creates the
 * sort popup and the purchase popup once each. The sort popup's initFilter reports the filtered
 * list through sortCallBack, which stores it, relabels the filter and rebuilds the rows in
 * makeItemList. ScrollViewController creates rows through callbackCreateItemList. resetItemList
 * reruns the current filter so the rows follow updated SaveData after a purchase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuExchangeItems : MonoBehaviour {

    [SerializeField]
    private ButtonObject		_backButton;
    [SerializeField]
    private UIScrollView		_scrollView;
    [SerializeField]
 	private UIGrid      _gridView;
    [SerializeField]
    private GameObject			_exItemObject;
	[SerializeField]
	private GameObject			_prefabPopup;
    [SerializeField]
    private ScrollViewController _scrollviewController;
    [SerializeField]
    private UIWidget _widget;
    [SerializeField]
    private GameObject _prefabSort;

    [SerializeField]
    private UILabel _lblSort;
    [SerializeField]
    private GameObject _noListObj;
    [SerializeField]
    private GameObject _scrollBarObj;

    private GameObject _sortObject;

	private GameObject			_popobj;
    private List<ExchangeItemInfo> itemsList;

    void Awake()
    {
        // Stays empty until sortCallBack replaces it with the sort popup's list.
        itemsList = new List<ExchangeItemInfo>();
        var s = SingletonMonoBehaviour<MessageData>.Instance;
        _lblSort.text = s.Get("menu", "ms_filter_diver");
    }
	// Use this for initialization
	void Start () {
		Menu.MenuSubRoot.showItemResources(-425f); // stone, quest, swap
 		if(null != _backButton) {
 			_backButton.callBack    = OnBackButton;
            _backButton.enableBack();
 		}
        StartCoroutine("getItemList");
	}

	IEnumerator getItemList()
	{
	    SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow( false );

        // The short waits let frames pass between steps.
        yield return new WaitForSeconds(0.01f);

        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EXCHANGE_ITEM_LIST);
		while(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) yield return new WaitForSeconds(0.01f);

        yield return new WaitForSeconds(0.01f);

        if (!_sortObject)
        {
            _sortObject = NGUITools.AddChild(gameObject, _prefabSort);
        }
        PopupSortExchange pse = _sortObject.GetComponent<PopupSortExchange>();
        // Must be set before initFilter, because initFilter calls sortItem, which invokes this
        // callback right away.
        pse.callBackSortBack = sortCallBack;
        pse.initFilter();

        yield return new WaitForSeconds(0.01f);

        // Each row receives _popobj; if it were null, ExchangeItem.onConfirm would skip the
        // purchase dialog.
        if (!_popobj)
        {
            _popobj = NGUITools.AddChild(gameObject, _prefabPopup);
        }

        yield return null;
    }

    public void resetItemList()
    {
        if (_sortObject)
        {
            // Calls PopupSortExchange.sortItem, which reapplies the current filter to SaveData's
            // list and calls sortCallBack again.
            _sortObject.SendMessage("sortItem");
        }
    }

    IEnumerator makeItemList()
    {
        yield return new WaitForSeconds(0.1f);

        // Old rows are destroyed before new ones are built, so a refresh never duplicates entries.
        NGUITools.DestroyChildren(_gridView.gameObject.transform);

		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow( false );

        if (0 < itemsList.Count){
            _noListObj.SetActive(false);
            _scrollBarObj.SetActive(true);
            // With items, the empty-list notice is hidden and the controller builds the rows; with
            // none, only the notice and no scrollbar shows.
            _scrollviewController.CreateListStart(_widget.gameObject, itemsList.Count, callbackCreateItemList, ListPositionCalculate);
        } else {
            _noListObj.SetActive(true);
            _scrollBarObj.SetActive(false);
        }

		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();

        yield return null;
	}

	Vector3 ListPositionCalculate(int index)
	{
		// Rows sit 140 units apart going down; index 3 lands at y = -420.
		int radius = -140;
		Vector3 pos = new Vector3(0, radius * index, 0);

		return pos;
	}

	GameObject callbackCreateItemList(GameObject parent , int index)
	{
		GameObject parentObj = NGUITools.AddChild( parent , _exItemObject );

		ExchangeItem exItem = parentObj.GetComponent<ExchangeItem>();
		if(null != exItem){
            exItem.initWithItemInfo(itemsList[index], gameObject, _popobj);
		}

		parentObj.transform.localPosition = ListPositionCalculate(index);

		// The widget height covers the row plus half its size and a margin: index 3 with size 120
		// gives 420 + 70 = 490.
		int y	= Mathf.Abs((int)(parentObj.transform.localPosition.y));
		int s	= 10 + Mathf.Abs(exItem.size) / 2;
		_widget.SetDimensions(600, y + s);
		_scrollView.UpdateScrollbars(true);
		// The scroll position resets only when the first row is made.
		if(0 == index){
			_scrollView.ResetPosition();
		}

		return parentObj;
	}

    void sortCallBack(List<ExchangeItemInfo> list, FILTER_EXCHANGE filter)
    {
        itemsList = list;

        var s = SingletonMonoBehaviour<MessageData>.Instance;
        // The filter's alias is the message key for the sort label.
        _lblSort.text = s.Get("menu", filter.GetAlias());

        StartCoroutine("makeItemList");
    }

	public void OnBackButton(int idx, int param)
	{
        Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.PARTY_SELECT, false , 20);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", (int)SoundManager.SE_Result.CANCEL);
	}

    public void OnSortButton()
    {
        MenuUtil.SetBool(_sortObject, null, "switch", true);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", (int)SoundManager.SE_Result.COMMON_OK);
    }
}
