/*
 * Asks whether to send a friend request to the helper from the battle. The panel moves on only
 * after the server is no longer busy with the request.
 */
namespace GameResult
{
	/// <summary>
	/// result_friend_demand: フレンドでない助っ人 (guest) にフレンド申請するか聞く.
	/// btn_yes で申請 (FRIEND_REQUEST) し, 返信が来たら次へ. btn_no はそのまま次へ.
	/// </summary>
	public class ResultFriendDemand : ResultPanel
	{
		/// <summary>
		/// Set when the request is sent. It blocks another yes press, and Update polls it until
		/// ServerClient is idle, then calls Next.
		/// </summary>
		bool bRequest;

		/// <summary>
		/// バトルに連れて行ったフレンドでない助っ人. 居なければ null
		/// </summary>
		public static SaveData.FriendInfo Helper()
		{
			SaveData.FriendInfo friend = SaveData.GetCooperatorIndex(SingletonMonoBehaviour<GlobalParamObject>.Instance.friendIndex);
			// Only a cooperator of Type "guest" counts. Any other type gives null.
			return (friend != null && friend.Type == "guest") ? friend : null;
		}

		protected override void Start()
		{
			Button("btn_yes", OnClickYes);
			Button("btn_no", OnClickNext);
		}

		protected override void Show()
		{
			// Helper() must return a helper here, since its fields are read without a check.
			SaveData.FriendInfo helper = Helper();
			MenuUtil.LabelText(gameObject, "user_name", helper.UserName);
			MenuUtil.LabelText(gameObject, "rank_value", helper.Rank.ToString());
			MenuUtil.LabelText(gameObject, "diver_name", DiverName(helper.DiverID));
		}

		protected override void Update()
		{
			base.Update();
			if (bRequest && !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				bRequest = false;
				Next();
			}
		}

		void OnClickYes(int idx, int param)
		{
			// Presses are ignored while the panel is hidden, a request is pending, or ResultRoot
			// is moving between panels.
			if (!bShow || bRequest || ResultRoot.Instance.IsMoveResult())
			{
				return;
			}
			bRequest = true;
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_REQUEST, Helper().UserID);
		}
	}
}
