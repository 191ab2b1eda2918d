/*
 * Builds the recollection menu. Start loads two button prefabs and places an opening button at the
 * origin, followed by one story button per grade, spaced downwards. Grades up to the highest one
 * reached replay the "ranking_grade_up" event for that grade. Higher grades are dimmed, framed,
 * titled as unknown and only play the NG sound. The back button returns to the ranking root
 * screen.
 */
using UnityEngine;

namespace MenuSpecialRanking
{
	public class RankingRecollection : MenuSpecialRankingBase
	{
		public const int GRADE_START_NO = 1;
		/// <summary>
		/// The loop runs i from 1 while below this value, so grades 1 to 18 get buttons.
		/// </summary>
		public const int GRADE_END_NUM  = 19;

		[SerializeField]
		private GameObject m_scrollObject;
		[SerializeField]
		private UIScrollView m_scrollView;
		[SerializeField]
		private UIWidget m_buttonWidget;

		// ボタン
		private GameObject m_openingButton;
		private GameObject m_sroryButton;

		private void Start()
		{
			// ボタンオブジェクトを取得しておく
			this.m_openingButton = Resources.Load("menu/menu_special_ranking/list_recollection_opening") as GameObject;
			this.m_sroryButton   = Resources.Load("menu/menu_special_ranking/list_recollection_story")   as GameObject;

			// 戻るボタンでランキングTOPに戻る
			this.buttonBack.callBack = (int dummy, int _dummy) =>
			{
				// ChangeScreen is called before the sound and before re-enabling back.
				ChangeScreen(SUB_MENU.MENU_SPECIAL_RANKING_ROOT, null, false);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				buttonBack.enableBack();
			};

			// 入門編ボタンを生成
			GameObject obj = NGUITools.AddChild(this.m_scrollObject, this.m_openingButton);
			obj.transform.localPosition = new Vector3(0,0,0);
			RankingRecollectionParts script = obj.GetComponent<RankingRecollectionParts>();
			if (script.m_button != null) {
				script.m_button.callBack = (int _dummy1, int _dummy2) =>
				{
					// The recollection flag is set before the event starts.
					SingletonMonoBehaviour<GlobalParamObject>.Instance.isEventRecollectionFlag = true;
					SingletonMonoBehaviour<EventManager>.Instance.Start("ranking", 1, 0, 0, true);

					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				};
			}

			// 各階級ボタンを生成する
			MessageData msg = SingletonMonoBehaviour<MessageData>.Instance;

			// 変更前の階級
			SCAPI_GameResult._CURRENT_SEASON_GRADE_CHANGE_DATA grade_change = SCAPI_GameResult.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
			// gradeLevelAfter is read from the current season's grade change data, or 0 when there
			// is none.
			int glv_before = (grade_change != null) ? grade_change.gradeLevelAfter : 0;

			// 達成済みの階級を取得
			int glv_highest = Mathf.Max(SCAPI_UserProfile.GetHighestGradeLevelAllOfSeason(), glv_before);

			// とりあえず全て入れ込む
			for(int i = 1; i < GRADE_END_NUM; ++i)
			{
				obj = NGUITools.AddChild(m_scrollObject, m_sroryButton);
				// Each button steps down by its widget height plus 20, offset by 10. For a height
				// of 100, grade 1 sits at y -130 and grade 2 at -250.
				obj.transform.localPosition = new Vector3(50, i * (-m_buttonWidget.localSize.y - 20) - 10, 0);
				script = obj.GetComponent<RankingRecollectionParts>();

				// 文字列からマスクへ
				script.m_symbol.spriteName = string.Format ("grade_{0:D2}", i);

				// ボタンイベント
				bool enable = true;
				// When a prefab has no button, enable stays true, so the real title is still
				// shown.
				if(script.m_button != null)
				{
					if(i <= glv_highest)
					{
						// i is copied into level so each callback starts its own grade rather than
						// the loop's final value.
						int level = i;
						script.m_button.callBack = (int _dummy1, int _dummy2) =>
						{
							SingletonMonoBehaviour<GlobalParamObject>.Instance.isEventRecollectionFlag = true;
							SingletonMonoBehaviour<EventManager>.Instance.Start("ranking_grade_up", level, 0, 0, true);

							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
						};
						enable = true;
					}
					else
					{
						script.m_button.callBack = (int _dummy1, int _dummy2) =>
						{
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
						};

						for(int j = 0; j < script.m_sprites.Length; ++j)
						{
							// Locked buttons turn every sprite grey, except index 2, which gets
							// its own dark colour.
							script.m_sprites[j].color = (j != 2) ? new Color(0.3f, 0.3f, 0.3f) : new Color(0.09019608f, 0.06666667f, 0.1764706f);
						}
						
						script.m_frame.SetActive(true);
						enable = false;
					}
				}

				// タイトル
				if(script.m_title != null)
				{
					if(enable) {
						script.m_title.text = msg.Get("menu", string.Format("ranking_recollection_title_{0}", i));
					} else {
						// Locked grades hide the title, but the description below is filled in
						// either way.
						script.m_title.text = msg.Get("menu", "ranking_recollection_title_unknown");
					}
				}

				// 説明
				if(script.m_description != null)
				{
					script.m_description.text = msg.Get("menu", string.Format("ranking_recollection_description_{0}", i));
				}
			}

			// SetBackgroundAspect comes from MenuSpecialRankingBase and runs once all buttons
			// exist.
			this.SetBackgroundAspect();

			// スクロールバー位置を一番上にセット
			m_scrollView.ResetPosition();
		}
	}
}
