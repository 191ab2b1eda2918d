/*
 * Presents one tab's gacha entries as a paged NGUI carousel with page dots and left/right arrows
 * kept in step. setGachaInfo drops entries whose play limit is used up, and initItems maps the
 * remaining visible entries onto reused or new grid children 640 units apart. initSubPanel then,
 * over several frames, optionally centers on a page requested by a scheme ID, sets up dots and
 * arrows and hooks centering completion to onScrollFinished. pageTempCount is the shared current
 * page: arrow clicks change it and slide the view frame by frame, and onScrollFinished and
 * ResetScrollPos align dots, arrows and panel position with it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GachaWindow : MonoBehaviour
{
    /// <summary>スクロール移動の状態</summary>
    public enum ScrollMoveState
    {
        ready,								//準備中
        move,								//移動中
    }
    /// <summary>
    /// Item i sits at x = i * 640, and page n is shown when the scroll view is at x = -n * 640 with
    /// clip offset n * 640.
    /// </summary>
    static readonly int pWidth = 640;		//pages' width

    [SerializeField] GameObject _gachaItem;	//copy from
    [SerializeField] UIScrollView _scrollView;
	[SerializeField] UIGrid _objGrid;
    [SerializeField] GachaPageControl _pageControl;
    [SerializeField] GachaArrow _arrows;
	[SerializeField] GameObject _noList;
	/// <summary>
	/// Set in setGachaInfo from checkScheme and read by initSubPanel, which centers on that item
	/// and sets it back to -1.
	/// </summary>
	int _curPage = -1;//-1なら - 基本的にscheme用
    GachaRoot gRoot;
    List<GameObject> listItems = new List<GameObject>();
    public List<GachaRoot.GachaInfo> listGachaInfo = new List<GachaRoot.GachaInfo>();
    ScrollMoveState scrollMoveState;	//SCROLL移動状態
    /// <summary>
    /// Arrow clicks change this before scrolling, onScrollFinished overwrites it with the centered
    /// item's index, and PageReset wraps it into range.
    /// </summary>
    int pageTempCount;
    
    // Use this for initialization
    void Start () {
        // checkItemCount, hideGameObject and setSchemePage read gRoot, so they need Start to have
        // run first.
        gRoot = gameObject.transform.parent.GetComponent<GachaRoot>();
    }
    
    /// <summary>
    /// Children are reused in hierarchy order and new ones are made only when there are more shown
    /// entries than children, so listItems[k] is the k-th shown entry, which differs from
    /// listGachaInfo[k] once any entry is skipped.
    /// </summary>
    public void initItems(){
		listItems.Clear();
        int count = 0;
        for (int i = 0; i < listGachaInfo.Count; i++) {
            SCAPI_GachaList._GACHA_DATA data = listGachaInfo[i].data;
            //チケットガチャの整理券がなくて案内も表示しない設定の場合(ガチャ管理側の設定)に表示しないようにする対応
            if( data.gacha_type == 6 && data.user_ticket_amount == 0 && 0 == data.gacha_ticket_view_type ){
                //チケットガチャの場合かつ、チケットが０の場合で、ガチャ管理側で案内を見せない設定になっている場合
                continue;
            }
            
            GameObject obj = null;
            if (count < _objGrid.transform.childCount) {
                obj = _objGrid.transform.GetChild(count).gameObject;
            }else {
                obj = NGUITools.AddChild(_objGrid.gameObject, _gachaItem);
                // For example, the third shown entry (count 2) is placed at x = 1280.
                obj.transform.localPosition = new Vector2(count * pWidth, 0);
            }
            if(obj != null) {
                listItems.Add(obj);
                count++;
                GachaItem script = obj.GetComponent<GachaItem>();
                script.initWithInfo(listGachaInfo[i]);
            }
            
        }
        // GetComponentsInChildren returns children in hierarchy order, so those from
        // listItems.Count up are the leftovers; with 5 children and 3 shown entries, indices 3 and
        // 4 are destroyed and the grid is asked to lay out again.
        if (_objGrid.transform.childCount > listItems.Count) {
            GachaItem[] arrayItem = _objGrid.transform.GetComponentsInChildren<GachaItem>();
            for (int i = listItems.Count; i < arrayItem.Length; i++) {
                Destroy(arrayItem[i].gameObject);
                onScrollFinished();
            }
            
            _objGrid.repositionNow = true;
        }
        //ガチャ数のチェック（１個の場合はArrow隠す - とりあえず自動表示時は隠す、autoleftの方は中心にして非表示にする）
        if( listGachaInfo.Count == 1 ){
            //ガチャ数１個の場合
            _arrows.gameObject.SetActive( false );
        }
        
        checkItemCount();
    }
    
    //アイテムの有無を判断する
	public void checkItemCount(){
		// The ticket tab's badge is shown only when at least one item is listed.
		bool isZero = listItems.Count == 0 ? true : false;
		_noList.SetActive( isZero );
        if(this.gameObject == gRoot.tabTicket){//チケットガチャの場合
            gRoot.setTicketTabBadge(! isZero );
        }
	}
	
    /// <summary>
    /// With fewer than two entries nothing changes. Otherwise the centered object's index in
    /// listItems (0 if nothing is centered or it is not found) goes to the dots and arrows and into
    /// pageTempCount, and ResetScrollPos snaps the panel to that page.
    /// </summary>
    public void onScrollFinished() {
        if (2 > listGachaInfo.Count) {
            return;
        }
		int index = 0;
		if ( _scrollView.centerOnChild != null && _scrollView.centerOnChild.centeredObject != null ) {
			for( int i = 0; i < listItems.Count; i ++ ) {
				if (_scrollView.centerOnChild.centeredObject == listItems[i]) {
	                index = i;
						break;
	            }
			}
		}
        _pageControl.setPage( index );
        _arrows.setPage(index);
        pageTempCount = index;
        if (index != -1)
        {
            //コースがサーバーから来たときなど、矢印を押していないときにpageTempCountをindexに合わせる
            ResetScrollPos();
        }
    }
    
    /// <summary>
    /// An entry is unavailable only outside the tutorial, with a positive limit, once limit -
    /// gachaPlayCountOnce - (gacha_play_count_multiple * gachaPlayCountMultiple) reaches 0. For
    /// example, limit 20, 3 single plays and a product of 10 leaves 7, so the entry is kept; with a
    /// product of 20 it is -3 and the entry is dropped. A limit of 0 never drops an entry.
    /// </summary>
    private bool CheckRemain(GachaRoot root, SCAPI_GachaList._GACHA_DATA data) {
        
        bool remain = true;
        if (!root.isTutorial()){
            if(data.gacha_play_limit_count > 0){
                int rem = data.gacha_play_limit_count - data.gachaPlayCountOnce - data.gacha_play_count_multiple * data.gachaPlayCountMultiple;
                remain = (rem <= 0) ? false : true;
			}
        }
        return remain;
    }
    
    public void setGachaInfo(List<GachaRoot.GachaInfo> list) {
        // listGachaInfo becomes the caller's List object, so the removals below also change the
        // caller's list.
        listGachaInfo = list;
        GachaRoot _gacha = GameObject.Find("menu_gacha_root(Clone)").GetComponent<GachaRoot>();
        if (_gacha != null) {
            for (int i = 0; i < listGachaInfo.Count; i++)
            {
                SCAPI_GachaList._GACHA_DATA data = listGachaInfo[i].data;
                if (!CheckRemain(_gacha, data)) {
                    listGachaInfo.RemoveAt(i);
                    // The later elements shift down after RemoveAt, so i steps back to test the
                    // one that moved into this slot.
                    i--;
                }
            }
        }
        if( 0 < listGachaInfo.Count ) {
            initItems();

            //schemeからのガチャ表示
            if (!string.IsNullOrEmpty(GlobalParamObject.Instance.gachaWebID))
            {
                // _curPage must be resolved here, before initSubPanel reads it one frame later.
                _curPage = this.checkScheme();
                this.setSchemePage();
            }
            StartCoroutine(initSubPanel());
        } else {
            // initItems still runs so leftover children are destroyed and the empty notice shown.
            // The panel alpha is set here because initSubPanel, which otherwise sets it, is not
            // started.
            initItems();
			transform.FindChild("pos/scroll_offset/scroll").GetComponent<UIPanel>().alpha = 1f;
			_noList.SetActive( true );
            //ガチャ数のチェック（ガチャ希少までなくなったてきな）-のこり０なのでArrow隠す
            _arrows.gameObject.SetActive( false );
        }
    }
    
    /// <summary>
    /// The frame waits let children made by initItems settle before centering and counting pages.
    /// After an optional scheme jump, the dots and arrows are sized from the grid's children,
    /// onScrollFinished syncs them, the wrap content is re-sorted and the panel is made visible
    /// last.
    /// </summary>
    private IEnumerator initSubPanel () {
        yield return null;
        
        //schemeで表示ページが指定された場合
        if (_curPage >= 0)
        {
            //バグ防止（hideItemしないとJianaボタンが点灯しなくなる）
            hideGameObject();
            yield return new WaitForSeconds(0.3f);
            // The index is valid for listItems because checkScheme returns a position in that
            // list.
            _scrollView.centerOnChild.CenterOn(listItems[_curPage].transform);
            _curPage = -1;
            ServerClient.Instance.PopupConnectHide();

            yield return null;
            showGameObject();
            yield return null;
        }

        // page control
        int maxPage = _pageControl.initWithParents( _objGrid.gameObject );

		// arrows
		_arrows.initWithPages( maxPage );

        yield return null;

        onScrollFinished();

        yield return null;
        
        _objGrid.repositionNow = true;
        UIWrapContent w = _objGrid.GetComponent<UIWrapContent>();
        w.SortBasedOnScrollMovement();
        UICenterOnChild c = _objGrid.GetComponent<UICenterOnChild>();
        // From here on, every finished centering runs onScrollFinished, so swipes update the dots,
        // arrows and pageTempCount.
        c.onFinished = onScrollFinished;

        yield return null;
        transform.FindChild("pos/scroll_offset/scroll").GetComponent<UIPanel>().alpha = 1f;
    }
    
    public void showWindow() {
        // The start trigger plays only while the pos child is inactive, so repeated calls do not
        // replay it; updateTable then resets the scroll and page state after 0.2 s.
        if (!gameObject.transform.FindChild("pos").gameObject.activeSelf) {
            MenuUtil.SetTrigger(this.gameObject, null, "start");
            StartCoroutine(updateTable());
        }
    }
    
    public void hideWindow() {
        if (gameObject.transform.FindChild("pos").gameObject.activeSelf) {
            MenuUtil.SetTrigger(this.gameObject, null, "end");
        }
    }

	//メイン画面に戻る時は、アニメーションせずに存在を消す。windowに存在する時は問題ないけれど、arrows,page_numがウィンドウ外にあるために消えないため
	public void hideWindowWithNoAnimation()
	{
		if (gameObject.transform.FindChild("pos").gameObject.activeSelf) {
			// pos is deactivated before the end trigger, so the arrows and page dots outside the
			// window disappear immediately.
			gameObject.transform.FindChild("pos").gameObject.SetActive(false);
			MenuUtil.SetTrigger(this.gameObject, null, "end");
		}
	}
    
    
    IEnumerator updateTable(){
            yield return new WaitForSeconds(0.2f);
            _scrollView.ResetPosition();
            this.onScrollFinished();
            yield return null;
    }
    
    /// <summary>
    /// アプリ内通知など、他ページからの遷移で用いる
    /// </summary>
    int checkScheme()
    {
        if(0 < listItems.Count)
        {
            int tCount = 0;
            for (int i = 0; i < listItems.Count; i++)
            {
                if (listItems[i].activeSelf == false)
                {
                    continue;   //非表示のガチャがあるので非表示で判定してみる
                }
                
                string tName = listItems[i].name;
                //プレビューIDが含まれるかどうか
                if (tName.Contains(GlobalParamObject.Instance.gachaWebID))
                {
                    return i;
                }
                tCount++;   //非表示でないもののカウント
            }
        }
        return -1;
    }
    
    void setSchemePage()
    {
        // On a match, the scheme ID is cleared so the jump happens once. With no match, only the
        // normal tab moves to the rare tab; the scheme ID stays set.
        if (_curPage >= 0)
        {
            ServerClient.Instance.PopupConnectShow(false);//送信中の表示消去
            if (null != gRoot) gRoot.changeTab(this.gameObject);
            this.showWindow();
            GlobalParamObject.Instance.gachaWebID = null;
        }
        else if (null != gRoot && this.gameObject == gRoot.tabNormal)
        {
            // 無かったら天井へ
            gRoot.changeTab(gRoot.tabRare);
            gRoot.tabRare.SendMessage("showWindow");
        }
    }
    private void hideGameObject()
    {
        //チケットガチャの場合は出さないようにする
        if (this.gameObject == gRoot.tabTicket)
        {
            return;
        }
        
        for (int i = 0; i < listItems.Count; i++)
        {
            GachaItem script = listItems[i].GetComponent<GachaItem>();
            if (null != script)
            {
                script.hideItems();
            }
        }
    }
    /// <summary>
    /// Arrows are turned back on here even if initItems hid them for a single entry.
    /// </summary>
    private void showGameObject()
    {
        _arrows.gameObject.SetActive(true);
        for (int i = 0; i < listItems.Count; i++)
        {
            GachaItem script = listItems[i].GetComponent<GachaItem>();
            if (null != script)
            {
                script.showItems();
            }
            _objGrid.repositionNow = true;//スケールに関することはこのコードで行う(4.6から勝手に動いてくれなくなった)
        }
    }
    
    #region Arrows
    /// <summary>
    /// Clicks are ignored during an arrow move, a drag or an enabled SpringPanel, so only one
    /// scripted slide runs at a time.
    /// </summary>
    public void ArrowsClick(GameObject go) {
        //移動中は動かさない
        if (scrollMoveState == ScrollMoveState.move) {
            return;
        }
        //移動中は動かさない
        var springPanel = _scrollView.GetComponent<SpringPanel>();
        if (_scrollView.isDragging || (springPanel != null && springPanel.enabled)) {
            return;
        }
        //移動中
        scrollMoveState = ScrollMoveState.move;
        //アニメーションフラグ
        bool rigth = false;
        //移動量セット
        if (go.name == "left") {
            // pageTempCount may briefly reach -1 or listItems.Count; PageReset wraps it once the
            // slide ends.
            pageTempCount -= 1;
        } else if (go.name == "right") {
            pageTempCount += 1;
            rigth = true;
        }
        StartCoroutine(ScrollMoveDoing(rigth));
    }
    
    /// <summary>
    /// Each frame the view moves 50 units and the clip offset moves the opposite way until x passes
    /// pageTempCount * -640. Going right from page 0, the target is -640, and the loop stops on the
    /// 13th step at x = -650; ResetScrollPos then snaps to -640.
    /// </summary>
    private IEnumerator ScrollMoveDoing(bool rigth) {
        //X移動の目標位置
        int targetValue = pageTempCount * -pWidth;
        //１FごとのSpeedの値
        float speed = 50f;
        //Speedの値を反転 -移動方向に合わせる
        if (rigth) {
            speed *= -1f;
        }
        bool breakOn = false;
        //スワイプを押された場合の中断用
        var springPanel = _scrollView.GetComponent<SpringPanel>();
        while (true) { //masterという重要なCheckの参照しているっぽい部分が中で数行あるので、FPSアップ時に気をつける
            //ドラッグされた時は中断する
            if (_scrollView.isDragging || (springPanel != null && springPanel.enabled)) {
                breakOn = true;
                break;
            }
            //座標移動
            Vector3 pos = _scrollView.transform.localPosition;
            pos.x += speed;
            _scrollView.transform.localPosition = pos;
            //背景データのスクロール
            Vector3 clipOffset = _scrollView.panel.clipOffset;
            clipOffset.x -= speed;
            _scrollView.panel.clipOffset = clipOffset;
            //移動中止処理
            if ((rigth && pos.x < targetValue) || (!rigth && pos.x > targetValue) ) {
                break;
            }

            yield return null;
        }
        // After an interrupted slide, pageTempCount keeps the target page and the dots are not
        // updated until onScrollFinished runs; the state returns to ready either way.
        if (!breakOn) {
            PageReset(); //一度Page数以上スワイプすると、次コースを後ろに用意して、表示用の座標をもとに戻す
            int curPage = pageTempCount;//表示ページのセット
            _pageControl.setPage(curPage);//Dotのページ処理
            _arrows.setPage(curPage);//Arrowページ処理
            ResetScrollPos(); //新データに対して表示移動処理
        }
        scrollMoveState = ScrollMoveState.ready;
    }
    //PageXの値をもとに戻す-既存のスクロールデータが0 \1 \2と続いているとしたら路線等でデータを並び替えた時に2の次が0になるということ。つまりページ余分
    void PageReset() {
        // For example, 5 with 5 items becomes 0, and any negative value becomes the last index, so
        // the arrows loop around.
        if (pageTempCount >= listItems.Count) {
            pageTempCount = pageTempCount % listItems.Count;
        } else if (pageTempCount < 0) {
            pageTempCount = listItems.Count - 1;
        }
    }
    //XY座標のみ、表示画面が移動していると、新データを表示させているため、所々誤動作する(backIndex等)ので単純なスクロール移動させ表示を実装する
    void ResetScrollPos() {
        _scrollView.panel.clipOffset = new Vector2(pageTempCount * pWidth, 0f);
        _scrollView.transform.localPosition = new Vector3(-(pageTempCount * pWidth), 0f, 0f);
        if (_scrollView.centerOnChild != null && _scrollView.centerOnChild.centeredObject != null) {
            GameObject obj = _scrollView.centerOnChild.centeredObject;
            float objX = obj.transform.localPosition.x;
            float correct = pageTempCount * pWidth;
            if (objX != correct) {
                for (int i = 0; i < listItems.Count; i++) {
                    if (listItems[i]) {
                        Vector3 pos = listItems[i].transform.localPosition;
                        pos.x = i * pWidth;
                        listItems[i].transform.localPosition = pos;
                    }
                }
            }
        }
    }
    #endregion
    
    public UIScrollView GetUIScrollView() {
        return _scrollView;
    }

    public void SetActiveArrows( bool isActive) {
        _arrows.gameObject.SetActive(isActive);
    }
}
