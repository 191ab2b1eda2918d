/*
 * Fetches the game configuration and the patch file list for this device, language, market and app
 * version. Done parses the reply and, on RESULT 1, queues patch files not held locally and copies
 * limits and flags into SaveData. UpdatePatchFiles reads the static Data, so it must run after a
 * successful parse. It also prunes local patch names the server no longer lists. Next hands
 * control to ServerClient.SEQ.START.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class SCAPI_Config : SCAPI_Base
{
	[System.Serializable]
	public class _GAME_CONFIG
	{
		public bool		game_service				= true;
		public int		user_rankup_limit			= 0;
		public int		diver_inventory_expand_limit = 0;
		public int		game_version_min			= 0;
		public int		game_version_release		= 0;
		public string	webview_url_notice;
		public string	webview_url_event;
		public string	webview_url_rule;
		public string	webview_url_cs;
		public string	webview_url_help;
		public string	webview_url_commercial_law;
		public string	webview_url_settlement_law;
		public string	webview_url_license;
		public string	webview_url_review;
		public string	webview_url_ranking;
		public string	webview_url_stars_reward;
		public string	webview_url_official_site;
		public string	webview_url_official_twitter;
		public string	webview_url_official_line;
		public string	webview_url_official_community_gallerex;
		public string	webview_url_official_community_lobi;
		public string	webview_url_comming_soon	= "http://eighteen.example/comingsoon?chth=eighteen_webview_ver0.1";
		public string	webview_url_free_gem_get;
		public string	webview_url_event_schedule;
		public string	webview_url_masters_event_schedule;
		public string	webview_url_masters_help;
		public string	webview_url_gamerch;
		public string	webview_url_recommended_games;
		public string	webview_url_prime;
		public string	webview_url_grade;
		public int		rankingStageUnlockUesrRank = 0;
		public int		friend_invite_flag = 0;
		public int		serial_code_flag = 0;
		public int lobi_flag = 0; //!< visibility flag of Lobi button.
		public int		enableGallerexConnect = 0; //!< Gallerex接続ボタン表示フラグ
	}

	[System.Serializable]
	public class _CLIENT_PATCH_FILES
	{
		public int		client_version				= 0;
		public int		patch_file_order_no			= 0;
		public string	patch_download_url;
		public int		tutorial_flag				= 0;
	}

	[System.Serializable]
	public class Config
	{
		public int						RESULT				= 0;		//!< ステータスコード
		public _GAME_CONFIG				GAME_CONFIG			= null;
		public List<_CLIENT_PATCH_FILES>CLIENT_PATCH_FILES	= null;
		public long						CURRENT_TIME		= 0;
	}

	public static Config	Data;

	/// <summary>
	/// GAME_CONFIG.serial_code_flag の値
	/// </summary>
	public enum CODE_FLAG
	{
		CODE_ON = 1,	//!< シリアルコード入力を出す
	}

	/// <summary>
	/// GAME_CONFIG.enableGallerexConnect の値
	/// </summary>
	public enum GALLEREX_CONNECT
	{
		OFF = 0,
		ON = 1,
	}

	/// <summary>
	/// Rebuilds both download queues from scratch. A file is queued only when its name is not in
	/// SaveData.patchFileList. Names are collected as it goes, so stale local entries can be
	/// removed at the end. CLIENT_PATCH_FILES must not be null.
	/// </summary>
	public static void UpdatePatchFiles()
	{
		var client = SingletonMonoBehaviour<ServerClient>.Instance;
		client.DownloadPatchFiles.Clear();
		client.BackGroundDownloadPatchFiles.Clear();

		List<string> list = new List<string>();

		foreach (SCAPI_Config._CLIENT_PATCH_FILES info in Data.CLIENT_PATCH_FILES)
		{
			string url = info.patch_download_url;
			
			//パス名の上二階層を利用します
			string[] names = url.Split('/');
			// Keys files by their last two path segments, e.g. ".../patch/v2/a.bundle" becomes
			// "v2/a.bundle". A URL with no '/' makes the index -1 throw.
			string name = names[names.Length - 2] + "/" + names[names.Length - 1]; 

			DownloadPatchFile m_dpf = new DownloadPatchFile();
			m_dpf.url = url;
			m_dpf.name = name;
			m_dpf.tutorialFlag = (info.tutorial_flag == 1);

			list.Add(name);
			
			//現在の管理パッチリストに存在しないモノのみ追加
			if (SaveData.Data.patchFileList.Contains(name) == false)
			{
				// Before the tutorial gacha, tutorial files go to the foreground queue and the
				// rest to the background queue. Afterwards every missing file goes to the
				// foreground queue.
				if (!SaveData.Data.bTutorialGacha)
				{
					if(info.tutorial_flag == 1){
						client.DownloadPatchFiles.Add(m_dpf);
					}
					else{
						client.BackGroundDownloadPatchFiles.Add(m_dpf);
					}
				}
				else
				{
					client.DownloadPatchFiles.Add(m_dpf);
				}
			}
		}
		
		//サーバーから降ってきたリストとローカル上のリストに差異があったら
		//削除処理。
		int count = SaveData.Data.patchFileList.Count;
		// Walks backwards so that removing an entry does not shift the index of entries not yet
		// checked.
		for(int i=count-1;i>=0;i--)
		{
			if(!list.Contains(SaveData.Data.patchFileList[i]))
			{
				SaveData.Data.patchFileList.Remove(SaveData.Data.patchFileList[i]);
			}
		}
	}
 
	public override ServerClient.SEQ Next()
	{
		return ServerClient.SEQ.START;
	}

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		//パッチリストダウンロードが終わってない時はNEW扱い
		int m_isNew = sc.IsNewSession()?1:0;
		sc.createConnectGet("/config/"+DeviceID().ToString()+"/"+LanguageID()+"/"+MarketID().ToString()+"/"+ServerClient.AppVersion.ToString()+"/"+m_isNew.ToString(), null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<Config>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);

		if (Data.RESULT == 1)
		{
			sc.DownloadPatchFiles.Clear();

			UpdatePatchFiles();

			SaveData.Data.playerRankMax = Data.GAME_CONFIG.user_rankup_limit;
			SaveData.Data.CardFrameMax = Data.GAME_CONFIG.diver_inventory_expand_limit;
			SaveData.Data.rankingStageUnlockUesrRank = Data.GAME_CONFIG.rankingStageUnlockUesrRank;
			SaveData.Data.friend_invite_flag = Data.GAME_CONFIG.friend_invite_flag;
			SaveData.Data.serial_code_flag = Data.GAME_CONFIG.serial_code_flag;
			SaveData.Data.webview_url_grade = Data.GAME_CONFIG.webview_url_grade;

			return true;
		}

		return false;
	}
}
