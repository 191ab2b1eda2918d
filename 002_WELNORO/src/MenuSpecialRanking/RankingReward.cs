/*
 * Shows the reward table of one special ranking, overall or group, as rows in a scroll view, with
 * the period, the stage and the player's own rank in labels above it. Start reads the detail data
 * from the cached stack and the screen parameters, then fills the labels and wires the back
 * button. It requests prize lists from the server only when the overall list is still empty, and
 * builds the list; the request's success handler fills both lists and rebuilds. Switching tabs
 * flips m_isOverall, refreshes the rank label and rebuilds the rows. Back returns to the detail
 * screen with the same stack and group data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using static Menu;

namespace MenuSpecialRanking
{
	//! スペシャルランキング報酬一覧.
	public class RankingReward : MenuSpecialRankingBase
	{

		private SCAPI_Base				RankingDetailAPI;						//!< API ランキング詳細取得

		[SerializeField]
		private UILabel	rankingTerm;											//!< 開催期間
		[SerializeField]
		private UILabel	rankingStage;											//!< 開催クエスト
		[SerializeField]
		private UILabel ranking;
		[SerializeField]
		private UIScrollView scrollview;

		[SerializeField]
		private UIWidget	listItemContainer;									//!< リストスクロールビュー内のアイテム

		[SerializeField]
		private GameObject[] prefabListItem;									//!< アイテム一覧

		private const float LIST_START_POS_Y			= 0f;					//!< リスト開始位置Y
		/// <summary>
		/// Indexed by a row's reward count minus one; each value is how far the next row is pushed
		/// down after a row of that size, e.g. a row of three rewards uses index 2 and moves the
		/// next row by -234.
		/// </summary>
		private readonly float[] rewardPrefabOffsets	= new float[] { -124f, -164f, -234f, -304f, -374f, -444f };	//!< 報酬位置オフセット
		/// <summary>
		/// A row's reward count minus one must stay below this, so it always indexes inside
		/// rewardPrefabOffsets; larger groups are logged and not shown.
		/// </summary>
		private const int MAX_REWARD_COUNT				= 6;					//!< 表示可能報酬数

		[SerializeField]
		UICompositeToggle m_toggle;

		[SerializeField]
		Transform m_overallButton;

		[SerializeField]
		GameObject m_groupButton;

		private SUB_MENU				backSubMenuID;							//!< 戻り

		private int						rankingMasterID;						//!< ランキングID
		private int						rankingNumber;							//!< ランナンバー

		private SCAPI_SpecialRankingStageDetail.RankingList	detailData;		//!< ランキング詳細データ
		private SCAPI_SpecialRankingStageDetail.RankingList	myGroupData;	//!< グループランキング詳細データ

		private ScrollViewController m_scrollView;

		/// <summary>
		/// True while the overall prize list and overall rank are displayed; false shows the group
		/// ones.
		/// </summary>
		bool m_isOverall;
		/// <summary>
		/// Zero means the ranking has no group side: the group button is hidden and the overall tab
		/// is forced on.
		/// </summary>
		int group_flag;

		void Start()
		{
			GetParameters();
			// Assumes GetParameters found detailData on the cached stack; a missing or empty stack
			// leaves it null and this line throws.
			var stageData = detailData.RANKING_STAGE_DATA;
			
			string start = UnixTime2MD(stageData.ranking_start_at);
			string end = UnixTime2MD(stageData.ranking_end_at);

			var message = MessageData.Instance;

			string format = message.Get("menu", "masters_time");
			rankingTerm.text = string.Format(format, string.Format(message.Get("menu", "rank_to_rank_w"), start, end));
			rankingStage.text = string.Format(message.Get("menu", "rank_stage_no"), stageData.stage_name);

			m_isOverall = group_flag == 0;

			// The direct CreateList below builds from cached prizes; when the request is sent
			// instead, the list is still empty here, CreateList returns early and the success
			// handler builds it later.
			SetNowRanking();
			SetEvents();
			CallRankingRewardAPI();

			CreateList();

			if (group_flag == 0)
			{
				m_groupButton.SetActive(false);
				m_overallButton.localPosition = new Vector2(-125,LIST_START_POS_Y);
				m_toggle.booleanValue = true;
			}

			SetBackgroundAspect();

		}

		/// <summary>
		/// Overall shows the rank number when positive, else "not joined"; group shows a number
		/// only when the group rank is unlocked and positive, a group-rank message when merely
		/// entered, otherwise "not joined".
		/// </summary>
		private void SetNowRanking()
		{
			var message = MessageData.Instance;
			if (m_isOverall)
			{
				if (detailData.OWN_RANKING.ranking <= 0)
				{
					ranking.text = message.Get("menu", "not_joined");
				}
				else
				{
					ranking.text = string.Format(message.Get("menu", "rank_now_my_rank2"), detailData.OWN_RANKING.ranking);
				}
			}
			else if (myGroupData.IS_GROUP_RANK_UNLOCKED && 0 < myGroupData.OWN_RANKING.ranking)
			{
				ranking.text = string.Format(message.Get("menu", "rank_now_my_rank2"), myGroupData.OWN_RANKING.ranking);
			}
			else if (myGroupData.IS_GROUP_ENTRY)
			{
				ranking.text = message.Get("menu", "rank_now_my_group_rank");
			}
			else
			{
				ranking.text = message.Get("menu", "not_joined");
			}


		}

		void CallbackRewardChange(bool isOverall)
		{
			// Ignored during a screen transition or when the tapped tab is already shown, so
			// repeated taps play no sound and do not rebuild.
			if (Menu.MenuSubRoot.IsMoveMenu() || m_isOverall == isOverall) return;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

			m_isOverall = isOverall;
			m_toggle.booleanValue = m_isOverall;

			SetNowRanking();
			// Scroll position and controller are reset before rebuilding so the new tab's rows
			// start from the top.
			scrollview.ResetPosition();
			if (m_scrollView != null)
			{
				m_scrollView.Initialize();
			}
			CreateList();
		}

		public void CallbackOverall()
		{
			CallbackRewardChange(true);
		}
		public void CallbackGroup()
		{
			CallbackRewardChange(false);
		}

		void Update()
		{
		}

		/**
		* @brief 表示リスト構築
		*/
		private void CreateList()
		{
			if (scrollview == null)
			{
				return;
			}

			// Rows are grouped: entry rewards (start and end both at most zero) form the first
			// row, then rewards sharing a ranking_start in order of first appearance; e.g. starts
			// 1,1,2,0,0 give rows [0,0],[1,1],[2].
			var targetList = m_isOverall ? detailData.STAGE_PRIZE_LIST : myGroupData.STAGE_PRIZE_LIST;

			var editedRewardList = new List<List<SCAPI_SpecialRankingStageDetail.StagePrizeList>>();
			// Working on a copy keeps the RemoveAll calls below from emptying the server data,
			// which later tab switches reuse.
			var rewardList = new List<SCAPI_SpecialRankingStageDetail.StagePrizeList>(targetList);

			if (rewardList.Count <= 0)
			{
				return;
			}


			var entryList = rewardList.Where(item => item.ranking_end <= 0 && item.ranking_start <= 0).ToList();

			rewardList.RemoveAll(entryList.Contains);

			if(0 < entryList.Count)
			{
				//リストに報酬情報追加
				editedRewardList.Add(entryList);
			}

			while (true)
			{
				if (rewardList.Count <= 0)
				{
					break;
				}

				//先頭のデータ取得
				var fitstData = rewardList.First();
				//開始順位が同じ物を全部取得
				var findedList = rewardList.Where(item => fitstData.ranking_start == item.ranking_start).ToList();
				rewardList.RemoveAll(findedList.Contains);
				//リストに報酬情報追加
				editedRewardList.Add(findedList);
			}


			if (m_scrollView == null)
			{
				m_scrollView = scrollview.GetComponent<ScrollViewController>();
			}

			// Captured by the row callback and accumulated across calls, so each row is placed
			// directly below the one created before it.
			float offsetY = 0f;
			var message = MessageData.Instance;

			m_scrollView.CreateListStart(listItemContainer.gameObject, editedRewardList.Count,
				(present, index) =>
			{
				// _itemCount is the row's reward count minus one and selects both the prefab and
				// its height offset.
				var _data = editedRewardList[index];

				//セットしていいかチェック
				//アイテム設定数算出
				int _itemCount = _data.Count - 1;
				//アイテム設定数が0未満もしくは最大を超えている
				if (_itemCount < 0)
				{
					Debug.LogError(message.Get("error", "ranking_reward_01"));
					return null;
				}

				if (_itemCount >= MAX_REWARD_COUNT)
				{
					var data = _data.First();
					Debug.LogError(string.Format(message.Get("error", "ranking_reward_02"), data.ranking_start, data.ranking_end, _itemCount));
					return null;
				}


				//アイテムの表示
				GameObject item = NGUITools.AddChild(listItemContainer.gameObject, prefabListItem[_itemCount]);
				// Example: the first row sits at 0; with two rewards it adds -164, so the next row
				// is placed at -164.
				item.transform.localPosition = new Vector3(0.0f, LIST_START_POS_Y + offsetY, 0.0f);
				//位置ずらし用
				float valOfset = rewardPrefabOffsets[_itemCount];
				offsetY += valOfset;

				// ランキング段位表示
				var rewardData = _data.First();
				//ランキング表示 0以降ならランキング表示
				int spriteNum = 0 < rewardData.ranking_end && rewardData.ranking_start < 4 ? rewardData.ranking_start : 4;
				MenuUtil.Active(item, "base/crown", true);
				//背景
				MenuUtil.SpriteName(item, "base", string.Format("ranking_plate_l_{0:D2}", spriteNum));
				//冠
				MenuUtil.SpriteName(item, "base/crown", GetCrownSpriteName(spriteNum));

				string rankTxt = string.Empty;

				// Entry rows (end at most zero) get the participation label, single ranks one
				// number, anything else a "start to end" range.
				if (rewardData.ranking_end <= 0)
				{
					//参加賞
					rankTxt = message.Get("menu", "ranking_entry_reward_name");
				}
				else if (rewardData.ranking_start ==rewardData.ranking_end)
				{
					//xxxxxx位
					rankTxt = string.Format(message.Get("menu", "rank_rank"), rewardData.ranking_start);
				}
				else
				{
					rankTxt = string.Format(message.Get("menu", "rank_to_rank_h_unit"), rewardData.ranking_start, rewardData.ranking_end);
				}

				//順位
				MenuUtil.LabelText(item, "base/ranking_value", rankTxt,false);

				// 報酬表示
				for (int i = 0; i < _data.Count; i++)
				{
					var rewardItem = _data[i];

					int iconId = rewardItem.reward_item_icon;
					// Slot paths are one-based: the first reward in a row goes to get_01.
					string pathText = string.Format("item_list/get_{0:D2}", i + 1);

					// キャラアイコンチェック
					if (rewardItem.reward_category == 4)
					{
						// 顔アイコン表示
						MenuUtil.Active(item, pathText + "/faceicon_pos", true);

						DiversData.DiverData _diver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[rewardItem.reward_item_id];

						Transform trans = item.transform.Find(pathText + "/faceicon_pos");
						//顔アイコンの親
						GameObject obj = trans.gameObject;

						GameObject faceicon = NGUITools.AddChild(obj, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
						if (faceicon != null)
						{
							//顔アイコン
							MenuUtil.TextureASync(faceicon, "faceicon", "chF_" + string.Format("{0:D4}", _diver.image_id), null, ".png");

							//タイプ
							MenuUtil.SpriteName(faceicon, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)_diver.attribution));
							//属性枠
							MenuUtil.SpriteName(faceicon, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)_diver.attribution));
							//レアリティ枠普通S以上
							MenuUtil.SpriteName(faceicon, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(_diver.rarity));
						}
					}

					// 人材アイコンチェック
					else if (rewardItem.reward_category == 6)
					{
						// 顔アイコン表示
						MenuUtil.Active(item, pathText + "/faceicon_pos", true);

						Transform trans = item.transform.Find(pathText + "/faceicon_pos");
						//顔アイコンの親
						GameObject obj = trans.gameObject;

						GameObject faceicon = NGUITools.AddChild(obj, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
						if (faceicon != null)
						{
							FaceIconSimpleObject faceiconObj = faceicon.GetComponent<FaceIconSimpleObject>();
							faceiconObj.MakeCSItem(rewardItem.reward_item_id);
						}
					}
					else
					{
						// アイコンを設定する
						MenuUtil.SetItemIcon(item, pathText, SaveData.GetIconSpriteName(rewardItem.reward_item_icon), SaveData.GetIconFrameSpriteName(iconId), SaveData.GetIconBGSpriteName(iconId),
							SaveData.GetIconSpriteColor(iconId), -1, 64);
						MenuUtil.Active(item, pathText + "/faceicon_pos", false);
					}


					// アイテム名
					MenuUtil.LabelText(item, pathText + "/txt", rewardItem.subject, false);
				}

				// Height follows the accumulated offset, so the scrollable area grows with each
				// created row; width stays at 600.
				listItemContainer.SetDimensions(600, (int)Mathf.Abs(offsetY));
				scrollview.UpdateScrollbars(true);

				return item;
			},null);

			scrollview.ResetPosition();

		}

		/// <summary>
		/// Only ranks 1, 2 and 3 have a crown sprite; any other value returns null.
		/// </summary>
		private string GetCrownSpriteName(int ranking)
		{
			switch (ranking)
			{
				case 1:
					return "ranking_crown_gold";
				case 2:
					return "ranking_crown_silver";
				case 3:
					return "ranking_crown_copper";
				default:
					return null;
			}
		}

		/**
		* @brief 各種イベント設定
		*/
		private void SetEvents()
		{
			// 戻る
			SetBackButtonEvent();
		}

		/**
		* @brief 「戻る」ボタン遷移設定
		*/
		protected virtual void SetBackButtonEvent()
		{
			// Sends back the same cached stack, past flag, group data and group flag so the detail
			// screen can be rebuilt without new requests.
			buttonBack.callBack = (int buttonID, int _) => {
				if (Menu.MenuSubRoot.IsMoveMenu()) return;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				var parameter = new Dictionary<string, object>
				{
					{ "CahcedDataStack", cachedData },
					{ "IsPast", GetParameter<bool>("IsPast") },
					{ GROUP_RANKING_DETAIL,myGroupData},
					{ RANKING_TYPE,group_flag}, 
				};

				ChangeScreen(SUB_MENU.MENU_SPECIAL_RANKING_DETAIL, parameter, false);

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
			};

			buttonBack.enableBack();
		}

		/**
		* @brief パラメータ取得
		*/
		private void GetParameters()
		{
			// Peek leaves the stack untouched, so the stack passed back on exit still holds this
			// detail data.
			cachedData = GetParameter<Stack<object>>("CahcedDataStack");

			if (cachedData != null && cachedData.Count > 0)
			{
				detailData = (SCAPI_SpecialRankingStageDetail.RankingList)cachedData.Peek();
			}

			myGroupData = GetParameter<SCAPI_SpecialRankingStageDetail.RankingList>(GROUP_RANKING_DETAIL);
			group_flag = GetParameter<int>(RANKING_TYPE);

			if (detailData != null)
			{
				// These two values identify the ranking run in the reward request.
				rankingMasterID = detailData.RANKING_STAGE_DATA.ranking_master_id;
				rankingNumber = detailData.RANKING_STAGE_DATA.ranking_number;
			}

		}

		/**
		* @brief ランキング報酬詳細情報取得
		*/
		private void CallRankingRewardAPI()
		{
			// Prizes already loaded for the overall list mean no request is sent.
			if(0<detailData.STAGE_PRIZE_LIST.Count)
			{
				return;
			}
			RankingDetailAPI = ServerClient.Instance.APIs[ServerClient.SEQ.SPECIAL_RANKING_REWARD];
			//成功時コールバック解除
			RankingDetailAPI.OnSuccess = null;
			//報酬情報リクエスト
			ServerClient.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_REWARD, rankingMasterID, rankingNumber, -1);

			RankingDetailAPI.OnSuccess = () =>
			{
				var data = SCAPI_SpecialRankingStageReward.Data.Clone();

				// One response fills both lists; the group list is set only when group data
				// exists, then the rows are rebuilt for whichever tab is shown.
				detailData.STAGE_PRIZE_LIST = data.PRIZE_LIST_ALL;

				if (myGroupData != null)
				{
					myGroupData.STAGE_PRIZE_LIST = data.PRIZE_LIST_GROUP;
				}

				CreateList();
			};
		}

	}
}
