/*
 * Lists the home-screen banners live at the current server time and reports busy until their
 * images finish downloading. The owner calls Update each frame: PREPARE builds one button per live
 * banner in a single pass, LOADING waits on the web file manager, and COMPLETE clears the busy
 * flag.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ホームのバナー. SCAPI_BannerList のうち今掲載中のもの (enabled_at から edisabled_at まで,
/// 時刻はサーバ時刻) をホームの "banner/table" の下に並べ, 画像の取得が済むまで Busy.
/// タップでリンク先 (banner_link_url) を開く. 持ち主が毎フレーム Update を呼ぶ.
/// </summary>
public class MenuHomeBanner
{
	enum Sequence
	{
		PREPARE,
		LOADING,
		COMPLETE,
	};

	private Sequence Seq;
	private bool bBusy;
	private GameObject parent;
	private List<SCAPI_BannerList._BANNER_LISTS> banners = new List<SCAPI_BannerList._BANNER_LISTS>();

	public MenuHomeBanner(GameObject obj)
	{
		parent = obj;
		Seq = Sequence.PREPARE;
		bBusy = true;
	}

	public void Update()
	{
		switch (Seq)
		{
		case Sequence.PREPARE:
			long now = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
			// Half-open window: live from enabled_at up to but not including edisabled_at.
			banners = SCAPI_BannerList.Data.BANNER_LISTS.FindAll(b => b.enabled_at <= now && now < b.edisabled_at);
			Transform table = parent.transform.Find("banner/table");
			if (table != null && banners.Count > 0)
			{
				GameObject prefab = Resources.Load<GameObject>("menu/menu_home/banner_list");
				for (int i = 0; i < banners.Count; i++)
				{
					GameObject banner = NGUITools.AddChild(table.gameObject, prefab);
					ButtonObject button = banner.GetComponent<ButtonObject>();
					if (button != null)
					{
						// The param is the banner's position in banners, which OnTapBanner uses to
						// find its link.
						button.callBackParam = i;
						button.callBack = OnTapBanner;
					}
					SingletonMonoBehaviour<WebFileManager>.Instance.Texture(banner, null, banners[i].banner_image, WebFileManager.TYPE.BANNER);
				}
			}
			// Moves on even when nothing was added, so an empty list completes once no download is
			// running.
			Seq = Sequence.LOADING;
			break;

		case Sequence.LOADING:
			if (!SingletonMonoBehaviour<WebFileManager>.Instance.IsDownloading)
			{
				Seq = Sequence.COMPLETE;
			}
			break;

		case Sequence.COMPLETE:
			bBusy = false;
			break;
		}
	}

	private void OnTapBanner(int idx, int param)
	{
		if (param < banners.Count && !string.IsNullOrEmpty(banners[param].banner_link_url))
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			Application.OpenURL(banners[param].banner_link_url);
		}
	}

	public bool IsBusy()
	{
		return bBusy;
	}
}
