/*
 * Shows a scrollable list of past special rankings and lets the player open one in the ranking
 * detail screen. On Start it reads the passed parameters first. If a past-ranking list sits on top
 * of the passed "CahcedDataStack", it builds the list from that at once. Otherwise it requests the
 * list from the server using the ranking master ID and builds the list when the response arrives.
 * The cachedData stack is shared with the detail screen and decides where Back returns.
 */
using System.Collections.Generic;

using UnityEngine;
    
namespace MenuSpecialRanking {
	/// <summary>
    /// 過去ランキング
	/// </summary>
	public class PastRanking : MenuSpecialRankingBase {
		/// <summary>
		/// スクロールビュー
		/// </summary>
		[SerializeField]
		private UIScrollView scrollview;
		/// <summary>
		/// リストアイテム
		/// </summary>
		[SerializeField]
		private GameObject prefabListItem;
		
		/// <summary>
		/// APIデータ引き継ぎ用
		/// </summary>
		private SCAPI_Base RankingDetailAPI;

		private SCAPI_Base ItemUseAPI;
		
		/// <summary>
		/// data
		/// </summary>
		private SCAPI_SpecialPastRankingStageList.RankingList myData;
		/// <summary>
		/// data
		/// </summary>
		private SCAPI_SpecialRankingStageDetail.RankingList detailData;
		/// <summary>
		/// ランキングマスターID
		/// </summary>
		private int rankingMasterID;
		
		private MenuPopup menuPopup = new MenuPopup();
		/// <summary>
		/// 初期化
		/// </summary>
		void Start () {
			// This must run before the myData check, because only ParseParameters can fill myData
			// from the cache and so avoid a server request.
			ParseParameters ();
			SetEvents ();

			if (this.myData == null)
			{
				CallSpecialPastRnakingAPI();
			}
			else
			{
				CreateList ();
			}
          
            SetBackgroundAspect();
		}
		/// <summary>
		/// 毎フレーム処理
		/// </summary>
		void Update () {
			// Per-frame ticks go to menuPopup so the popup created for an empty result keeps
			// running.
			menuPopup.Update();
		}
		private void CallSpecialPastRnakingAPI()
		{
			//APIデータ引き継ぎチェック
			if (this.RankingDetailAPI == null)
			{
				// Reuses the shared API object for the past-ranking list and clears its OnSuccess,
				// so a handler left by an earlier screen does not fire for this request.
				RankingDetailAPI = ((ServerClient)SingletonMonoBehaviour<ServerClient>.Instance).APIs[ServerClient.SEQ.SPECIAL_PAST_RANKING_LIST];
				RankingDetailAPI.OnSuccess = null;
			}
			
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_PAST_RANKING_LIST, this.rankingMasterID);
			RankingDetailAPI.OnSuccess = (() => {
				PastRankingAPIOnSuccess();
			});
		}
		
		private void PastRankingAPIOnSuccess()
		{
			// The result is read from the static SCAPI_SpecialPastRankingStageList.Data, not from
			// the API object.
			myData = SCAPI_SpecialPastRankingStageList.Data;
			// When the list is empty, a one-button popup with an empty title and a "not found"
			// message is shown. Its OK button leaves through ReturnProcess, and nothing is pushed
			// or listed.
			if (myData.RANKING_STAGE_PAST_MASTERS_LIST_DATA.Count <= 0)
			{
				if (menuPopup.CreatePopup(this.gameObject, 9, false, null))	// 9: 1ボタンポップアップ小
				{
					GameObject obj = this.gameObject.transform.Find("common_popup_1btn_small(Clone)").gameObject;
					MenuUtil.LabelText(obj, "pos/title_txt", string.Empty, false);
					MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "past_ranking_not_found"), false);
					ButtonObject button_ok = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
					button_ok.callBack = ((int _, int __) => 
					                      {
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
						ReturnProcess();
					});
				}
				return;
			}
			// Pushing the list onto the stack lets this screen, when it is reopened with the same
			// stack, find it on top and skip the request.
			PushChache(myData);

			CreateList ();
		}
		/// <summary>
		/// リスト作成
		/// </summary>
		private void CreateList() {
			if (this.scrollview == null) {
				return;
			}

			ScrollViewController controller = this.scrollview.GetComponent<ScrollViewController> ();
			// Asks the controller for one item per list entry, and each item is built by
			// CreateListItem with its index.
			controller.CreateListStart (this.scrollview.gameObject, this.myData.RANKING_STAGE_PAST_MASTERS_LIST_DATA.Count, CreateListItem, null);
			controller.OnCreateFinished = delegate() {
				Menu.MenuSubRoot.OnMoveEnd -= this.CreateList;
			};
		}
		/// <summary>
		/// リスト突合作成
		/// </summary>
		/// <param name="present">現在位置</param>
		/// <param name="index">数</param>
		/// <returns>リストアイテム</returns>
		private GameObject CreateListItem(GameObject present, int index) {
			var target = NGUITools.AddChild(this.scrollview.gameObject, this.prefabListItem);
			// Items start at y 270 and step 72 units down, so index 0 sits at 270 and index 3 at
			// 270 - 216 = 54.
			target.transform.localPosition = new Vector3 (0f, 270f - (72f * index), 0f);
			
			PastRankingListItem pastRankingListItem = target.GetComponent<PastRankingListItem>();

			SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList listItem = myData.RANKING_STAGE_PAST_MASTERS_LIST_DATA[index];

			pastRankingListItem.SetCategory(listItem.ranking_type, listItem.ranking_type_attribution);

			pastRankingListItem.SetStageName(listItem.stage_name_short);

			pastRankingListItem.SetClearCount(listItem.clearCount);
			
			ButtonObject buttonObject = target.transform.Find ("pos/mat").GetComponent<ButtonObject>();
			// The callback captures this index's listItem. It passes the same cachedData stack
			// instance onward, since Stack is a reference type.
			buttonObject.callBack = delegate(int _, int __) {
                //次シーンに受け渡す値を定義
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "IsPast", true },
                    { "RankingMasterID", listItem.ranking_master_id },
                    { "RankingNumber", listItem.ranking_number },
                    { "CahcedDataStack", cachedData },
                    { RANKING_TYPE, listItem.group_flag }
                };

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                base.ChangeScreen(SUB_MENU.MENU_SPECIAL_RANKING_DETAIL, parameters, false);
            };
			
			return target;
		}
		/// <summary>
		///  イベント取得
		/// </summary>
		private void SetEvents()
		{
			SetBackButtonEvent();
		}
		/// <summary>
		/// バックボタンのイベント設定
		/// </summary>
		protected virtual void SetBackButtonEvent() {
			this.buttonBack.callBack = (_, __) => {
				// Taps are ignored while a menu transition is in progress.
				if(Menu.MenuSubRoot.IsMoveMenu()) {
					return;
				}
				// PopChache runs only when the stack has entries, and ReturnProcess then chooses
				// the target from whatever is left on top.
				if (this.cachedData != null && this.cachedData.Count > 0) {
					PopChache();
				}
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
				ReturnProcess();
			};
			this.buttonBack.enableBack ();
		}
		private void ReturnProcess()
		{
			// With a null or empty stack the target is the root. When the top entry is a detail
			// RankingList, the target is the detail screen. Any other top entry leaves NONE, which
			// is passed to ChangeScreen as is.
			SUB_MENU nextScene = SUB_MENU.NONE;

            if (this.cachedData == null || this.cachedData.Count <= 0) {
                nextScene = SUB_MENU.MENU_SPECIAL_RANKING_ROOT;
            }
            else if (this.cachedData.Count > 0 && this.cachedData.Peek() is SCAPI_SpecialRankingStageDetail.RankingList) {
                nextScene = SUB_MENU.MENU_SPECIAL_RANKING_DETAIL;
            }

			ChangeScreen(nextScene, this.parameters, false);
		}
		/// <summary>
        /// 渡ってきたパラメータを整理する
		/// </summary>
		private void ParseParameters()
		{
			// The key must match the one put into the parameters in CreateListItem.
			this.cachedData = GetParameter<Stack<object>>("CahcedDataStack");
			
			//前シーンから情報が送られてこなかった場合はランキングマスターIDが送られてきているはず。
			if (this.cachedData != null && this.cachedData.Count > 0) {
                // With a detail entry on top, only rankingMasterID is taken, so myData stays null
                // and Start issues a request. With a past list on top, it becomes myData and
                // rankingMasterID stays at its default. With an empty or missing stack, the ID
                // comes from the "RankingMasterID" parameter.
                if (this.cachedData.Peek() is SCAPI_SpecialRankingStageDetail.RankingList) {
                    this.detailData = (SCAPI_SpecialRankingStageDetail.RankingList)this.cachedData.Peek();
                    this.rankingMasterID = this.detailData.RANKING_STAGE_DATA.ranking_master_id;
                }
                else if (this.cachedData.Peek() is SCAPI_SpecialPastRankingStageList.RankingList) {
                    this.myData = (SCAPI_SpecialPastRankingStageList.RankingList)this.cachedData.Peek();
                }
			}
			else {
				this.rankingMasterID = GetParameter<int>("RankingMasterID");
			}
		}
		
	}
}
//----eof----
