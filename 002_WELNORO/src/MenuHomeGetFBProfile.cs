/// <summary>
/// ホーム起動時の Facebook プロフィール取得. Facebook にログインしていて自分のプロフィールを
/// まだ持っていない時だけ取りに行き, 返るまで Busy. 持ち主が毎フレーム Update を呼ぶ.
/// </summary>
public class MenuHomeGetFBProfile
{
	enum Sequence
	{
		PREPARE,
		EXECUTION,
		COMPLETE,
	};

	private Sequence Seq;
	private bool bBusy;

	public MenuHomeGetFBProfile()
	{
		Seq = Sequence.PREPARE;
		bBusy = true;
	}

	public void Update()
	{
		MenuFacebookAPI fb = SingletonMonoBehaviour<MenuFacebookAPI>.Instance;
		switch (Seq)
		{
		case Sequence.PREPARE:
			// Skips the request when the API object is missing, the user is not logged in, or the
			// profile is already held; busy then clears on the following Update.
			if (fb == null || !fb.IsLogin() || fb.myFBProfile != null)
			{
				Seq = Sequence.COMPLETE;
				break;
			}
			fb.Request((int)MenuFacebookAPI.FB_SEQ.GET_MY_PROFILE);
			Seq = Sequence.EXECUTION;
			break;

		case Sequence.EXECUTION:
			// Completes whether or not the request succeeded.
			if (!fb.IsBusy())
			{
				Seq = Sequence.COMPLETE;
			}
			break;

		case Sequence.COMPLETE:
			bBusy = false;
			break;
		}
	}

	public bool IsBusy()
	{
		return bBusy;
	}
}
