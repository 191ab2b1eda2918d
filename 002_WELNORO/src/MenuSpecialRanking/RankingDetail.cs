/*
 * Drives a special-ranking stage detail screen. Start instantiates the banner, ranking panel and
 * user popup, reads the screen parameters and any cached detail, and then either requests the
 * overall (type 0) or group (type 1) detail from the server or renders data it already holds.
 * SetReceivedData fills the banner, term labels, board info and tabs, and CreateList fills the
 * scroll list from whichever data set GetRankingData picks through m_isOverall, a flag that
 * RebuildList flips to switch tabs. Tapping the banner runs OnClick_Start, which checks diver
 * slots and AP, offers recovery popups, stores the stage settings in GlobalParamObject and moves
 * on to cooperator or party selection with the cache stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MenuSpecialRanking
{
		/// <summary>
		/// Screen component that holds both the overall and the group detail at once, so switching
		/// tabs can skip a request when the data is already loaded.
		/// </summary>
		public class RankingDetail : MenuSpecialRankingBase
		{
				/// <summary>
				/// Y offset of the first list row; row n sits at LIST_START_POS_Y -
				/// LIST_ITEM_HEIGHT * n, so row 3 is at -40 - 216 = -256.
				/// </summary>
				private const float LIST_START_POS_Y = -40;
				private const float LIST_ITEM_HEIGHT = 72;
				/// <summary>
				/// Count sent with the item-use request, so one item is spent per recovery.
				/// </summary>
				private const int ITEM_USE_AMOUNT = 1;
				/// <summary>
				/// Gets or sets a value indicating whether this instance is past.
				/// </summary>
				/// <value><c>true</c> if is past; otherwise, <c>false</c>.</value>

				public bool IsPast {
						get{ return isPast; }
						// The setter refreshes the past/current layout at once, so banner and
						// rankingPanel must already exist; Start creates both before
						// ParseParameters assigns this.
						set {
								isPast = value;
								UpdateDisplay ();
						}
				}

				[SerializeField]
				private ButtonObject buttonReward;

				[SerializeField]
				private GameObject prefabgBanner;

				[SerializeField]
				private GameObject prefabRankingPanel;

				[SerializeField]
				private GameObject prefabListItem;

				[SerializeField]
				private GameObject prefabPopup;

				[SerializeField]
				private UILabel labelRankingTerm;

				[SerializeField]
				private UILabel labelRankingRange;

				[SerializeField]
				private UILabel	turnLabel;

				[SerializeField]
				private UICompositeToggle	cooperatorToggle;

				[SerializeField]
				private UICompositeToggle	gemToggle;

				[SerializeField]
				private GameObject	buttonPlay;

				[SerializeField]
				private UILabel		m_groupTerm;


				/// <summary>
				/// Banner created in Start; its ButtonObject callback is also invoked directly to
				/// retry the start after AP or diver-slot recovery.
				/// </summary>
				private RankingStageBanner banner;

				/// <summary>
				/// The user popup.
				/// </summary>
				private GameObject userPopup;

				/// <summary>
				/// The ranking panel.
				/// </summary>
				private RankingDetailPanel rankingPanel;

				/// <summary>
				/// My data.
				/// </summary>
				private SCAPI_SpecialRankingStageDetail.RankingList myData;
				/// <summary>
				/// Group-ranking detail, taken from the screen parameter or from the group API;
				/// GetRankingData returns it when m_isOverall is false.
				/// </summary>
				private SCAPI_SpecialRankingStageDetail.RankingList myGroupData;

				/// <summary>
				/// The ranking detail API.
				/// </summary>
				private SCAPI_Base RankingDetailAPI;
				/// <summary>
				/// API handle looked up on the first group request; its OnSuccess is replaced on
				/// every request.
				/// </summary>
				private SCAPI_Base GroupRankingDetailAPI;

				/// <summary>
				/// The ranking master I.
				/// </summary>
				private int rankingMasterID;

				/// <summary>
				/// The ranking number.
				/// </summary>
				private int rankingNumber;

				/// <summary>
				/// ランキングタイプ
				/// </summary>
				private int group_flag;
		

				/// <summary>
				/// The popup info.
				/// </summary>
				private PopUserInfo popupInfo;
		
				/// <summary>
				/// Set when the reward button needs overall data first, so the detail API callback
				/// opens the reward screen instead of rendering.
				/// </summary>
				private bool m_isRewardCall = false;

				private bool isPast;

				/// <summary>
				/// Popup helper; Update forwards to it each frame, and the coroutines below poll
				/// its Object to wait until the current popup is gone.
				/// </summary>
				private MenuPopup menuPopup = new MenuPopup ();

				/// <summary>
				/// True while the overall tab is shown and false for the group tab; Start sets it
				/// from group_flag and RebuildList toggles it.
				/// </summary>
				private bool m_isOverall = true;

				public bool IsOverall { get { return m_isOverall; } }

				private void Start ()
				{
						// Banner and panel are created before ParseParameters because the IsPast
						// setter it triggers calls UpdateDisplay on both.
						GameObject banner_obj = NGUITools.AddChild (myTransform.Find ("banner_area").gameObject, prefabgBanner);
						banner = banner_obj.GetComponent<RankingStageBanner> ();

						GameObject rankingPanel_Obj = NGUITools.AddChild (myTransform.Find ("ranking_area").gameObject, prefabRankingPanel);
						rankingPanel = rankingPanel_Obj.GetComponent<RankingDetailPanel> ();
						rankingPanel.SetDetail (this);

						InitPopup ();

						this.ParseParameters ();
						this.SetEvents ();
						// Type 0 starts on the overall tab, any other value on the group tab; data
						// already held (overall from the cache stack, group from the parameters)
						// is rendered without a request.
						if (group_flag == 0) {
							m_isOverall = true;
							if (myData == null) {
								this.CallRankingDetailAPI ();
							} else {
								this.SetReceivedData ();
							}
						} else {
							m_isOverall = false;
							if (myGroupData == null) { 	
								this.CallGroupRankingDetailAPI ();
							} else {
								this.SetReceivedData ();
							}
						}
	
						this.SetBackgroundAspect ();
				}

				private void Update ()
				{
						menuPopup.Update ();
				}

				/// <summary>
				/// Inits the popup.
				/// </summary>
				private void InitPopup ()
				{
						userPopup = NGUITools.AddChild (this.gameObject, prefabPopup);
						popupInfo = userPopup.GetComponent<PopUserInfo> ();
				}


				/// <summary>
				/// Spends one of item 1001 on the server, then chains an AP refresh; returns
				/// without doing anything while the client reports a busy UI.
				/// </summary>
				private void CallItemUseAPI ()
				{
						if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusyUI()) {
								return;
						}
						SCAPI_Base itemUseApi = SingletonMonoBehaviour<ServerClient>.Instance.APIs [ServerClient.SEQ.ITEM_USE];
						SaveData.ItemInfo item = SaveData.FindItem (1001);

						SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.ITEM_USE, item.ID, ITEM_USE_AMOUNT);

						// The handler clears itself after running, so a later request on the same
						// API object does not repeat this chain.
						itemUseApi.OnSuccess = () => {
								this.CallAPUpdateAPI ();
								itemUseApi.OnSuccess = null;
						};
				}

				/// <summary>
				/// Buys AP through the shop API and then refreshes AP the same way as the item
				/// path; also skipped while the UI is busy.
				/// </summary>
				private void CallShopAPAPI ()
				{
						if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusyUI()) {
								return;
						}
						SCAPI_Base shopAPApi = SingletonMonoBehaviour<ServerClient>.Instance.APIs [ServerClient.SEQ.SHOP_AP];

						SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.SHOP_AP);
			
						shopAPApi.OnSuccess = () => {
								this.CallAPUpdateAPI ();
								shopAPApi.OnSuccess = null;
						};
				}

				/// <summary>
				/// Fetches the updated AP and, on success, shows the recovered-AP popup whose OK
				/// button retries the start.
				/// </summary>
				private void CallAPUpdateAPI ()
				{
						SCAPI_Base apUpdateApi = SingletonMonoBehaviour<ServerClient>.Instance.APIs [ServerClient.SEQ.AP_UPDATE];
			
						SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.AP_UPDATE);
			
						apUpdateApi.OnSuccess = () => {
								this.ShowAPUpdatePopup ();
								apUpdateApi.OnSuccess = null;
						};
				}

				/// <summary>
				/// ゴールデンイディーの狩猟場の詳細情報取得
				/// </summary>
				private void CallRankingDetailAPI ()
				{
						// The API object is looked up only once; clearing OnSuccess drops any
						// handler left on the shared object before this screen assigns its own.
						if (RankingDetailAPI == null) {
								RankingDetailAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs [ServerClient.SEQ.SPECIAL_RANKING_DETAIL];
								RankingDetailAPI.OnSuccess = null;
						}
			
						// The trailing 0 asks for overall data; the group variant sends 1.
						SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.SPECIAL_RANKING_DETAIL, rankingMasterID, rankingNumber, 0);

						RankingDetailAPI.OnSuccess = () => {
								// The static result is cloned so later requests do not change this
								// copy, then pushed onto the cache stack, which ParseParameters
								// reads back and the back button pops.
								myData = SCAPI_SpecialRankingStageDetail.Data.Clone ();
								this.PushChache (myData);

								// A pending reward tap wins; on a group-type screen this fetch
								// only happens when switching to the overall tab, so only the list
								// is refreshed; otherwise the whole screen is built.
								if (m_isRewardCall) {
										this.CallRewardEvent ();
								} else if (group_flag != 0) {
										this.RefreshList ();
								} else {
										this.SetReceivedData ();
								}
						};
				}

				private void CallGroupRankingDetailAPI ()
				{
					if (GroupRankingDetailAPI == null) {
						GroupRankingDetailAPI = SingletonMonoBehaviour<ServerClient>.Instance.APIs [ServerClient.SEQ.SPECIAL_RANKING_GROUP_DETAIL];
						GroupRankingDetailAPI.OnSuccess = null;
					}
			
					SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.SPECIAL_RANKING_GROUP_DETAIL, rankingMasterID, rankingNumber, 1);
					
					GroupRankingDetailAPI.OnSuccess = () => {
						// The group result is cloned from its static data and the whole screen is
						// rendered from it.
						myGroupData = SCAPI_SpecialRankingGroupStageDetail.GroupData.Clone();
						this.SetReceivedData ();
					};
				}

				private void SetReceivedData ()
				{
						MenuUtil.SetBool (this.gameObject, null, "switch", true);
			
						// Stage data comes from whichever set the current tab uses, so both the
						// overall and the group detail must carry RANKING_STAGE_DATA.
						SCAPI_SpecialRankingStageDetail.RankingStageData rankingData = GetRankingData().RANKING_STAGE_DATA;
			
						string startTime = UnixTime2MD (rankingData.ranking_start_at);
						string endTime = UnixTime2MD (rankingData.ranking_end_at);
						// Group rankings show the entry deadline in local time as month, day, hour
						// and minute; without it the term label moves to y = 0 to take the freed
						// space.
						if (group_flag == 1) {
							System.DateTime datetime = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(myGroupData.RANKING_STAGE_DATA.entry_end_at);
							m_groupTerm.text = string.Format(
								SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "masters_group_time"),
								datetime.Month, datetime.Day, datetime.Hour, datetime.Minute);
							m_groupTerm.gameObject.SetActive(true);
						} else {
							Transform trans = labelRankingTerm.gameObject.transform;
							trans.localPosition = new Vector2(trans.localPosition.x, 0f);
						}

						string rankTerm = string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "rank_to_rank_w"), startTime, endTime);
						labelRankingTerm.text = string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "masters_time"), rankTerm);
			
						this.banner.SetBannerImage (rankingData.banner_url);
						this.banner.SetRankingTypeIcon (rankingData.ranking_type, rankingData.ranking_type_attribution);
						this.banner.SetRemainingTime (rankingData.ranking_end_at);
						this.banner.SetAP (rankingData.use_ap);
			
						// A positive continue_flag turns on the no-continue text on the banner.
						bool isActive = (rankingData.continue_flag > 0);
						this.banner.TextNoContinueActive (isActive);
			
						this.banner.SetConditionsButtonEvent (() => {
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();

							// The conditions popup uses group data when it exists, otherwise the
							// overall data.
							ScoreRankingArchivedManager.ShowParticipationConditionsPopup(myGroupData != null ? myGroupData : myData);
			
						});

						//解放スロット関連
						SCAPI_SpecialRankingStageList.RankingList specialRankingList = SCAPI_SpecialRankingStageList.Data;
						// The key lock is looked up by ranking_master_id, first in the masters
						// list and then in the minor list; with no match, or no stage list loaded,
						// the banner shows unlocked with key 0.
						if (null != specialRankingList) {
								//私有ステージ一覧
								SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList stageInfo = null;
								if (null != specialRankingList.RANKING_STAGE_MASTERS_LIST_DATA) {
										stageInfo = specialRankingList.RANKING_STAGE_MASTERS_LIST_DATA.Find (x => x.ranking_master_id == rankingData.ranking_master_id);
								}
								if (null == stageInfo) {
										//準備中ステージ一覧
										if (null != specialRankingList.RANKING_STAGE_MINOR_LIST_DATA) {
												stageInfo = specialRankingList.RANKING_STAGE_MINOR_LIST_DATA.Find (x => x.ranking_master_id == rankingData.ranking_master_id);
										}
								}
								if (null != stageInfo) {
										this.banner.SetKeyLock (stageInfo.unlock_key_flag == 1, stageInfo.unlock_key_id);
								} else {
										this.banner.SetKeyLock (false, 0);
								}
						} else {
								this.banner.SetKeyLock (false, 0);
						}

				//盤面イベント設定.
				if (rankingData.event_ap.event_on) {
					// Each active board event adds one banner icon carrying its effective amount.
					banner.AddApDownIcon(rankingData.event_ap.effective_amount);
				}
				if (rankingData.event_exp.event_on) {
					banner.AddExpUpIcon(rankingData.event_exp.effective_amount);
				}
				if (rankingData.event_coin.event_on) {
					banner.AddCoinUpIcon(rankingData.event_coin.effective_amount);
				}
				// NOTE: サーバーAPIに大小の区別がないのと、特殊では大小が来る可能性はない
				if (rankingData.event_reward_rate_mid.event_on) {
					// Mid rate takes precedence and maps to level 1, big to level 2; the drop-rate
					// icons follow the same rule.
					banner.AddRewardUpIcon(1);
				} else if (rankingData.event_reward_rate_big.event_on) {
					banner.AddRewardUpIcon(2);
				}
				if (rankingData.event_treasurebox_drop_rate.event_on) {
					banner.AddDropUpIcon(1);
				} else if (rankingData.event_treasurebox_drop_rate_big.event_on) {
					banner.AddDropUpIcon(2);
				}

						// 協力者ボタン表示設定
						cooperatorToggle.booleanValue = rankingData.cooperator_enable_flag > 0;

						// ターン数
						SingletonMonoBehaviour<RootController>.Instance.mapData.LoadFromNameSp("stage_" + rankingData.client_ai_file_name);
						// Loads the map named "stage_" plus client_ai_file_name into the shared
						// map data, so the turn count and gem list below come from that stage
						// file.
						turnLabel.text = SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gameTurn.ToString();
						// 盤面タイプ
						int gemBitMaskValue = 0;
						// Each gem element sets one bit, its value masked to 0–31; elements 0 and
						// 2 give 1 | 4 = 5.
						SingletonMonoBehaviour<RootController>.Instance.mapData.Gems.ForEach((ELEMENT e) => gemBitMaskValue |= (1 << ((int)e & 31)));
						gemToggle.bitMaskValue = gemBitMaskValue;

						// The past-ranking button is hidden here even if UpdateDisplay turned it
						// on earlier.
						rankingPanel.ButtonPastRanking.gameObject.SetActive (false);
						
						this.SetYourRankingInfo ();
						this.SetGroupEntryFinishedTxtEnable();
						
						// The diver ID comes from USER_DATA of the active data set.
						rankingPanel.SetDiverID (GetRankingData().USER_DATA.diver_inventory_id);
			
						//過去ダウンロード
						if (this.IsPast) {
								//結果移管期間中の場合：「結果移管処理実施までお待ち」Tips表示
								if (!rankingData.ranking_fix_flag) {
										rankingPanel.SetTips (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "ranking_info_02"));
								} else {
										rankingPanel.SetTips (string.Empty); //Tips解除
								}
						}

						// グループでないときは
						bool isGroupRankingOff = group_flag == 0;
						if (isGroupRankingOff) {
								// OFFにする
								this.rankingPanel.GroupRankingOff();
						}
						// タブを切り替える
						this.rankingPanel.SwitchRankingTabLabel(isGroupRankingOff);
						if (IsGroupEntry()) {
							// The group name is set only for a group ranking the user has entered.
							rankingPanel.SetGroupName(this.myGroupData.GROUP_INFO.groupName);
						}

						// Fills the list for the current tab before the forced tab change below.
						CreateList ();

						// もしグループのランキングを見ている場合は戻る
						if (!m_isOverall && !IsGroupEntry()) {
								// グループボタンを押させちゃう
								this.rankingPanel.OnClick_Overall_Force();
						}
				}

				/// <summary>
				/// The overall tab shows own rank with a cleared flag that is true when clearCount
				/// is above 0; the group tab shows own group rank plus entry and unlock state.
				/// </summary>
				private void SetYourRankingInfo ()
				{
						// 自分の所属するランキングならば登録したランキングが見れる
						if (m_isOverall) {
								this.rankingPanel.SetMyRank (myData.OWN_RANKING.ranking, (0 < myData.RANKING_STAGE_DATA.clearCount));
						} else {
								this.rankingPanel.SetMyGroupRank(myGroupData.OWN_RANKING.ranking, myGroupData.IS_GROUP_ENTRY, myGroupData.IS_GROUP_RANK_UNLOCKED);
						}
						
						// バッジ表示
						if (IsGroupEntry()) {
							// The group-name badge shows only on the group tab, and only after
							// entry.
							rankingPanel.SetGroupNameEnable(!m_isOverall);
						}
				}

				private void SetGroupEntryFinishedTxtEnable ()
				{
						// 登録期間期限切れ
						if (!m_isOverall && this.myGroupData.CURRENT_TIME > this.myGroupData.RANKING_STAGE_DATA.entry_end_at) {
								this.rankingPanel.SetGroupEntryFinishedTxtEnable(!IsGroupEntry());
						} else {
								this.rankingPanel.SetGroupEntryFinishedTxtEnable(false);
						}
				}

				private bool IsGroupEntry() {
						// True only on a group-type screen whose group data reports that the user
						// entered.
						return group_flag == 1 && myGroupData.IS_GROUP_ENTRY;
				}

				private void ResetScroll ()
				{
						// Resets the scroll position and its controller so a rebuilt list starts
						// at the top.
						this.rankingPanel.ScrollView.ResetPosition ();
						this.rankingPanel.ScrollViewController.Initialize ();
				}

				/// <summary>
				/// リストを再描画する.
				/// </summary>
				public void RebuildList ()
				{
						// Flipping first makes GetRankingData return the other data set. Switching
						// to overall with no overall data fetches it, and the API callback then
						// refreshes the list because group_flag is not 0.
						this.m_isOverall = !this.m_isOverall;
			
						if (m_isOverall && myData == null) {
								this.CallRankingDetailAPI ();
						} else {
								this.RefreshList ();
								// 閉じる
								StartCoroutine(this.CloseScrollBar());
						}
				}
		
				private IEnumerator CloseScrollBar()
				{
						// 時間差を作らないと閉じない
						int count = 0;
						// The loop yields exactly once (count 0 passes, count 1 stops), so the
						// reset runs on the next frame.
						while (count++ < 1) {
								yield return null;
						}
			
						this.rankingPanel.ScrollViewAreaReset();
				}
		
				/// <summary>
				/// Refreshs the list.
				/// </summary>
				private void RefreshList ()
				{
						// Order matters: scroll reset, then own-rank info and entry text for the
						// new tab, then the list.
						this.ResetScroll ();
			
						// 自分のイディー情報を切り替える
						this.SetYourRankingInfo ();
						this.SetGroupEntryFinishedTxtEnable();

						// ランキング情報を切り替える
						this.CreateList ();
				}


				private void CreateList ()
				{
						// Offset passed to AddList with every row.
						int bias = 36;
					
						// Nothing is built without a panel and scroll view, with an empty top
						// list, or on a group tab the user has not unlocked; the range label then
						// keeps its previous text.
						if (null == this.rankingPanel || null == this.rankingPanel.ScrollView) {
								return;
						}

						if (GetRankingData().TOP_RANKING_LIST.Count <= 0) {
								return;
						}

					// もしグループの場合は、その権利をもっているかどうか
					if (!m_isOverall && !this.myGroupData.IS_GROUP_RANK_UNLOCKED) {
						return;
					}
					
						// The scroll controller is given 20 as its first set count and calls the
						// factory below with each row index.
						this.rankingPanel.ScrollViewController.firstSetNum = 20;
				
						this.rankingPanel.ScrollViewController.CreateListStart (this.rankingPanel.ScrollView.gameObject, GetRankingData().TOP_RANKING_LIST.Count, 
				(GameObject parent, int index) => {
										// Row index 2 is placed at y = -40 - 144 = -184.
										GameObject listObj = rankingPanel.AddList (prefabListItem, bias, new Vector3 (0, LIST_START_POS_Y - LIST_ITEM_HEIGHT * index, 0));
										if (listObj) {
												// Row data is read through GetRankingData when the
												// row is built, so it follows the tab that is active
												// at that moment.
												SCAPI_SpecialRankingStageDetail.TopRankingList listItem = GetRankingData().TOP_RANKING_LIST [index];
												SCAPI_SpecialRankingStageDetail.RankingStageData rankingData = GetRankingData().RANKING_STAGE_DATA;
					
												RankingDetailListItem listComp = listObj.GetComponent<RankingDetailListItem> ();
												listComp.SetUserName (listItem.user_name);
												listComp.SetScore (listItem.high_score);
												listComp.SetUserRank (listItem.user_rank);
												listComp.SetRanking (listItem.ranking);
												listComp.SetEmblem (listItem.user_grade_level);
												listComp.SetFaceIcon(listItem.party_info.diver1.diverId); // リーダーのダイバーアイコンを表示
												// Tapping a row opens that user's profile for this
												// ranking master and number.
												listComp.OnClick = () => {
														this.popupInfo.initUserProfileForDreamMaster (rankingData.ranking_master_id, rankingData.ranking_number, listItem.user_id);
												};
												this.rankingPanel.ScrollView.UpdateScrollbars (true);
						
												return listObj;
										}
										return null;
						
								},
				null);
			
			
						// Last() has at least one element here because of the count check above;
						// the label reads from 1 to the last row's ranking, for example 1 to 100.
						SCAPI_SpecialRankingStageDetail.TopRankingList rankingList = GetRankingData().TOP_RANKING_LIST.Last ();
			
						string labelRangeText = SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "rank_to_rank_w_unit");
						this.labelRankingRange.text = string.Format (labelRangeText, 1, rankingList.ranking);
			
				}

				private void ShowAPUpdatePopup ()
				{
						// Nothing is shown when CreatePopup returns false. The OK button closes
						// the popup and invokes the banner callback, so OnClick_Start runs again
						// with the new AP.
						if (this.menuPopup.CreatePopup (this.gameObject, 9, false, null)) {	// 9: 1ボタンポップアップ小
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

								MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
								
								// The popup is found under this object by its instantiated clone
								// name.
								GameObject commonPopup = this.gameObject.transform.Find ("common_popup_1btn_small(Clone)").gameObject;
								MenuUtil.LabelText (commonPopup, "pos/title_txt", message.Get ("menu", "sr_recovery_ap_title"));
								MenuUtil.LabelText (commonPopup, "pos/txt", message.Get ("menu", "sr_recovery_ap_txt"));
								
								ButtonObject buttonOk = commonPopup.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
								buttonOk.callBack = (i, j) => {
										SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
										this.menuPopup.ClosePopup ();
					
										this.banner.GetComponent<ButtonObject> ().callBack (0, 0);
								};
						}
				}

				private IEnumerator CallbackPowerUp()
				{
						// Closes the popup, waits until menuPopup.Object is null, then switches to
						// the power-up menu.
						menuPopup.ClosePopup ();
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("Menu", SoundData.SE_ID.CLOSE);
			
						while (menuPopup.Object != null) {
								yield return null;
						}
			
						Menu.MenuSubRoot.ChangeMenu ((int)SUB_MENU.POWERUP_ROOT, false);
				}

				/// <summary>
				/// Callbacks the sell.
				/// </summary>
				/// <returns>The sell.</returns>
				private IEnumerator CallbackSell()
				{
						// Same wait as the power-up path, then opens the diver view and sets sell
						// mode after ChangeMenu.
						menuPopup.ClosePopup ();
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("Menu", SoundData.SE_ID.CLOSE);
			
						while (menuPopup.Object != null) {
								yield return null;
						}
			
						Menu.MenuSubRoot.ChangeMenu ((int)SUB_MENU.DIVERSVIEW_VIEW, false);
						Menu.Instance.bDiversViewSellMode = true;
				}

				/// <summary>
				/// Callbacks the can not extension diver frames.
				/// </summary>
				/// <returns>The can not extension diver frames.</returns>
				private IEnumerator CallbackCanNotExtensionDiverFrames()
				{
						// Waits for the previous popup to close before opening the cannot-extend
						// notice, since both use the same popup helper.
						while (menuPopup.Object != null) {
								yield return null;
						}

						menuPopup.CreatePopup (this.gameObject, 9);	// 9: 1ボタンポップアップ小
			
						GameObject commonPopup = this.gameObject.transform.Find ("common_popup_1btn_small(Clone)").gameObject;
			
						MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
						
						MenuUtil.LabelText (commonPopup, "pos/title_txt", message.Get ("menu", "sr_error_diver_count_over_title"));
						MenuUtil.LabelText (commonPopup, "pos/txt", message.Get ("menu",  "sr_error_diver_count_over_txt"));

						ButtonObject buttonOk = commonPopup.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
						buttonOk.callBack = (i, j) => {
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("Menu", SoundData.SE_ID.CLOSE);
								this.menuPopup.ClosePopup ();
						};
				}

				/// <summary>
				///　ダイバーコイン画面へ遷移するコールバック.
				/// </summary>
				/// <returns>The dc.</returns>
				private IEnumerator Callback_DC_Shop()
				{
						// Waits for the popup to close, then opens the shop in DC mode.
						while (menuPopup.Object != null) {
								yield return null;
						}
			
						Menu.MenuSubRoot.ChangeMenu ((int)SUB_MENU.SHOP_ROOT, false);
						Menu.Instance.bShopDCMode = true;
			
				}

				/// <summary>
				///　アップグレード完了後一つ前の画面に戻す.　
				/// </summary>
				/// <returns>The return.</returns>
				private IEnumerator CallbackReturn()
				{
						// Used after a successful slot upgrade: closes the popup, waits, then
						// retries the start through the banner callback.
						menuPopup.ClosePopup ();
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("Menu", SoundData.SE_ID.CLOSE);
			
						while (menuPopup.Object != null) {
								yield return null;
						}
			
						this.banner.GetComponent<ButtonObject> ().callBack (0, 0);
				}


				/// <summary>
				/// Callbacks the request upgrade diver frames.
				/// </summary>
				/// <returns>The request upgrade diver frames.</returns>
				private IEnumerator CallbackRequestUpgradeDiverFrames()
				{
						// API完了を待つ
						while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
								yield return 0;
						}
			
						// After the server is idle, waits for any open popup to close before
						// showing the result.
						while (menuPopup.Object != null) {
								yield return 0;
						}
			
						menuPopup.CreatePopup (this.gameObject, 9);	// 9: 1ボタンポップアップ小
			
						GameObject commonPopup = this.gameObject.transform.Find ("common_popup_1btn_small(Clone)").gameObject;
			
						MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
			
						ButtonObject buttonOk = commonPopup.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
			
						// RESULT 1 counts as success and reports the new CardMax, and OK then
						// retries the start; any other result shows a network error whose OK only
						// closes.
						if (SCAPI_ShopDiverWaku.Data.RESULT == 1) {
				
							string itemAccount = string.Format (message.Get ("menu", "sr_extend_diver_txt"), SaveData.Data.CardMax);
				
								MenuUtil.LabelText (commonPopup, "pos/title_txt", message.Get ("menu", "sr_extend_diver_title"));
								MenuUtil.LabelText (commonPopup, "pos/txt", itemAccount);
				
								buttonOk.callBack = (i, j) => {
										StartCoroutine (CallbackReturn ());
								};
				
						} else {
								MenuUtil.LabelText (commonPopup, "pos/title_txt", message.Get ("menu", "pr_error_net_title"));
								MenuUtil.LabelText (commonPopup, "pos/txt", string.Format (message.Get ("menu", "pr_error_net_txt")));
				
				
								buttonOk.callBack = (i, j) => {
										menuPopup.ClosePopup ();
										SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("Menu", SoundData.SE_ID.CLOSE);
								};
						}
			
						// Releases the menu lock set when the slot purchase request was sent.
						Menu.Instance.IsLock = false;
				}

				/// <summary>
				/// Diver frames upgrade
				/// </summary>

				private IEnumerator CallbackUpgradeDiverFrames ()
				{
						// Asks to buy a diver slot. With DC above 0 the yes button sends
						// SHOP_DIVER_WAKU, locks the menu and waits for the result; with none it
						// goes to the DC shop. The no button only closes.
						while (menuPopup.Object != null) {
								yield return null;
						}
			
						menuPopup.CreatePopup (this.gameObject, 5);	// 5: ２ボタンポップアップ
			
						GameObject commonPopup = this.gameObject.transform.Find ("common_popup_2btn(Clone)").gameObject;
			
						MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
			
						MenuUtil.LabelText (commonPopup, "pos/title_txt", message.Get ("menu", "ss_diver_frame_buy_title"));
						if (SaveData.GetDCNum () > 0) {
								MenuUtil.LabelText (commonPopup, "pos/txt", message.Get ("menu", "ss_diver_frame_use_drop_txt"));
								MenuUtil.LabelText (commonPopup, "pos/btn_yes/ok_txt", message.Get ("menu", "ss_use_drop_btn"));
						} else {
								MenuUtil.LabelText (commonPopup, "pos/txt", message.Get ("menu", "ss_diver_frame_buy_drop_txt"));
								MenuUtil.LabelText (commonPopup, "pos/btn_yes/ok_txt", message.Get ("menu", "ss_go_to_shop_btn"));
						}
			
						// The variable first takes the no button and is then reused for the yes
						// button.
						ButtonObject buttonYes = commonPopup.transform.Find ("pos/btn_no").GetComponent<ButtonObject> ();
						buttonYes.callBack = (i, j) => {
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("Menu", SoundData.SE_ID.CLOSE);
								menuPopup.ClosePopup ();
						};
			
						buttonYes = commonPopup.transform.Find ("pos/btn_yes").GetComponent<ButtonObject> ();
						buttonYes.callBack = (i, j) => {
								menuPopup.ClosePopup ();
				
								// The DC count is read again at tap time, not taken from when the
								// popup was built.
								if (SaveData.GetDCNum () > 0) {
										SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.SHOP_DIVER_WAKU);
					
										Menu.Instance.IsLock = true;
										StartCoroutine (this.CallbackRequestUpgradeDiverFrames ());
								} else {
										StartCoroutine (this.Callback_DC_Shop ());
								}
						};
				}

				private void ShowPopupCardOver ()
				{
						// Three-way choice shown when diver slots are full: extend slots, power
						// up, or sell.
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
						menuPopup.CreatePopup (this.gameObject, 6);	// 6: ３ボタンポップアップ
			
						GameObject commonPopup = this.gameObject.transform.Find ("common_popup_3btn(Clone)").gameObject;
			
						MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
			
			
						MenuUtil.LabelText (commonPopup, "pos/title_txt", message.Get ("menu", "ss_error_diver_count_over_title"));
						MenuUtil.LabelText (commonPopup, "pos/txt", string.Format (message.Get ("menu", "ss_error_diver_count_over_txt"), SaveData.GetCardOverNum ()));
			
						Transform btnTransform = commonPopup.transform.Find ("pos");
			
						ButtonObject button = btnTransform.Find ("btn_close").GetComponent<ButtonObject> ();
						button.callBack = (i, j) => {
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("Menu", SoundData.SE_ID.CLOSE);
								menuPopup.ClosePopup ();
								button.enableBack ();
						};
			
						button = btnTransform.Find ("btn_01").GetComponent<ButtonObject> ();
			
						button.callBack = (i, j) => {
								menuPopup.ClosePopup ();
				
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("Menu", SoundData.SE_ID.CLOSE);
				
								// When slot purchases already reach DIVER_FRAME_BUY_NUM, the
								// cannot-extend notice replaces the purchase prompt.
								if (SaveData.IsCardFrameMax (SaveData.DIVER_FRAME_BUY_NUM)) {
										StartCoroutine (CallbackCanNotExtensionDiverFrames ());
								} else {
										StartCoroutine (CallbackUpgradeDiverFrames ());
								}
						};
						MenuUtil.LabelText (commonPopup, "pos/btn_01/txt", message.Get ("menu", "ss_pop_extend_btn"));
			
						button = btnTransform.Find ("btn_02").GetComponent<ButtonObject> ();
						button.callBack = (i, j) => {
								StartCoroutine (CallbackPowerUp ());
						};
						MenuUtil.LabelText (commonPopup, "pos/btn_02/txt", message.Get ("menu", "ss_pop_intension_btn"));
			
						button = btnTransform.Find ("btn_03").GetComponent<ButtonObject> ();
						button.callBack = (i, j) => {
								StartCoroutine (CallbackSell ());
						};
						MenuUtil.LabelText (commonPopup, "pos/btn_03/txt", message.Get ("menu", "ss_pop_sell_btn"));
			
				}

				private void ShowPopupOverAP ()
				{
						// Shown when the stage cost cannot be met from the AP limits; it has only
						// an OK button that closes it.
						if (menuPopup.CreatePopup (this.gameObject, 4)) {	// 4: 1ボタンポップアップ
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

								GameObject commonPopup = this.gameObject.transform.Find ("common_popup_1btn(Clone)").gameObject;
			
								MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
			
								MenuUtil.LabelText (commonPopup, "pos/title_txt", message.Get ("menu", "ss_error_short_ap_title"));
								MenuUtil.LabelText (commonPopup, "pos/txt", string.Format (message.Get ("menu", "ss_cost_apmax_over"), new object[]{}));
			
								ButtonObject buttonOk = commonPopup.transform.Find ("pos/btn_ok").GetComponent<ButtonObject> ();
								buttonOk.callBack = (i, j) => {
										menuPopup.ClosePopup ();
										SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("Menu", SoundData.SE_ID.CLOSE);
								};
						}
				}

				private void ShowPopupAP ()
				{
						// Offers the first recovery available: item 1001 if any is held, else DC
						// for shop AP, else a move to the shop. The chosen action runs after the
						// yes button closes the popup.
						if (menuPopup.CreatePopup (this.gameObject, 5)) {	// 5: ２ボタンポップアップ
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
								MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
				
								GameObject commonPopup = this.gameObject.transform.Find ("common_popup_2btn(Clone)").gameObject;
								MenuUtil.LabelText (commonPopup, "pos/title_txt", message.Get ("menu", "ss_error_short_ap_title"));
				
								System.Action actionMethod = null;
				
								SaveData.ItemInfo itemInfo = SaveData.FindItem (1001);
								if (itemInfo != null && itemInfo.ItemNum > 0) {
										MenuUtil.LabelText (commonPopup, "pos/txt", message.Get ("menu", "ss_use_ap_heal_txt"));
										MenuUtil.LabelText (commonPopup, "pos/btn_yes/ok_txt", message.Get ("menu", "ss_use_ap_heal_btn"));
										actionMethod = () => {
												CallItemUseAPI ();
										};
								} else if (SaveData.GetDCNum () > 0) {
										MenuUtil.LabelText (commonPopup, "pos/txt", message.Get ("menu", "ss_use_drop_txt"));
										MenuUtil.LabelText (commonPopup, "pos/btn_yes/ok_txt", message.Get ("menu", "ss_use_drop_btn"));
										actionMethod = () => {
												CallShopAPAPI ();
										};
								} else {
										MenuUtil.LabelText (commonPopup, "pos/txt", message.Get ("menu", "ss_buy_drop_txt"));
										MenuUtil.LabelText (commonPopup, "pos/btn_yes/ok_txt", message.Get ("menu", "ss_go_to_shop_btn"));
										actionMethod = () => {
												this.ChangeScreen (SUB_MENU.SHOP_ROOT);
										};
								}
				
				
								ButtonObject buttonNo = commonPopup.transform.Find ("pos/btn_no").GetComponent<ButtonObject> ();
								buttonNo.callBack = (i, j) => {
										SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("Menu", SoundData.SE_ID.CLOSE);
										menuPopup.ClosePopup ();
								};
				
								buttonNo = commonPopup.transform.Find ("pos/btn_yes").GetComponent<ButtonObject> ();
								buttonNo.callBack = (i, j) => {
										SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
										menuPopup.ClosePopup ();
										actionMethod ();
								};
			
						}
				}

				/// <summary>
				/// Sets the banner button event.
				/// </summary>
				private void SetBannerButtonEvent ()
				{
						// The banner acts as the play button.
						this.banner.GetComponent<ButtonObject> ().callBack = (i, j) => {
								this.OnClick_Start();
						};
				}

				/// <summary>
				/// Raises the click start event.
				/// </summary>
				public void OnClick_Start ()
				{
						// Guards run in order: menu moving, past ranking, full diver slots, AP
						// above its max while still short of cost, total max AP below cost, then
						// current AP below cost. For example ap 120, apMax 100, use_ap 130 hits
						// the first AP check; ap 50, total 200, use_ap 80 reaches ShowPopupAP.
						if (Menu.MenuSubRoot.IsMoveMenu ()) {
								return;
						}
						//過去ダウンロード時はタップ効果なし.
						if (this.IsPast) {
								return;
						}
						
						//ダイバーカード拡張枠がMAXかどうかのチェック.
						if (SaveData.IsCardMax (true, 0)) {
								this.ShowPopupCardOver ();
								return;
						}
			
						SCAPI_SpecialRankingStageDetail.RankingStageData rankingData = GetRankingData().RANKING_STAGE_DATA;
						
						int totallAP = SaveData.GetTotallMaxAP ();
						// AP振り分け変更（AP上限 > 最大AP の場合は最大APに付け替えられる）による残AP<消費AP でプレイできなくなる不具合対応.
						if (SaveData.Data.ap > SaveData.Data.apMax && rankingData.use_ap > SaveData.Data.ap) {
								this.ShowPopupOverAP ();
								return;
						}
						if (totallAP < rankingData.use_ap) {
								this.ShowPopupOverAP ();
								return;
						}
			
						if (SaveData.Data.ap < rankingData.use_ap) {
								this.ShowPopupAP ();
								return;
						}
		
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			
						// These globals carry the stage into play and back; SpecialStageType 3
						// with EventStageID, EventMasterID and group_flag is what ParseParameters
						// falls back on when no master ID is passed.
						SingletonMonoBehaviour<GlobalParamObject>.Instance.CooperatorEnable = rankingData.cooperator_enable_flag;
						SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialRankingType = (RankingType)rankingData.ranking_type;
						SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialRankingAttribution = rankingData.ranking_type_attribution;
						SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType = 3;
						SingletonMonoBehaviour<GlobalParamObject>.Instance.GameCleard = false;
						SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID = rankingData.ranking_number;
						SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID = rankingData.ranking_master_id;
						SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageName = rankingData.client_ai_file_name;
						SingletonMonoBehaviour<GlobalParamObject>.Instance.EventClearCount = rankingData.clearCount;
						// continue_flag 0 means continues are allowed.
						SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueEnable = ( ( rankingData.continue_flag == 0 ) ? true : false );
						SingletonMonoBehaviour<GlobalParamObject>.Instance.group_flag = group_flag;
						SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageIPFlag = rankingData.ip_flag == (int)IP_FLAG.ON;
			
						RootController rootController = SingletonMonoBehaviour<RootController>.Instance;
						SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo = rootController.mapData.EventStage;
			
						// A fresh StageInfo replaces the event stage's info, and its reward is
						// cleared.
						MapData.StageInfo info = new MapData.StageInfo ();
						SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info = info;
						SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.reward = null;

						info.chapter_title = string.Empty;
						info.stage_name = rankingData.stage_name;
						info.use_ap = rankingData.use_ap;
						info.continue_cost = rankingData.continue_cost;
						info.stage_attribution = ElementUtil.element (rankingData.ranking_type_attribution);

						// The next screen gets the cache stack and both data sets, so this screen
						// can be rebuilt on return without a request.
						Dictionary<string, object> param = new Dictionary<string, object>(){
								{"CahcedDataStack", cachedData},
								{"RankindDetailData", myData},
								{"IsPast", IsPast},
								{GROUP_RANKING_DETAIL, myGroupData},
								{RANKING_TYPE, group_flag}
						};
			
						// A positive cooperator flag goes to friend selection first; otherwise
						// straight to the party check.
						if (0 < rankingData.cooperator_enable_flag) {
								//協力者選択
								this.ChangeScreen (SUB_MENU.BRIEFING_FRIEND_SELECT, param);
						} else {
								//パーティー選択
								this.ChangeScreen (SUB_MENU.BRIEFING_PARTY_CHECK, param);
						}
			
				}

				/// <summary>
				/// Raises the click info event.
				/// </summary>
				public void OnClick_Info ()
				{

				}

				/// <summary>
				/// Raises the click conditions event.
				/// </summary>
				public void OnClick_Conditions ()
				{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();

						// 自分のだろうとグループのだろうと使われていないパラメータなので利用される can_participation_conditon
					ScoreRankingArchivedManager.ShowParticipationConditionsPopup(myData);
				}

				private void CallRewardEvent ()
				{
						// Opens the reward screen with the cache, the past flag, the group data
						// and the ranking type.
						Dictionary<string, object> param = new Dictionary<string, object> () {
								{"CahcedDataStack", cachedData},
								{"IsPast", IsPast},
								{GROUP_RANKING_DETAIL, myGroupData},
								{RANKING_TYPE, group_flag}
						};
			
						this.ChangeScreen (SUB_MENU.MENU_SPECIAL_RANKING_REWARD, param);
				}

				/// <summary>
				/// 報酬ボタンにイベントを設定する
				/// </summary>
				private void SetRewardButtonEvent ()
				{
						// Ignored while the menu moves or a reward fetch is pending; without
						// overall data it fetches first, and the API callback continues to the
						// reward screen.
						buttonReward.callBack = (i, j) => {
								if (Menu.MenuSubRoot.IsMoveMenu ()) {
										return;
								}
				
								if (m_isRewardCall) {
										return;
								}
				
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
				
								if (myData == null) {
										m_isRewardCall = true;
										this.CallRankingDetailAPI ();
								} else {
										this.CallRewardEvent ();
								}
						};
				}

				/// <summary>
				/// Sets the back button event.
				/// </summary>
				protected virtual void SetBackButtonEvent ()
				{
						buttonBack.callBack = (i, j) => {
								if (Menu.MenuSubRoot.IsMoveMenu ()) {
										return;
								}
				
								// Pops the cache only when overall data exists, which matches the
								// push made on fetch or the entry read at start, then returns to
								// the ranking root with the remaining stack.
								if (myData != null) {
										PopChache ();
								}
								Dictionary<string, object> param = new Dictionary<string, object> () {
										{"CahcedDataStack", cachedData}
								};
								SUB_MENU arrowSubMenu = SUB_MENU.MENU_SPECIAL_RANKING_ROOT;
				
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("Menu", SoundData.SE_ID.CLOSE);
				
								this.ChangeScreen (arrowSubMenu, param);
						};
			
						buttonBack.enableBack ();
			
				}

				/// <summary>
				/// Updates the display.
				/// </summary>

				private void UpdateDisplay ()
				{
						// Past mode swaps the switch groups, hides the past-ranking button, AP
						// cost, remaining time and play button, and picks the score title.
						this.myTransform.Find ("switch_group").gameObject.SetActive (!IsPast);
						this.myTransform.Find ("switch_group_past").gameObject.SetActive (IsPast);
						this.rankingPanel.ButtonPastRanking.gameObject.SetActive (!IsPast);
			
						this.banner.TextApCostActive (!IsPast);
						this.banner.TextReminingTimeActive (!IsPast);
						string strTitle = (IsPast) ? SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_score") : SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "title_current_score");
						this.rankingPanel.SetTitle (strTitle);
			
						buttonPlay.SetActive (!IsPast);
				}

				/// <summary>
				/// Sets the events.
				/// </summary>
				private void SetEvents ()
				{
						// Handlers only capture this screen; they read the data when tapped, so
						// wiring before the data arrives works.
						this.SetBackButtonEvent ();
						this.SetBannerButtonEvent ();
						this.SetRewardButtonEvent ();
				}

				/// <summary>
				/// Parses the parameters.
				/// </summary>
				private void ParseParameters ()
				{
						// Read in this order: cache, group data, past flag (which refreshes the
						// layout), then ranking type, which the fallback below can override.
						this.cachedData = this.GetParameter<Stack<object>> ("CahcedDataStack");
						this.myGroupData = this.GetParameter<SCAPI_SpecialRankingStageDetail.RankingList> (GROUP_RANKING_DETAIL);
						this.IsPast = this.GetParameter<bool> ("IsPast");
						this.group_flag = this.GetParameter<int>(RANKING_TYPE);
						
						//チャッシュがあるか無いかのチェック
						if (null != cachedData && cachedData.Count > 0 && cachedData.Peek () is SCAPI_SpecialRankingStageDetail.RankingList) {
								// A RankingList on top of the cache stack becomes the overall data
								// and supplies the master ID and number, so Start renders it
								// without a request.
								this.myData = (SCAPI_SpecialRankingStageDetail.RankingList)cachedData.Peek ();
				
								SCAPI_SpecialRankingStageDetail.RankingStageData rankingData = myData.RANKING_STAGE_DATA;
								rankingMasterID = rankingData.ranking_master_id;
								rankingNumber = rankingData.ranking_number;
						} else {
								this.rankingMasterID = this.GetParameter<int> ("RankingMasterID");
								this.rankingNumber = this.GetParameter<int> ("RankingNumber");
								var param = SingletonMonoBehaviour<GlobalParamObject>.Instance;
								// Master ID 0 with SpecialStageType 3 uses the IDs and type that
								// OnClick_Start saved before leaving for the stage.
								if (rankingMasterID == 0 && param.SpecialStageType == 3) {
										rankingMasterID = param.EventStageID;
										rankingNumber = param.EventMasterID;
										group_flag = param.group_flag;
								}
						}
				}

		private SCAPI_SpecialRankingStageDetail.RankingList GetRankingData ()
		{
			// Every data read goes through here, so the tab flag decides which set is shown; the
			// other set may still be null.
			return m_isOverall ? this.myData : this.myGroupData;
		}
		}
}
