/*
 * Fills the widgets of one ranking stage banner. It loads the banner texture by URL, picks the
 * ranking-type icon sprite, formats the AP cost and the remaining time, and toggles text rows. It
 * also sets the conditions button callback and shows a key-lock overlay tinted from the item list.
 * Each public method sets its own widgets independently of the others. Each Add…Icon call adds a
 * new child icon to iconArea and lays the grid out again, and nothing here removes the icons, so
 * repeated calls accumulate them.
 */
using System;
using System.Linq;
using UnityEngine;

namespace MenuSpecialRanking {
	/// <summary>
	/// ランキングステージバナー表示
	/// </summary>
	public class RankingStageBanner : MonoBehaviour {
		/// <summary>
		/// バナーテクスチャ
		/// </summary>
		[SerializeField]
		private GameObject banner;
		/// <summary>
		/// ランキング種別アイコン
		/// </summary>
		[SerializeField]
		private GameObject rankingTyepIcon;
		/// <summary>
		/// 残り時間
		/// </summary>
		[SerializeField]
		private GameObject remainingTime;
		/// <summary>
		/// AP使用数
		/// </summary>
		[SerializeField]
		private GameObject apCost;
		/// <summary>
		/// 通常ステージのときタイムアタック表示
		/// </summary>
		[SerializeField]
		private GameObject noContinue;
		/// <summary>
		/// 達成条件ボタンオブジェクト
		/// </summary>
		[SerializeField]
		private ButtonObject buttonConditions;
		/// <summary>
		/// アイコン領域
		/// </summary>
		[SerializeField]
		private UIGrid iconArea;
		/// <summary>
		/// AP消費アイテム
		/// </summary>
		[SerializeField]
		private GameObject prefabAPDown;
		/// <summary>
		/// コイン増加アイテム
		/// </summary>
		[SerializeField]
		private GameObject prefabCoinUp;
		/// <summary>
		/// 経験値増加アイテム
		/// </summary>
		[SerializeField]
		private GameObject prefabExpUp;
		/// <summary>
		/// 報酬増加アイテム
		/// </summary>
		[SerializeField]
		private GameObject prefabRewardUp;
		/// <summary>
		/// ドロップ増加アイテム
		/// </summary>
		[SerializeField]
		private GameObject prefabDropUp;
        /// <summary>
        /// 銀の鍵
        /// </summary>
        [SerializeField]
        private GameObject KeyLockObj;
        [SerializeField]
        private UIWidget KeyLockIconWidget;

        /// <summary>
        /// バナーテクスチャ設定
        /// </summary>
        /// <param name="url">バナー画像のURL</param>
        public void SetBannerImage(String url) {
			// A null or empty URL leaves the current banner texture untouched.
			if (!String.IsNullOrEmpty(url)) {
				SingletonMonoBehaviour<WebFileManager>.Instance.Texture(banner, null, url, WebFileManager.TYPE.BANNER);
			}
		}
		/// <summary>
		/// ランキング種別アイコン設定
		/// </summary>
		/// <param name="rankingType">２：エレメント</param>
		/// <param name="attribute">指定エレメント</param>
		public void SetRankingTypeIcon(int rankingType, int attribute = 0) {
			// Type 1 yields "atb_icon_128_e". Type 2 appends the suffix of the element mapped from
			// attribute. Any other type leaves imageName empty, giving "atb_icon_128_".
			String imageName = String.Empty;
			switch (rankingType)
			{
			case 1: imageName = "e"; break;
			case 2:
				// When the caller omits attribute it defaults to 0 and is still passed to
				// ElementUtil.Element.
				ELEMENT element = ElementUtil.Element (attribute);
				imageName = ElementUtil.Suffix (element);
				break;
			default: break;
			}
			String targetName = String.Format("atb_icon_128_{0}", imageName);
			MenuUtil.SpriteName(rankingTyepIcon, null, targetName);
		}
		/// <summary>
		/// AP使用数設定
		/// </summary>
		/// <param name="cost">AP消費数</param>
		public void SetAP(int cost) {
			// The "ss_cost_ap" message is fetched on every call and used as a format template with
			// the cost in place {0}.
			String message = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_cost_ap");
			MenuUtil.LabelText(apCost, null, String.Format(message, cost), false);
		}

		/// <summary>
		/// 残り時間設定
		/// </summary>
		/// <param name="ranking_end_at">ランキング終了時刻</param>
		public void SetRemainingTime(long ranking_end_at) {
			// When the end time has passed, the label is hidden instead of being updated.
			// Otherwise it shows the end-time string from ServerClient.
			if (SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(ranking_end_at)) {
				MenuUtil.Active(remainingTime, null, false);//制限時間を表示させない
			}
			else {
				String endTimeString = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeString(ranking_end_at);
				MenuUtil.LabelText(remainingTime, null, endTimeString, false);
			}
		}
		/// <summary>
		/// リトライ有無
		/// </summary>
		/// <param name="isActive">trueでテキストを表示する。</param>
		public void TextNoContinueActive(bool isActive){
			noContinue.SetActive (isActive);
		}
		/// <summary>
		/// AP使用数表示有無
		/// </summary>
		/// <param name="isActive">trueでAP使用数項目を表示する。</param>
		public void TextApCostActive(bool isActive){
			// Toggling the label's parent hides or shows its whole row, not just the text.
			apCost.transform.parent.gameObject.SetActive (isActive);
		}
		/// <summary>
		/// 残り時間表示有無
		/// </summary>
		/// <param name="isActive">trueで残り時間項目を表示する。</param>
		public void TextReminingTimeActive(bool isActive){
			// As with the AP row, the parent of the remaining-time label is toggled.
			remainingTime.transform.parent.gameObject.SetActive (isActive);
		}
		/// <summary>
		/// 達成条件ボタンイベント設定
		/// </summary>
		/// <param name="action">指定されたアクション</param>
		public void SetConditionsButtonEvent(Action action) {
			// Both button arguments are ignored, and each press runs the given action through
			// Exec.
			this.buttonConditions.callBack = (index, __) => {
				action.Exec();
			};
		}

		/// <summary>
		/// アイコン追加
		/// </summary>
		/// <param name="icon">アイコン</param>
		/// <returns>アイコンオブジェクト</returns>
		private GameObject AddIcon(GameObject icon) {
			// The prefab instance is parented under the grid. Reposition runs after each addition,
			// so the layout includes the new icon immediately.
			GameObject iconObject = NGUITools.AddChild(this.iconArea.gameObject, icon);
			iconObject.transform.localRotation = new Quaternion(0f, 180f, 0f, 0f);
			this.iconArea.Reposition();

			return iconObject;
		}
		/// <summary>
		/// AP使用アイテムを追加
		/// </summary>
		/// <param name="number">数値</param>
		public void AddApDownIcon(int number) {
			GameObject iconObject = AddIcon(prefabAPDown);
			String message = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "percent");
			// The "percent" message serves as a format template with number filling {0}.
			MenuUtil.LabelText(iconObject, "value", String.Format(message, number), false);
		}
		/// <summary>
		/// コイン増加アイテムを追加
		/// </summary>
		/// <param name="number">倍数</param>
		public void AddCoinUpIcon(int number) {
			GameObject iconObject = AddIcon(prefabCoinUp);
			// The "scale" message formats the multiplier. The same key is used for the experience
			// icon below.
			String message = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "scale");
			MenuUtil.LabelText(iconObject, "value", String.Format(message, number), false);
		}
		/// <summary>
		/// 経験値増加アイテムを追加
		/// </summary>
		/// <param name="number">倍数</param>
		public void AddExpUpIcon(int number) {
			GameObject iconObject = AddIcon(prefabExpUp);
			String message = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "scale");
			MenuUtil.LabelText(iconObject, "value", String.Format(message, number), false);
		}
		/// <summary>
		/// 報酬増加アイテムを追加
		/// </summary>
		/// <param name="up">アイコンの分数</param>
		public void AddRewardUpIcon(int up) {
			GameObject iconObject = AddIcon(prefabRewardUp);
			// A value of 1 shows only arrow_01 and a value of 2 shows only arrow_02. Any other
			// value hides both arrows.
			MenuUtil.Active(iconObject, "arrow_01", up == 1);
			MenuUtil.Active(iconObject, "arrow_02", up == 2);
		}
		/// <summary>
		/// ドロップ増加アイテムを追加
		/// </summary>
		/// <param name="up">アイコンの分数</param>
		public void AddDropUpIcon(int up) {
			GameObject iconObject = AddIcon(prefabDropUp);
			MenuUtil.Active(iconObject, "arrow_01", up == 1);
			MenuUtil.Active(iconObject, "arrow_02", up == 2);
        }

        /// <summary>
        /// 銀の交換品ロック設定
        /// </summary>
        /// <param name="LockActive">ロックの有効性</param>
        /// <param name="KeyItemId">指定するITEM_ID</param>
        public void SetKeyLock(bool LockActive, int KeyItemId) {
            // The overlay's visibility follows LockActive on every call. The tint changes only
            // when locking and an item with KeyItemId exists; otherwise the previous color stays.
            KeyLockObj.SetActive(LockActive);
            if (LockActive) {
                // Scans the game item data for the first item whose id equals KeyItemId, giving
                // null when none matches.
                SCAPI_ItemList.ITEM foundItem = SCAPI_ItemList.Data.GAME_DATA.gameDataItem.FirstOrDefault(o => o.id == KeyItemId);
                if (foundItem != null) {
                    KeyLockIconWidget.color = SaveData.GetIconSpriteColor(foundItem.item_icon);
                }
            }
        }
    }
}
