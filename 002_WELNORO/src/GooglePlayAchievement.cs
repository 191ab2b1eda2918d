using UnityEngine;

/// <summary>
/// Google Play の実績. Android 端末で Google Play Games にサインインしている時だけ働く.
/// Google Play Games のプラグインはこのビルドにないので, サインインは成立せず,
/// 実績の一覧表示と更新は何もしない.
/// </summary>
public class GooglePlayAchievement
{
	private bool bAuthenticated = false;
	private bool bBusy = false;

	public void Start()
	{
		// サインインは Android 端末でのみ試みる (プラグインがなければ成立しない)
		bAuthenticated = false;
		bBusy = false;
	}

	/// <summary>
	/// 一覧表示やサインインの途中なら true.
	/// </summary>
	public bool Update()
	{
		return bBusy;
	}

	public void ShowAchievementList()
	{
		if (!bAuthenticated)
		{
			Debug.Log("GooglePlayAchievement: not signed in");
		}
	}

	public void CheckAchievement()
	{
		if (!bAuthenticated)
		{
			return;
		}
	}
}
