/*
 * Brings the home menu's summary data up to date and applies it to badges and gacha banners. The
 * owner builds it with a GameObject that carries MenuHomeRoot, calls Update each frame and checks
 * IsBusy until it returns false. Update moves from PREPARE to EXECUTION to COMPLETE. PREPARE asks
 * the server for a new summary only if the last one is old enough. EXECUTION waits for the server
 * to become idle, then fills in the badges and banners from SCAPI_SummaryInfomation.Data.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuUserSummaryCheck {
	// メニューシーケンス
	enum Sequence {
		PREPARE,
		EXECUTION,
		COMPLETE,

	};

	private Sequence Seq;
	/// <summary>
	/// Starts true and goes false once COMPLETE is reached. Without a connection, PREPARE clears it
	/// directly.
	/// </summary>
	private bool bBusy;
    private GameObject parent;
    private MenuHomeRoot menuHomeRoot;
    private GameObject gachaBannerPrefab;
    private List<SCAPI_SummaryInfomation.GachaHomeBannerData> gachaBanners;

    // コンストラクタ
    public MenuUserSummaryCheck(GameObject obj) {
        parent = obj;
        menuHomeRoot = parent.GetComponent<MenuHomeRoot>();
		Seq = Sequence.PREPARE;
		bBusy = true;

        // プレファブロード
        gachaBannerPrefab = Resources.Load<GameObject>("menu/menu_home/banner_list");

        // The banner area stays hidden until setGachaBanner fills it.
        menuHomeRoot.GachaBannerObj.SetActive(false);
	}
    // デストラクタ
    ~MenuUserSummaryCheck() {
    }

    // 更新
    public void Update() {

		switch(Seq) {
		case Sequence.PREPARE:
			// アプリ起動時にサマリーが取得してあれば更新しない
			if( !SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				Seq = Sequence.COMPLETE;
				bBusy = false;
			}
			else if( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() )
			{
				// 最終リクエスト時間確認
				long time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
				// A request goes out only when more than 600 000 server-time units have passed
				// since the last summary request. A gap of exactly 600 000 reuses the data already
				// held.
				if( time > 600 * 1000 )
				{
					// ユーザー情報更新
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
					bBusy = true;
				}
				// Moves on whether or not a request was sent, so EXECUTION may apply summary data
				// that is already held.
				Seq = Sequence.EXECUTION;
			}
			break;

		case Sequence.EXECUTION:
			// 実行
			if( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() )
			{
				// On error the display is left unchanged.
				if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() )
				{
					Seq = Sequence.COMPLETE;
					break;
				}

				// success
				if( SCAPI_SummaryInfomation.Data != null && SCAPI_SummaryInfomation.Data.RESULT == 1 && parent != null )
				{
                    // If Data is missing, the result is not 1 or parent is null, the state stays
                    // EXECUTION and checks again on the next call.
                    setSummaryInfo();
					Seq = Sequence.COMPLETE;
				}
			}
			break;

		case Sequence.COMPLETE:
			// 終了
			bBusy = false;
			break;
		}
	}

    // サマリー情報設定
	private void setSummaryInfo() {
	    // バッチ
	    Menu.Instance.SetFooterTabBadgeValue(FooterRoot.TAB_ID.TAB_FRIEND, SCAPI_SummaryInfomation.Data.FRIEND_REQUEST_COUNT);

	    // Info
		MenuUtil.Active(parent, "buttons/btn_infomation/badge_pos", MenuUtil.IsUpdateNoticeTime(false));

	    // スペシャルステージ
	    MenuUtil.Active(parent, "buttons/btn_special/badge_pos", SCAPI_SummaryInfomation.IsUpdateSpecialStage());

        // プレゼントボックス
        SetBadgeValue(parent.transform.Find("buttons/btn_present/badge_pos/badge_root(Clone)").gameObject, SCAPI_SummaryInfomation.Data.PRESENT_BOX_COUNT.total);

        // ガチャ
        if (SCAPI_SummaryInfomation.Data.GACHA_OPEN_LIST.Count > 0) {
            // Open gachas take priority. Notice-only gachas are shown with the timer hidden, and
            // with both lists empty no banners are added.
            gachaBanners = SCAPI_SummaryInfomation.Data.GACHA_OPEN_LIST;
            setGachaBanner();
        } else if (SCAPI_SummaryInfomation.Data.GACHA_NOTICE_LIST.Count > 0) {
            gachaBanners = SCAPI_SummaryInfomation.Data.GACHA_NOTICE_LIST;
            // 表示ガチャが1個でも開催中でなければタイマーは非表示
            menuHomeRoot.GachaBannerTimeObj.SetActive(false);
            setGachaBanner();
        }
	}

    // バッチ更新
    public void SetBadgeValue(GameObject obj, int num) {
        if (obj != null) {
            // Caps the display at 99, so 150 shows "99"; a value of 0 or below hides the badge.
            num = num > 99 ? 99 : num;
            MenuUtil.LabelText(obj, "pos/value", num.ToString());
            MenuUtil.Active(obj, null, num > 0 ? true : false);
        }
    }

	// 割り込みチェック
	public bool IsBusy()
	{
		return bBusy;
	}

    // ガチャバナー設定
    private void setGachaBanner() {
        int i = 0;
        foreach (SCAPI_SummaryInfomation.GachaHomeBannerData bannerData in gachaBanners) {
            GameObject banner = NGUITools.AddChild(menuHomeRoot.GachaBannerTableObj, gachaBannerPrefab);

            ButtonObject buttonObj = banner.GetComponent<ButtonObject>();
            if (buttonObj != null) {
                // callBackParam doubles as the banner's index into gachaBanners; the tap handler
                // and both table callbacks read the list through it.
                buttonObj.callBackParam = i;
                if (bannerData.status == 1) {
                    // Only banners with status 1 respond to taps.
                    buttonObj.callBack = (idx, param) => {
                        MenuHomeRoot.webViewCallback(string.Empty, 18, gachaBanners[param].gacha_master_id);
                    };
                }
            }
            banner.GetComponent<UITexture>().mainTexture = null;    // 再設定前に前のデータを削除
            // 画像を読み込む
            SingletonMonoBehaviour<WebFileManager>.Instance.Texture(banner, null, bannerData.url, WebFileManager.TYPE.BANNER);

            // タイマー更新
            if (i == 0) {
                // The timer starts with the first banner's closing time.
                menuHomeRoot.GachaBannerTimeLabel.text = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeString(bannerData.closed_at);
            }
            ++i;
        }

        // タップ領域更新
        menuHomeRoot.GachaBannerTableObj.GetComponent<UITable>().repositionNow = true;

        // currentに配置したオブジェクトが表示されるまで非表示
        menuHomeRoot.GachaBannerObj.SetActive(true);

        // 配置変わりタイミングでコールバック
        menuHomeRoot.GachaBannerTableObj.GetComponent<UIAutoScrollOnChild>().SetupWrapContent((t1, t2) => {
            // コールバックと情報を再設定
            ButtonObject b1 = t1.GetComponent<ButtonObject>();
            ButtonObject b2 = t2.GetComponent<ButtonObject>();
            // When the wrapping table reuses an item, t2 takes t1's callback and index and loads
            // the image for that index.
            b2.callBack = b1.callBack;
            b2.callBackParam = b1.callBackParam;

            // 画像を読み込む
            SingletonMonoBehaviour<WebFileManager>.Instance.Texture(t2.gameObject, null, gachaBanners[b2.callBackParam].url, WebFileManager.TYPE.BANNER);
        });

        // 中央にあるオブジェクトを選択されたときのコールバック
        menuHomeRoot.GachaBannerTableObj.GetComponent<UIAutoScrollOnChild>().onCenter += (obj) => {
            // Whenever a banner is centred, the timer changes to that banner's closing time.
            ButtonObject buttonObj = obj.GetComponent<ButtonObject>();
            // タイマー更新
            menuHomeRoot.GachaBannerTimeLabel.text = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeString(gachaBanners[buttonObj.callBackParam].closed_at);
        };
    }
}
