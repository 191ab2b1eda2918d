/*
 * Each result panel waits until the server client is idle, shows its numbers once, and on btn_next
 * asks the static NextTab for the next panel whose condition in Applies holds, or changes the
 * scene to MpMenu when none is left; bShow and bNext keep the show and the advance to one time
 * each per panel.
 */
using UnityEngine;

namespace GameResult
{
	/// <summary>
	/// ResultRoot のパネル (result_report から result_luck_gift まで) の共通部分.
	/// 結果 (GAME_RESULT) が届いてから数字を出し, btn_next で出すべき次のパネルへ,
	/// 最後のパネルのあとは SetBackMenu が決めた画面 (toMenuScreen) の MpMenu へ戻る.
	/// </summary>
	public abstract class ResultPanel : MonoBehaviour
	{
		public const int TAB_MAX = 8;

		protected bool bShow;
		bool bNext;

		protected virtual void Start()
		{
			Button("btn_next", OnClickNext);
		}

		protected virtual void Update()
		{
			// MpResult は結果の送信と同時に開くので, 返信を待ってから表示する
			if (!bShow && !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				// bShow is set before Show, so Show runs once even if a later frame finds the
				// client idle again.
				bShow = true;
				Show();
			}
		}

		/// <summary>
		/// パネルの数字を出す
		/// </summary>
		protected abstract void Show();

		protected void Button(string path, ButtonObject.callbackButton callBack)
		{
			transform.Find(path).GetComponent<ButtonObject>().callBack = callBack;
		}

		protected virtual void OnClickNext(int idx, int param)
		{
			Next();
		}

		/// <summary>
		/// 次のパネルへ. パネルの入れ替え中と表示前は受け付けない
		/// </summary>
		protected void Next()
		{
			// bNext never resets, so a panel advances at most once; clicks before Show or during a
			// panel move are dropped.
			if (!bShow || bNext || ResultRoot.Instance.IsMoveResult())
			{
				return;
			}
			bNext = true;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			int tab = NextTab(ResultRoot.Instance.Tab);
			if (tab >= 0)
			{
				ResultRoot.Instance.ChangeResult(tab);
			}
			else
			{
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpMenu");
			}
		}

		/// <summary>
		/// tab のあとで出すべきパネル. 無ければ -1
		/// </summary>
		public static int NextTab(int tab)
		{
			// The scan starts after the current tab and includes TAB_MAX. For example, from tab 1
			// with no helper and no box 10 dropped, tabs 2 and 3 fail and tab 4 is returned if
			// DROP_DIVER_LIST has entries.
			for (int i = tab + 1; i <= TAB_MAX; i++)
			{
				if (Applies(i))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// パネルを出すか
		/// </summary>
		public static bool Applies(int tab)
		{
			GlobalParamObject global = SingletonMonoBehaviour<GlobalParamObject>.Instance;
			switch (tab)
			{
			case 0:		// 報告
			case 1:		// ダイバーのレベル
				return true;
			case 2:		// 助っ人へのフレンド申請
				return ResultFriendDemand.Helper() != null;
			case 3:		// 女神のかけら
				return global.dropBoxs.Contains(10);
			case 4:		// 宝箱
				return SCAPI_GameResult.Data.DROP_DIVER_LIST != null && SCAPI_GameResult.Data.DROP_DIVER_LIST.Count > 0;
			case 5:		// 初めて入手したダイバー
				return ResultGetDiver.NewDivers().Count > 0;
			case 6:		// 宝箱コンプリート
				return ResultComplete.IsComplete();
			case 7:		// スコア
				return global.isScoreOn || global.SpecialStageType == (int)StageType.Ranking;
			case 8:		// ラッキーギフト
				return SCAPI_GameResult.Data.LUCKY_REWARD != null;
			}
			// Any tab outside 0 to 8 is never shown.
			return false;
		}

		/// <summary>
		/// ダイバーの名前
		/// </summary>
		protected static string DiverName(int diverID)
		{
			DiversData.DiverData data;
			// An unknown diver id gives an empty name.
			return SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.TryGetValue(diverID, out data) ? data.name : string.Empty;
		}
	}
}
