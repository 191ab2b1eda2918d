/*
 * Builds the ranking-stage list screen once the stage list request succeeds. Start wires the back
 * and recollection buttons, registers a one-shot success handler on the list API and sends the
 * request; CreateList then lays out one banner per stage, masters first and minors after, each
 * opening that stage's detail screen with its master id, number and group flag. Every button
 * ignores taps during a menu transition.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MenuSpecialRanking
{
	/// <summary>
	/// ランキングステージ一覧 (SUB_MENU 56, ranking_root). 開催中のステージ (マスターズ, マイナーの順) の
	/// バナーを並べ, タップでそのステージの詳細 (57) へ. 過去ランキング (59) と会話劇 (71) へのボタン,
	/// 戻るで特別作戦 (53) へ.
	/// </summary>
	public class RankingRoot : MenuSpecialRankingBase
	{
		private const float BANNER_HEIGHT = 200f;

		[SerializeField]
		private UIScrollView scrollview;
		[SerializeField]
		private GameObject prefabBanner;
		[SerializeField]
		private ButtonObject buttonPastRanking;
		[SerializeField]
		private ButtonObject buttonRecollection;

		private void Start()
		{
			buttonBack.callBack = (_, __) => {
				if (Menu.MenuSubRoot.IsMoveMenu()) { return; }
				// 特別作戦はトップから開く
				SingletonMonoBehaviour<GlobalParamObject>.Instance.ClearStageInfo();
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", SoundData.SE_ID.CLOSE);
				ChangeScreen(SUB_MENU.MENU_SPECIAL_ROOT);
			};
			buttonBack.enableBack();
			buttonRecollection.callBack = (_, __) => {
				if (Menu.MenuSubRoot.IsMoveMenu()) { return; }
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				ChangeScreen(SUB_MENU.MENU_SPECIAL_RANKING_RECOLLECTION);
			};

			SCAPI_Base api = SingletonMonoBehaviour<ServerClient>.Instance.APIs[ServerClient.SEQ.SPECIAL_RANKING_LIST];
			api.OnSuccess = () => {
				// Clearing the handler first keeps later requests of the same API from building
				// this list again.
				api.OnSuccess = null;
				CreateList();
			};
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_RANKING_LIST);
			SetBackgroundAspect();
		}

		private void CreateList()
		{
			SCAPI_SpecialRankingStageList.RankingList data = SCAPI_SpecialRankingStageList.Data;
			List<SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList> stages = new List<SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList>(data.RANKING_STAGE_MASTERS_LIST_DATA);
			stages.AddRange(data.RANKING_STAGE_MINOR_LIST_DATA);
			for (int i = 0; i < stages.Count; i++)
			{
				SCAPI_SpecialRankingStageBase.SpecialRankingMasterDataList stage = stages[i];
				GameObject obj = NGUITools.AddChild(scrollview.gameObject, prefabBanner);
				// Banners stack downward 200 units apart; the third (i = 2) sits at y = -400.
				obj.transform.localPosition = new Vector3(0f, -BANNER_HEIGHT * i, 0f);
				RankingStageBanner banner = obj.GetComponent<RankingStageBanner>();
				banner.SetBannerImage(stage.banner_url);
				banner.SetRankingTypeIcon(stage.ranking_type, stage.ranking_type_attribution);
				banner.SetRemainingTime(stage.ranking_end_at);
				banner.SetAP(stage.use_ap);
				banner.TextNoContinueActive(stage.continue_flag > 0);
				banner.SetKeyLock(stage.unlock_key_flag == 1, stage.unlock_key_id);
				// stage is declared inside the loop, so each banner's callback keeps its own
				// stage.
				obj.GetComponent<ButtonObject>().callBack = (_, __) => {
					if (Menu.MenuSubRoot.IsMoveMenu()) { return; }
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					ChangeScreen(SUB_MENU.MENU_SPECIAL_RANKING_DETAIL, new Dictionary<string, object> {
						{ "RankingMasterID", stage.ranking_master_id },
						{ "RankingNumber", stage.ranking_number },
						{ RANKING_TYPE, stage.group_flag },
					});
				};
			}
			// 過去ランキングは先頭 (マスターズ) のステージの過去開催分
			buttonPastRanking.gameObject.SetActive(0 < stages.Count);
			// Shown only when stages exist; it uses the first combined entry, which is a masters
			// stage whenever any exist.
			buttonPastRanking.callBack = (_, __) => {
				if (Menu.MenuSubRoot.IsMoveMenu()) { return; }
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				ChangeScreen(SUB_MENU.MENU_SPECIAL_PAST_RANKING, new Dictionary<string, object> { { "RankingMasterID", stages[0].ranking_master_id } });
			};
			scrollview.ResetPosition();
		}
	}
}
