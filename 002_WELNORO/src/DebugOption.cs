/*
 * A developer debug menu. Start hooks the "DebugOption" button group to selectCallback, then calls
 * it with param 0 for indices 2–14, so each label is drawn without running its action. A real
 * press arrives with param 1 and runs the action. The actions edit the local save, flip debug
 * flags, or send ServerClient requests. Index 3 arms an auto-clear sequence that Update advances
 * one step on each frame the ServerClient is idle. Update also watches the busy state to show
 * "Busy.." and refresh the labels. The public methods toggle persisted skip flags, change the app
 * version and switch asset bundle storage.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugOption : MonoBehaviour
{
	/// <summary>
	/// Awake reads these from PlayerPrefs and SkipTutorial/SkipMessage write them back, so they
	/// persist between runs.
	/// </summary>
	public static bool TutorialSkip;
	public static bool MessageSkip;

	/// <summary>
	/// Set in Start. It is the root for every "btn_NN/Label_NN" path that selectCallback writes to.
	/// </summary>
	GameObject grid;

	/// <summary>
	/// START sends GAME_START. CLEAR sends GAME_RESULT. REMOVE_DIVER sells newly gained divers and
	/// moves to the next stage. WAIT counts seqCount idle frames down, then switches to seqNext.
	/// IDLE does nothing.
	/// </summary>
	public enum SEQ_CLEAR { IDLE, START, CLEAR, REMOVE_DIVER, WAIT }

	SEQ_CLEAR seq;
	SEQ_CLEAR seqNext;
	/// <summary>
	/// Every step sets this to 1, so WAIT moves on during the first idle frame after it is entered.
	/// </summary>
	int       seqCount;

	/// <summary>
	/// Inventory IDs owned when the auto-clear was armed. REMOVE_DIVER skips these, so only divers
	/// gained during the run are sold.
	/// </summary>
	List<int> baseInventoryList = new List<int>();
	/// <summary>
	/// Stage sent with the next GAME_START. The run continues while clearStage is below
	/// clearStageMax, so stages 1 through 90 are played.
	/// </summary>
	int clearStageMax = 91;
	int clearStage    = 1;

	/// <summary>
	/// The busy state from the previous frame. Update compares it with the current state to act
	/// only on changes.
	/// </summary>
	bool is_sc_busy_last_time = false;
	public bool is_sc_busy_now = false;

	/// <summary>
	/// The reset button needs 10 presses that do nothing before the 11th press resets. The field is
	/// static, so the count survives new instances, and once it reaches 0 every later press resets.
	/// </summary>
	static int delete_save_file_lock_count = 10;
	
	void Awake()
	{
		// Any positive stored value counts as enabled. A missing key reads as 0.
		TutorialSkip = PlayerPrefs.GetInt("DevelopTutorialSkip", 0) > 0;
		MessageSkip = PlayerPrefs.GetInt("DevelopMessageSkip", 0) > 0;
	}

	void Start()
	{
		grid = GameObject.Find("Grid");
		// If the object or its ButtonsObject is missing, presses are never routed here, but the
		// labels below are still drawn.
		var gameObject = GameObject.Find("DebugOption");
		if (gameObject != null) {
			ButtonsObject btnsObj = gameObject.GetComponent<ButtonsObject>();
			if (btnsObj != null) {
				// Presses are delivered with param 1, which selectCallback treats as "run the
				// action".
				btnsObj.callBackParam = 1;
				btnsObj.callBack = selectCallback;
			}
		}

		// Param 0 makes value false, so only the labels are refreshed. Index 4 draws no label.
		for (int idx=2; idx<=14; ++idx) {
			selectCallback(idx,0);
		}
		UpdateLabelText();
	}

	void selectCallback(int idx, int param)
	{
		bool value = (param == 1);
		// Both placeholders are {0}, so idx 2 gives "btn_02/Label_02". The second argument is not
		// used.
		string path = string.Format("btn_{0:D2}/Label_{0:D2}", idx, idx);
		
		switch (idx)
		{
			// Opens every stage id from 0 to 99 that has stage data, adds every master diver,
			// raises the card limit, ends the tutorial, sets AP to 100, adds any missing goddess
			// 1–8, then saves once.
			case 2: {
				if(value) {
					for(int i=0;i<100;i++) {
						if(null != SaveData.Stage(i)) {
							if(null == SaveData.Stage(i))
								break;

							SaveData.SetStageFlag(i, SaveData.FLAG.OPEN);
						}
					}
				        
					// Adds every key in the master DiverSets, not just divers the player can sell.
					using (var it = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.GetEnumerator()) {
						while(it.MoveNext()) {
							SaveData.AddDiver(it.Current.Key);
						}
					}

					SaveData.UpdateGetDiverList();

					SaveData.Data.CardMax = 9999;
					SaveData.Data.bTutorialEnd = true;
					SaveData.Data.bEnable18 = true;
					SaveData.Data.ap = SaveData.Data.apMax = 100;
					for(int i=1;i<=8;i++) {
					  	if(!SaveData.CheckGoddessID(i)) {
							SaveData.AddGoddess(i, 0);
					  	}
					}
					
					SaveData.Save();
				}
				
				MenuUtil.LabelText(grid, path, "本地端除錯功能全開", false);
				break;
			}
			
			// Takes a snapshot of the current inventory and arms START; Update drives the rest.
			// Pressing again during a run restarts from stage 1 with a fresh snapshot.
			case 3: {
				if(value) {
					baseInventoryList.Clear();
					for(int i=0; i<SaveData.Data.diverList.Count; i++) {
						baseInventoryList.Add(SaveData.Data.diverList[i].InventoryDID);
					}

					clearStage	= 1;
					seq			= SEQ_CLEAR.START;
				}
				
				MenuUtil.LabelText(grid, path, "通關至第八區", false);
				break;
			}
			
			case 4: {
				if(value) {
					// Checks the four slots of party set 0. Empty slots (index below 1) and divers
					// already at max level are skipped.
					for(int i=0; i<4; i++) {
						int diverIndex = SaveData.GetPartySetsIndex(0, i);
						if(1 <= diverIndex && !SaveData.IsDiverLevelMax(diverIndex)) {
							SingletonMonoBehaviour<ServerClientDB>.Instance.PostDiver_ExpEstimate(diverIndex, 0);
							// Posts the gap between the ExpResult values as they stand after the
							// estimate call. For example, nowExp 120 and nextExp 200 posts 80,
							// which is enough to reach the next level.
							SingletonMonoBehaviour<ServerClientDB>.Instance.PostDiver_Exp(diverIndex, SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.nextExp-SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.nowExp);
						}
					}

					SaveData.Save();
				}
				
				break;
			}
			
			case 5: {

				// This label is written before the press is counted, so it shows the count from
				// before the decrement.
				MenuUtil.LabelText(grid, path, "初始化存擋 [Lock x "+ delete_save_file_lock_count.ToString() +"]", false);
				
				if(value) {
					if (delete_save_file_lock_count > 0)
					{
						-- delete_save_file_lock_count;
						break;
					}
					
					// The reset runs in this order: clear the stored register response, create a
					// new save file, reset the BGM, return to the MpLogo scene, delete the session
					// file, then reinitialise ServerClient.
					WELNORO.ObjectManager.inst.DeleteFastRegisterResponseData(true);
					SaveData.CreateSaveFile();
					SingletonMonoBehaviour<SoundManager>.Instance.ResetBGM();
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpLogo", false);
					SingletonMonoBehaviour<ServerClient>.Instance.DeleteSessionFile();
					SingletonMonoBehaviour<ServerClient>.Instance.Init(true);
				}
				break;
			}
			
			// Cases 6–8 flip their flag only on a press. The label always shows the flag's current
			// state.
			case 6: {
				if(value) {
					SaveData.FlipDebugFlag(SaveData.DEBUG_FLAG.ENEMY_BREAK);
				}

				if(SaveData.TestDebugFlag(SaveData.DEBUG_FLAG.ENEMY_BREAK)) {
					MenuUtil.LabelText(grid, path, "關卡除錯（敵方全滅）", false);
				} else {
					MenuUtil.LabelText(grid, path, "關卡除錯（關閉）", false);
				}
				break;
			}
			
			case 7: {
				if(value) {
					SaveData.FlipDebugFlag(SaveData.DEBUG_FLAG.GEM_WL);
				}
				
				if(SaveData.TestDebugFlag(SaveData.DEBUG_FLAG.GEM_WL)) {
					MenuUtil.LabelText(grid, path, "寶石（只有白黃 ）", false);
				} else {
					MenuUtil.LabelText(grid, path, "寶石（正常）", false);
				}
				break;
			}
			
			case 8: {
				if(value) {
					SaveData.FlipDebugFlag(SaveData.DEBUG_FLAG.GAME_CLEAR);
				}

				if(SaveData.TestDebugFlag(SaveData.DEBUG_FLAG.GAME_CLEAR)) {
					MenuUtil.LabelText(grid, path, "單鍵過關", false);
				} else {
					MenuUtil.LabelText(grid, path, "正常通關", false);
				}
				break;
			}
			
			case 9: {
				if(value) {
					int masterVersion = 0;
					// Each CSV line is split on commas. Column 1 is the master diver id and must
					// be numeric on any line with two or more fields. Columns 5–12 are optional.
					// Each non-empty numeric value sends one DIVER_ADD with that id and value. A
					// 7-field line checks only columns 5 and 6.
					TextAsset ta = Resources.Load("csv/debug_diver") as TextAsset;
					string[] lines = ta.text.Split('\n');
					for(int i=0;i<lines.Length;++i) {
						string[] parts = lines[i].Split(',');
						if(2 <= parts.Length) {
							int masterDiverID = int.Parse(parts[1]);
							for(int j=0;j<8;++j) {
					  			int checkMID;
								if(6+j<=parts.Length && !string.IsNullOrEmpty(parts[5+j]) && int.TryParse(parts[5+j], out checkMID)) {
									SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_ADD, masterDiverID, checkMID, masterVersion);
								}
							}
						}
					}
				}
				
				MenuUtil.LabelText(grid, path, "伺服器端新增特定等級夢行者", false);
				break;
			}
			
			case 10: {
				if(value) {
					using (var it = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.GetEnumerator()) {
						while(it.MoveNext()) {
							// Adds only sellable master divers whose name is not "no_entry", then
							// refreshes the diver and party lists.
							if(it.Current.Value.sell_flag > 0 && it.Current.Value.name != "no_entry") {
								SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_ADD, it.Current.Key);
							}
						}
					}

					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_LIST);
				}
				
				MenuUtil.LabelText(grid, path, "伺服器端新增全部夢行者", false);
				break;
			}
			
			case 11: {
				// The label shows the rank before the press. A press adds 5, for example 10 to 15,
				// sends USER_RANK, redraws the label and requests the profile.
				string pathString = "伺服器端提升玩家階級:{0}";
				MenuUtil.LabelText(grid, path, string.Format(pathString, SaveData.Data.playerRank), false);
				if(value) {
					SaveData.Data.playerRank += 5;
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_RANK, SaveData.Data.playerRank);
					MenuUtil.LabelText(grid, path, string.Format(pathString, SaveData.Data.playerRank), false);
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_PROFILE);
				}
				break;
			}
			
			case 12: {
				MenuUtil.LabelText(grid, path, "賣掉所有未使用的夢行者", false);
				if(value) {
					List<int> inventoryDids = new List<int>();
					int formationType = 0;
					int partyID = 0;
					// A diver is sold only if it is in no party, is not locked, exists in
					// DiverSets and has a sell_flag above 0. Nothing is sent when no diver
					// qualifies.
					for(int i=0; i<SaveData.Data.diverList.Count; i++) {
						if(!SaveData.CheckPartyInDiverIndex(i, ref formationType, ref partyID)) {
							SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoIndex(i);
							if(SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfo.DiverID)) {
								DiversData.DiverData divMs = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
								if(!diverInfo.bLock && divMs.sell_flag > 0) {
									inventoryDids.Add(SaveData.DiverIndexToInventoryID (i));
								}
							}
						}
					}
					
					if(0 < inventoryDids.Count) {
						SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_SELL, inventoryDids);
						SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
						SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_LIST);
					}
				}
				break;
			}
			
			case 13: {
				if(value) {
					// XOR with 1 toggles the low bit, so ScoreType alternates between 0 and 1.
					SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreType = SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreType^1;
				}
				
				if(0 == SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreType) {
					MenuUtil.LabelText(grid, path, "ScoreType0", false);
				} else {
					MenuUtil.LabelText(grid, path, "ScoreType1", false);
				}
				break;
			}
			
			case 14: {
				MenuUtil.LabelText(grid, path, "OK", false);
				if(value) {
					// Rebuilds the list, saves, and reloads from the MpLogo scene.
					SaveData.UpdateGetDiverList();
					SaveData.Save();
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpLogo", false);
				}
				break;
			}
		}
	}
	
	public void AddAppVersion()
	{
		AddAppVersionValue(1);
	}
	
	public void AddSubVersion()
	{
		AddAppVersionValue(-1);
	}
	
	/// <summary>
	/// Uses reflection to set ServerClient's private static _appVersion to AppVersion plus add. If
	/// the field is renamed, GetField returns null and SetValue throws.
	/// </summary>
	public void AddAppVersionValue(int add)
	{
	  	System.Reflection.FieldInfo fieldInfo = typeof(ServerClient).GetField("_appVersion", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
		fieldInfo.SetValue(null, ServerClient.AppVersion+add);
		UpdateLabelText();
	}
	
	public void SkipTutorial()
	{
		// Flips the flag, stores it for the next Awake and redraws only its own label.
		TutorialSkip = !TutorialSkip;
	  	PlayerPrefs.SetInt("DevelopTutorialSkip", TutorialSkip ? 1 : 0);
		MenuUtil.LabelText(GameObject.Find("Label_TutorialSkip"), null, "跳過新手教學 : " + TutorialSkip, false);
	}

	public void SkipMessage()
	{
		MessageSkip = !MessageSkip;
	  	PlayerPrefs.SetInt("DevelopMessageSkip", MessageSkip ? 1 : 0);
		MenuUtil.LabelText(GameObject.Find("Label_MessageSkip"), null, "跳過訊息 : " + MessageSkip, false);
	}

	public void AssetBundleUseInternal()
	{
	  	SingletonMonoBehaviour<AssetFileManager>.Instance.UseInternal();
	}
	
	public void AssetBundleUseExternal()
	{
	  	SingletonMonoBehaviour<AssetFileManager>.Instance.UseExternal();
	}
	
	public void AssetBundleDeleteData()
	{
	  	SingletonMonoBehaviour<AssetFileManager>.Instance.DeleteData();
	  	UpdateLabelText();
	}

	public void AssetBundleFirstDownload()
	{
	  	// Flips the flag and saves at once, so it survives a restart.
	  	SaveData.Data.isFirstDownloadComplete = !SaveData.Data.isFirstDownloadComplete;
		SaveData.Save();
		MenuUtil.LabelText(GameObject.Find("Label_IsCompleteFirstDL"), null, "初次下載完成 : " + SaveData.Data.isFirstDownloadComplete, false);
	}
	
	public void UpdateLabelText()
	{
		// The top label shows the environment, bundle and app versions, both skip flags, the
		// session id and the base URL.
		MenuUtil.LabelText(GameObject.Find("TopLabel"), null, ServerClient.serverEnvironment + " : " + ServerClient.BundleVersion + " (App: " + ServerClient.AppVersion + ")" + "\nTutorialSkip : " + TutorialSkip + " MessageSkip : " + MessageSkip + "\n" + SingletonMonoBehaviour<ServerClient>.Instance.SESSION_ID + "\n" + SingletonMonoBehaviour<ServerClient>.Instance.base_url, false);
	  	
	  	MenuUtil.LabelText(GameObject.Find("Label_AppVersion"), null, ServerClient.AppVersion.ToString(), false);
	  	MenuUtil.LabelText(GameObject.Find("Label_TutorialSkip"), null, "跳過新手教學 : " + TutorialSkip, false);
	  	MenuUtil.LabelText(GameObject.Find("Label_MessageSkip"), null, "跳過訊息 : " + MessageSkip, false);
	  	
	  	var storageText = "";
		string absolute = ApplicationPath.filesDir;
		// If the platform gives no internal directory, persistentDataPath is used. The external
		// check below does the same.
		if (string.IsNullOrEmpty(absolute)) { absolute = ApplicationPath.persistentDataPath; }
		bool exists = System.IO.Directory.Exists(absolute+AssetFileManager.assetBundlePath);
		// Files are counted only when the directory exists, because Directory.GetFiles throws on a
		// missing directory.
		int count = exists ? System.IO.Directory.GetFiles(absolute+AssetFileManager.assetBundlePath).Length : 0;
		storageText += string.Format("檔案數: 內部={0}({1}), ", exists, count);
		
		absolute = ApplicationPath.externalFilesDir;
		if (string.IsNullOrEmpty(absolute)) { absolute = ApplicationPath.persistentDataPath; }
		exists = System.IO.Directory.Exists(absolute+AssetFileManager.assetBundlePath);
		count = exists ? System.IO.Directory.GetFiles(absolute+AssetFileManager.assetBundlePath).Length : 0;
		storageText += string.Format("外部={0}({1})", exists, count);
		
		MenuUtil.LabelText(GameObject.Find("Label_Ab"), null, "AssetBundle Storage\n" + AssetFileManager.GetStoragePath() + "\n" + storageText, false);
	  	MenuUtil.LabelText(GameObject.Find("Label_IsCompleteFirstDL"), null, "初次下載完成 : " + SaveData.Data.isFirstDownloadComplete, false);
	}

	void Update()
	{
		is_sc_busy_now = SingletonMonoBehaviour<ServerClient>.Instance.IsBusy();
		// Acts only on changes: shows "Busy.." when a request starts, and clears it and refreshes
		// the labels once the client goes idle.
		if (is_sc_busy_now && !is_sc_busy_last_time) {
			MenuUtil.LabelText(GameObject.Find("TopInfo"), null, "Busy..", false);
		}
		else if (!is_sc_busy_now && is_sc_busy_last_time) {
			MenuUtil.LabelText(GameObject.Find("TopInfo"), null, string.Empty, false);
			UpdateLabelText();
		}
		is_sc_busy_last_time = is_sc_busy_now;
		
		// The sequence moves only while no request is pending, so each step sees the previous
		// step's responses.
		if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
			switch(seq) {
				case SEQ_CLEAR.WAIT:
					if(0 >= --seqCount) {
						seq = seqNext;
					}

					break;
				case SEQ_CLEAR.START:
					// Builds the score string with zeros, then starts clearStage with all other
					// arguments set to 0.
					SCAPI_GameStart.MakeScoreString(0, 0, 0, null);
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GAME_START, clearStage, 0, 0, 0, 0, 0);
					seq			= SEQ_CLEAR.WAIT;
					seqNext		= SEQ_CLEAR.CLEAR;
					seqCount	= 1;
					break;
				case SEQ_CLEAR.CLEAR:
					// GAME_RESULT uses the PLAY_LOG_ID returned by the earlier GAME_START and
					// reports result 1. DIVER_LIST is requested so REMOVE_DIVER sees any new
					// divers.
					SingletonMonoBehaviour<GameSystem>.Instance.playScore.MakeSrvScore();
					SCAPI_GameResult.MakeScoreString(SingletonMonoBehaviour<GameSystem>.Instance.playScore.SRV_SCORE);
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GAME_RESULT, SCAPI_GameStart.Data.PLAY_LOG_ID, 1, 0);
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
					seq			= SEQ_CLEAR.WAIT;
					seqNext		= SEQ_CLEAR.REMOVE_DIVER;
					seqCount	= 1;
					break;
				case SEQ_CLEAR.REMOVE_DIVER:
					List<int> removeDiverInventoryIDs = new List<int>();
					int formationType = 0;
					int partyID = 0;
					// Same filter as case 12, plus the baseline exclusion. Here DiverSets is
					// indexed directly, so every owned DiverID must exist in it.
					for(int i=0; i<SaveData.Data.diverList.Count; i++) {
						// E-L18 去除與組隊中的夢行者，避免出錯
						if(!SaveData.CheckPartyInDiverIndex(i, ref formationType, ref partyID)) {
							SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoIndex(i);
							DiversData.DiverData divMs = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
							if(!diverInfo.bLock && divMs.sell_flag > 0) {
								int inventoryId = SaveData.DiverIndexToInventoryID (i);
								if(!baseInventoryList.Contains(inventoryId)) {
									removeDiverInventoryIDs.Add(inventoryId);
								}
							}
						}
					}
					if(0 < removeDiverInventoryIDs.Count) {
						SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_SELL, removeDiverInventoryIDs);
						SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
					}
					// Requests SHOP_AP when AP is below its maximum, so the next GAME_START has
					// AP.
					if(SaveData.Data.ap < SaveData.Data.apMax) {
						SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_AP);
					}
					
					// After stage 90, clearStage becomes 91, which fails the check. The profile is
					// then refreshed and the machine goes IDLE.
					++clearStage;
					if(clearStageMax > clearStage) {
						seq			= SEQ_CLEAR.WAIT;
						seqNext		= SEQ_CLEAR.START;
						seqCount	= 1;
					} else {
						SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_PROFILE);
						seq = SEQ_CLEAR.IDLE;
					}
					break;
			}
		}
	}
}
