/*
 * Runs the home menu screen as two state machines that Update steps once per frame. Seq, with
 * SubSeq for its steps, decides what the screen does: home setup and input, a frame-count wait, or
 * one of the notification popups. SCSeq walks a startup checklist in a set order: banner, summary,
 * profile and login-bonus helpers, then grade-up, season-change and cooperator-bonus checks, the
 * notice webview, a placement call, and invite-code requests. A checklist step hands control to a
 * popup by setting Seq, then waits on bGradeLevelUp, bSeasonChange or bCooperate, which the popup
 * clears when it ends. Button presses arrive through selectCallback, which routes them by integer
 * param and ignores them while bLock is set or a wait is running.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

/// <summary>
/// Child paths such as "buttons/..." and "chara/pos/Texture" are looked up under this object, and
/// popups are found as its siblings through "../".
/// </summary>
public class MenuHomeRoot : MonoBehaviour
{
	/// <summary>
	/// Values serve both as states stored in Seq and as button callback params. selectCallback
	/// treats the gaps between them as ranges, so a new value's position relative to its neighbours
	/// decides which branch receives it.
	/// </summary>
	public enum HOME_SEQ
	{
		BACK_MENU = -2,
		/// <summary>
		/// Frame-count wait set up by SetWait; Update returns to BackSeq when WaitCount runs out.
		/// </summary>
		WAITE = -1,
		HOME = 0,
		BANNER = 10,
		INFORMATION = 10000,
		CB_POPUP = 20000,
		ACHIEVEMENT = 30000,
		QUIT_POPUP = 40000,
		GRADEUP_POPUP = 50000,		//オフライングレードアップ通知ポップアップ
		SEASON_CHANGE_POPUP = 60000, //シーズン更新通知ポップアップ
		END = 99999,
	}

	////////////////////////////////////////////////////////////////////////////////////
	int Seq;
	/// <summary>
	/// State to resume once the WAITE countdown ends.
	/// </summary>
	int BackSeq;
	/// <summary>
	/// Step index inside the current Seq. Home setup and every popup reuse it, so entering a popup
	/// resets it to 0 and leaving one sets it to 1.
	/// </summary>
	int SubSeq;
	/// <summary>
	/// Position in the startup checklist in Update. It only moves forward, and any value past 9
	/// lands in the default branch.
	/// </summary>
	int SCSeq;
	/// <summary>
	/// Remaining frames of a WAITE state.
	/// </summary>
	int WaitCount;
	/// <summary>
	/// Also stops UpdateHome from handling the back key until the bonus popup ends.
	/// </summary>
	bool bCooperate;			//協力プレイヤーボーナス：取得できるかどうか
	/// <summary>
	/// True while the grade-up popup is pending; checklist step 4 does not advance until
	/// UpdateGradeLevelUpPopup clears it.
	/// </summary>
	bool bGradeLevelUp;
	/// <summary>
	/// True while the season-change popup is pending; checklist step 5 waits for
	/// UpdateSeasonChangePopup to clear it.
	/// </summary>
	bool bSeasonChange;
	/// <summary>
	/// Concatenated notice text. Once it is non-null, the ticker block in Update does not run
	/// again.
	/// </summary>
	string infoText_MQ;
	MenuHomeBanner	banner;
	MenuHomeGetFBProfile	fbprofile;
	MenuLoginBonusCheck	lbcheck;
	MenuUserSummaryCheck uscheck;

	/// <summary>
	/// Recomputed every frame: false before the checklist runs, then true while a checklist step is
	/// working. selectCallback ignores input while it is true.
	/// </summary>
	bool bLock;
	/// <summary>
	/// Keeps the background API request in the checklist's final state to at most one call.
	/// </summary>
	bool bBackgroundApiCalled;
	/// <summary>
	/// Set in InitGradeLevelUpPopup and consumed once when the grade-up popup is dismissed.
	/// </summary>
	private bool m_isExcuteGradeUpEvent;

	/// <summary>
	/// Diver shown on the home screen; SetDiverMessage reads its home words.
	/// </summary>
	private DiversData.DiverData viewDiver = null;
	/// <summary>
	/// Index of the last dialogue line. -1 means none yet, so the first pick is unrestricted.
	/// </summary>
	private int oldMessageNo = -1;
	[SerializeField]
	private TypewriterEffectEx messageLabel = default(TypewriterEffectEx);
	[SerializeField]
	private GameObject messageObj = default(GameObject);

	//ガチャバナー
	public GameObject GachaBannerObj;
	public GameObject GachaBannerTableObj;
	public GameObject GachaBannerTimeObj;
	public UILabel GachaBannerTimeLabel;

	////////////////////////////////////////////////////////////////////////////////////
	void Awake()
	{
		// Set before the first Update, so the first frame runs UpdateHome from SubSeq 0.
		Seq = (int)HOME_SEQ.HOME;
		SubSeq = 0;

		WaitCount = 0;
	}

	// Use this for initialization
	void Start()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(12, 30);
		//SchemeURL叩かれてるかどうかを確認（未ログインの場合も含むので、ここで行う）
		UrlSchemeManager.CheckSerialCode();	//cybozu No83952

		// The notice list is requested again only when more than 5 * 60 * 1000 = 300000 time units
		// have passed since its last request, which is five minutes if the server times are
		// milliseconds.
		long diff = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - 
			SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.MQ);
		if(diff > 5 * 60 * 1000){
			//お知らせ(MQ)
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MQ);
		}

		// Startup helpers, polled one at a time by the SCSeq checklist in Update.
		banner = new MenuHomeBanner(this.gameObject);
		fbprofile = new MenuHomeGetFBProfile();
		lbcheck = new MenuLoginBonusCheck();
		uscheck = new MenuUserSummaryCheck(this.gameObject);

		Menu.MenuSubRoot.toBackTab = (int)SUB_MENU.HOME_ROOT;
		// The menu stays locked until the checklist reaches its default branch, which sets IsLock
		// back to false.
		Menu.Instance.IsLock = true;

		//ユーザーサマリー情報取得
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_SUMMARY_INFOMATION);

		//ミッション情報が古い可能性があるので再度取得
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_NORMAL);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_TERM);
	}

	////////////////////////////////////////////////////////////////////////////////////
	void Update()
	{
		// Screen state machine; it runs before the checklist below in the same frame.
		switch ((HOME_SEQ)Seq)
		{
		case HOME_SEQ.WAITE:
			// Pre-decrement: a wait of 20 stays here for 21 frames, because BackSeq is restored on
			// the frame the count goes from 0 to -1.
			if ( --WaitCount < 0 )
			{
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case HOME_SEQ.HOME:
			UpdateHome();
			break;
		// No per-frame work; selectCallback leaves this state by closing the popup and returning
		// to HOME.
		case HOME_SEQ.INFORMATION:
			break;
		case HOME_SEQ.CB_POPUP:
			UpdateCooperatorBonusPopup();
			break;
		case HOME_SEQ.GRADEUP_POPUP:
			UpdateGradeLevelUpPopup();
			break;
		case HOME_SEQ.SEASON_CHANGE_POPUP:
			UpdateSeasonChangePopup();
			break;
		// Polls the achievement screen each frame and returns to HOME once the poll reports false;
		// the quit popup below works the same way.
		case HOME_SEQ.ACHIEVEMENT:
			if ( !SingletonMonoBehaviour<MenuSystem>.Instance.UpdateGooglePlay() )
			{
				Seq = (int)HOME_SEQ.HOME;
			}
			break;
		case HOME_SEQ.QUIT_POPUP:
			if (!SingletonMonoBehaviour<MenuSystem>.Instance.UpdateConfirmQuit())
			{
				Seq = (int)HOME_SEQ.HOME;
			}
			break;
		}

		// The notice ticker is built once, and only after the request queue is idle and the notice
		// list has arrived.
		if (infoText_MQ == null)
		{
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				if (SCAPI_MQ.Data != null)
				{
					if (SCAPI_MQ.Data.MQ_NOTICE_LISTS != null)
					{
						foreach (var notice in SCAPI_MQ.Data.MQ_NOTICE_LISTS)
						{
							if (!string.IsNullOrEmpty(notice.notice_message))
							{
								// Each non-empty message is prefixed with nine tab characters, so
								// two messages give tabs, first message, tabs, second message. If
								// every message is empty the string stays null and this block runs
								// again next frame.
								infoText_MQ += "\t\t\t\t\t\t\t\t\t" + notice.notice_message;
							}
						}

						GameObject go = this.gameObject;

						MenuUtil.Active(go, "information", true);
						// Two labels under the clip view are each given the other through
						// SetAnother, with opposite flags. Both then receive the clip view's size
						// and the same text.
						LabelScrollController lc1 = go.transform.Find("information/clipview/txt_1").GetComponent<LabelScrollController>();
						LabelScrollController lc2 = go.transform.Find("information/clipview/txt_2").GetComponent<LabelScrollController>();
						if (lc1 != null && lc2 != null)
						{
							Vector2 ssize = go.transform.Find("information/clipview").GetComponent<UIPanel>().GetViewSize();

							lc1.SetAnother(lc2, false);
							lc2.SetAnother(lc1, true);

							lc1.SetScreenSize(ssize);
							lc2.SetScreenSize(ssize);

							lc1.SetString(infoText_MQ);
							lc2.SetString(infoText_MQ);
						}
					}
				}
			}
		}

		// Reset here and set again by whichever checklist step is still busy, so input is refused
		// only on frames where a step holds it.
		bLock = false;
		// Startup checklist: each step advances SCSeq only when it finishes, so the steps run
		// strictly in this order across frames.
		switch ( SCSeq )
		{
		// Cases 0 to 3 each poll one helper until IsBusy is false; a null helper leaves SCSeq
		// where it is.
		case 0:
			if ( banner != null )
			{
				banner.Update();
				bLock = true;
				if ( !banner.IsBusy() )
				{
					SCSeq++;
				}
			}
			break;
		case 1:
			if ( uscheck != null )
			{
				uscheck.Update();
				bLock = true;
				if ( !uscheck.IsBusy() )
				{
					SCSeq++;
				}
			}
			break;
		case 2:
			if ( fbprofile != null )
			{
				fbprofile.Update();
				bLock = true;
				if ( !fbprofile.IsBusy() )
				{
					SCSeq++;
				}
			}
			break;
		case 3:
			if ( lbcheck != null )
			{
				lbcheck.Update();
				bLock = true;
				if ( !lbcheck.IsBusy() )
				{
					SCSeq++;
				}
			}
			break;
		// On the first visit, marks the popup as shown in SaveData and may switch Seq to the
		// grade-up popup without advancing SCSeq. Later frames advance only once bGradeLevelUp is
		// false, so the checklist waits for the popup to end. If SaveData already had the flag
		// set, the step passes straight through.
		case 4:
			// グレードレベルアップ通知ポップアップ描写チェック
			if(!SaveData.bDisplayGradeLevelUp)
			{
				// ポップアップ｛し済に設定
				SaveData.bDisplayGradeLevelUp = true;

				// グレードレベルアップした場合は、ポップアップ表示
				// シーズンが切り替わっても次シーズンのレベルは1なので考慮不要
				if(SCAPI_Login.Data != null && SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA != null)
				{
					var data = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
					// Example: a level of 3 before and 5 after gives 2, so the popup shows; equal
					// levels give 0 and no popup.
					var diff = data.gradeLevelAfter - data.gradeLevelBefore;
					bGradeLevelUp = diff > 0 ? true : false;
					if(bGradeLevelUp)
					{
						Seq = (int)HOME_SEQ.GRADEUP_POPUP;
						SubSeq = 0;
						bLock = true;
					}
				}
			}
			else if(!bGradeLevelUp)
			{
					bLock = true;
					SCSeq++;
			}
			break;
		// Same pattern as step 4 for a season change. It shows only when the login reports
		// IS_SEASON_CHANGED as 1 and grade change data exists.
		case 5:
			// シーズン更新ポップアップ描写チェック
			if(!SaveData.bDisplaySeasonChange)
			{
				// ポップアップ｛し済に設定
				SaveData.bDisplaySeasonChange = true;
				
				// シーズン更新がされている場合はポップアップ表示
				if(SCAPI_Login.Data != null && SCAPI_Login.Data.IS_SEASON_CHANGED == 1)
				{
					bSeasonChange = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA != null;
					if(bSeasonChange)
					{
						var data = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
						Seq = (int)HOME_SEQ.SEASON_CHANGE_POPUP;
						SubSeq = 0;
						bLock = true;
					}
				}
			}
			else if(!bSeasonChange)
			{
				bLock = true;
				SCSeq++;
			}
			break;

		// Same waiting pattern for the cooperator bonus, except that the SaveData flag is set
		// after the check rather than before it.
		case 6:
			if (!SaveData.bGetCooperatorBonus)
			{
				if (SCAPI_Login.Data != null && SCAPI_Login.Data.COOPERATE_INFO != null)
				{
					// Any positive reward point count opens the bonus popup; zero or less leaves
					// bCooperate false, and the next frame moves on.
					bCooperate = (SCAPI_Login.Data.COOPERATE_INFO.cooperate_reward_point > 0) ? true : false;
					if (bCooperate)
					{
						Seq = (int)HOME_SEQ.CB_POPUP;
						SubSeq = 0;
						bLock = true;
					}
				}

				//一度でもチェックしたらフラグをたてておく
				SaveData.bGetCooperatorBonus = true;
			}
			else if (!bCooperate)
			{
					bLock = true;
					SCSeq++;
			}
			break;

		// Opens the notice webview when MenuUtil reports it is due, and moves on either way.
		case 7:
			if (MenuUtil.IsUpdateNoticeTime(true))
			{
				openNoticeView();
				bLock = true;
			}
			SCSeq++;
			break;
		// Waits until no popup is open, such as the notice webview from step 7, before showing the
		// placement.
		case 8:
			if(!Menu.MenuSubRoot.IsPopupActive())
			{
				//ホーム画面処理の最後にやる！そうしないとイベント開催中のホームイベントのポップアップがひっこむ
				SCAPI_PreloadPlacement.ShowPlacement("open_home");
				SCSeq++;
			}
			break;
		// Invite-code requests go out only after the tutorial and only for servers not yet marked
		// as saved. This step runs once and always advances.
		case 9:
			//プレイヤー招待コードの処理
			//...投げてしまう 重複チェックはサーバー側で
			if (SaveData.Data.bTutorialEnd && !string.IsNullOrEmpty(SaveData.Data.invitedInfo.InviteCode))
			{
				if (!SaveData.Data.invitedInfo.IsSavedOnAppServer)
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.INVITEREGIST, SaveData.Data.invitedInfo.InviteCode);
				}

				if (!SaveData.Data.invitedInfo.IsSavedOnZeroServer)
				{
					//テストパック時に「ポイント受け取りました」（＝friend_invite_flagが1のとき）につないでいないPlayerにだけ通知を投げる
					if (SingletonMonoBehaviour<ServerClient>.Instance.ReleasedVersion && SCAPI_Config.Data.GAME_CONFIG.friend_invite_flag == 1)
					{
						SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.FRIEND_INVITE_RESULT_NOTIFICATION);
					}
				}
			}
			SCSeq++;
			break;

		// Checklist finished: unlocks the menu every frame. Once the request queue is idle and no
		// skill data is loaded, it fires the background API request a single time, with the
		// connect popup turned off.
		default:
			Menu.Instance.IsLock = false;
			if ( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() )
			{
				if ( SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets.Count == 0 )
				{
					if ( !bBackgroundApiCalled )
					{
						SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(false);
						SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();
						bBackgroundApiCalled = true;
					}
				}
			}
			break;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	void InitHome()
	{
		// Runs from UpdateHome at SubSeq 2: wires the home buttons, picks a diver to display and
		// creates badges. It then waits 40 counts before the input step.
		var go = this.gameObject;

		{
			// Each button passes its callBackParam to selectCallback: 0 present box, 1 notice, 2
			// ranking, 3 special stages, 5 shop, 8 debug option, and 30000 the achievement list.
			ButtonObject buttonObj = go.transform.Find("buttons/btn_present").GetComponent<ButtonObject>() as ButtonObject;
			if (buttonObj != null)
			{
				buttonObj.callBackParam = 0;
				buttonObj.callBack = selectCallback;
			}

			buttonObj = go.transform.Find("buttons/btn_infomation").GetComponent<ButtonObject>() as ButtonObject;
			if (buttonObj != null)
			{
				buttonObj.callBackParam = 1;
				buttonObj.callBack = selectCallback;
			}

			//防衛指揮
			{
				MenuUtil.Active(go, "buttons/btn_national", true);
                string str = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "masters_button_lock");
                // The lock label always shows the unlock rank. The button gets a callback and its
                // toggle switched on only when isUnlockMasters is true.
                MenuUtil.LabelText(go, "buttons/btn_national/lock/Label", string.Format(str, SaveData.Data.rankingStageUnlockUesrRank), false);

				if (SaveData.Data.isUnlockMasters)
				{
					buttonObj = go.transform.Find("buttons/btn_national").GetComponent<ButtonObject>() as ButtonObject;
					if (buttonObj != null)
					{
						buttonObj.callBackParam = 2;
						buttonObj.callBack = selectCallback;
					}

					var toggleObj = buttonObj.GetComponentInChildren<UICompositeToggle>();
					if (toggleObj)
					{
						toggleObj.booleanValue = true;
					}
				}
			}

			//通常ステージ(特別作戦)
			{
				buttonObj = go.transform.Find("buttons/btn_special").GetComponent<ButtonObject>() as ButtonObject;
				if (buttonObj != null)
				{
					buttonObj.callBackParam = 3;
					buttonObj.callBack = selectCallback;
				}
			}

			//ダイバーコーポレーション
			{
				buttonObj = go.transform.Find("buttons/btn_dc").GetComponent<ButtonObject>() as ButtonObject;
				if (buttonObj != null)
				{
					buttonObj.callBackParam = 5;
					buttonObj.callBack = selectCallback;
				}
			}

			//デバッグオプション(ユーザによる起動はできないように制限)
			if (SingletonMonoBehaviour<ServerClient>.Instance.DebugOption)
			{
				// The debug button is shown and wired only when the server client's DebugOption is
				// set; selectCallback checks the flag again before opening the debug scene.
				go.transform.Find("buttons/btn_debug").gameObject.SetActive(true);
				buttonObj = go.transform.Find("buttons/btn_debug").GetComponent<ButtonObject>() as ButtonObject;
				if (buttonObj != null)
				{
					buttonObj.callBackParam = 8;
					buttonObj.callBack = selectCallback;
				}
			}
			else
			{
				go.transform.Find("buttons/btn_debug").gameObject.SetActive(false);
			}

			//右のGoogleのロゴだけ(実績解除状況の確認ページへ移動)
			{
				buttonObj = go.transform.Find("buttons/btn_google").GetComponent<ButtonObject>() as ButtonObject;
				if (buttonObj != null)
				{
					buttonObj.callBackParam = 30000;
					buttonObj.callBack = selectCallback;
				}
			}
		}

		//ホーム画面表示用モンスターを選択してテクスチャを入れる
		{
			var diverIdArr = new List<int>();

			// Collects distinct IDs from the saved diver list, starting at index 1, whose diver
			// data exists and whose category is "diver".
			for (int i = 1; i < SaveData.Data.diverList.Count; i++)
			{
				var diverId = SaveData.Data.diverList[i].DiverID;
				//セーブデータにモンスターのIDがあるときかつダイバーだけ（レベル付きのモンスター透写は使わない）
				if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverId))
				{
					var diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverId];
					if (diverData.category == "diver")
					{
						if(!diverIdArr.Contains(diverId))
						{
							diverIdArr.Add(diverId);
						}
					}
				}
			}

			//ダイバーが一人以上いたら
			if (diverIdArr.Count > 0)
			{
				// Random.Range with int bounds excludes the upper bound, so any index from 0 to
				// Count - 1 can be chosen.
				var rndid = diverIdArr[UnityEngine.Random.Range(0, diverIdArr.Count)];
				viewDiver = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[rndid];
				// The texture name is zero-padded to four digits: image_id 37 gives "chB_0037".
				MenuUtil.TextureASync(go, "chara/pos/Texture", "chB_" + string.Format("{0:D4}", viewDiver.image_id));
				// Needs viewDiver, which is set two lines above.
				SetDiverMessage();
				MenuUtil.DiverOffset(this.gameObject, "chara/pos/Texture", rndid, "home");
			}
		}
		
		MenuUtil.LabelText(go, "buttons/btn_dc/img/txt/value", SaveData.GetDCNum().ToString());

		Menu.Instance.CreateExclamation(go.transform.Find("buttons/btn_infomation/badge_pos").gameObject);
		MenuUtil.Active(go, "buttons/btn_infomation/badge_pos", false);

		Menu.Instance.CreateExclamation(go.transform.Find("buttons/btn_special/badge_pos").gameObject);
		MenuUtil.Active(go, "buttons/btn_special/badge_pos", false);

		// Info and special badges are created hidden; the present badge shows the saved present
		// count.
		Menu.Instance.CreateBadge(go.transform.Find("buttons/btn_present/badge_pos").gameObject, SaveData.Data.PresentListCount);
		// Waits with Seq as the return state (HOME here) and moves SubSeq to 3, so back-key
		// handling begins after the wait.
		SetWait(Seq, 40);
		SubSeq++;
	}

	////////////////////////////////////////////////////////////////////////////////////
	void UpdateHome()
	{
		// SubSeq 0 starts the forced update check and parks at 1 until its callback moves to 2. At
		// 2, InitHome runs and leaves SubSeq at 3.
		switch (SubSeq)
		{
		case 0:
			SingletonMonoBehaviour<ForceUpdateCheck>.Instance.Request( delegate ()
			{
				SubSeq = 2;
			});
			SubSeq = 1;
			break;
		case 1: // waiting for 強制アップデートチェック
			break;
		case 2:
			InitHome();
			break;
		case 3:
			// The back key is not handled while the cooperator bonus is pending.
			if (bCooperate) break;

			// Opens the quit popup on the Android back key, unless the user info panel is open.
			if ( SingletonMonoBehaviour<MenuSystem>.Instance.IsPressBackKey_Android() && !Menu.Instance.IsUserInfoOpen() ) {
				SingletonMonoBehaviour<MenuSystem>.Instance.CreateQuitPopup();
				Seq = (int)HOME_SEQ.QUIT_POPUP;
			}
			break;
		}
	}


	////////////////////////////////////////////////////////////////////////////////////
	void InitCooperatorBonusPopup()
	{
		// Opens the shared one-button popup, finds its clone next to this object and fills it from
		// the login's cooperation data. It reads COOPERATE_INFO directly; checklist step 6 checked
		// it before choosing this state.
		MenuSubRoot menuSubRoot = Menu.MenuSubRoot;

		//ポップアップを開く
		menuSubRoot.OpenPopup(4, null, false);

		#region ポップアップ内容
		GameObject popup = this.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;

		//ポップアップボタン
		ButtonObject buttonObj = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>() as ButtonObject;
		if(buttonObj != null)
		{
			// Pressing OK calls selectCallback with 20000, which moves SubSeq from 1 to 2.
			buttonObj.callBackParam = (int)HOME_SEQ.CB_POPUP;
			buttonObj.callBack      = selectCallback;
			buttonObj.enableBack();
		}

		//タイトル
		MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "hr_coop_bonus_title"));

		//本文
		string str = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "hr_coop_bonus_txt");
		// Format arguments in order: friend count, guest count, their sum and reward points; for
		// example 2 friends and 3 guests give 5 as the third value.
		string txt = string.Format(str, new object[]
		                      {	SCAPI_Login.Data.COOPERATE_INFO.cooperate_friend
		                      , SCAPI_Login.Data.COOPERATE_INFO.cooperate_guest
		                      , SCAPI_Login.Data.COOPERATE_INFO.cooperate_friend + SCAPI_Login.Data.COOPERATE_INFO.cooperate_guest
		                      , SCAPI_Login.Data.COOPERATE_INFO.cooperate_reward_point});
		MenuUtil.LabelText(popup, "pos/txt", txt);
		#endregion  // ポップアップ内容

		// Keeps the menu locked while the popup is open; step 3 of the update releases it.
		Menu.Instance.IsLock = true;
		SubSeq++;
	}

	////////////////////////////////////////////////////////////////////////////////////
	void UpdateCooperatorBonusPopup()
	{

		// 0 builds the popup, 1 waits for OK, 2 closes it and waits 20 counts, and 3 returns to
		// HOME.
		switch(SubSeq)
		{
		case 0:
			//初期化处理
			InitCooperatorBonusPopup();
			break;
		
		case 1:
			////タッチ待ち
			break;
		
		case 2:
			//ポップアップ終了
			Menu.MenuSubRoot.ClosePopup();
			// SubSeq becomes 3 before the wait, so the wait returns into the release step.
			SubSeq++;
			SetWait((int)HOME_SEQ.CB_POPUP, 20);
			break;

		case 3:
			//解放
			Menu.Instance.IsLock = false;
			// Clearing bCooperate lets checklist step 6 advance on its next frame.
			bCooperate = false;
			Seq = (int)HOME_SEQ.HOME;
			// SubSeq 1 is idle in UpdateHome; selectCallback still accepts home buttons because it
			// only checks that Seq is HOME.
			SubSeq = 1;		//ボタン入力対応状態にする
			break;
		}
	}


	////////////////////////////////////////////////////////////////////////////////////
	void InitGradeLevelUpPopup()
	{
		//ポップアップ
		SCAPI_Login._CURRENT_SEASON_GRADE_CHANGE_DATA	gradeChangeData = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;

		//ポップアップを開く
		Menu.MenuSubRoot.OpenPopup(14, null, false);

		//ポップアップ内容
		GameObject popup = this.gameObject.transform.Find("../login_greadup(Clone)").gameObject;

		//ポップアップボタン
		ButtonObject buttonObj = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>() as ButtonObject;		//ポップアップボタン
		// OK sends 50000, which selectCallback matches before its broader achievement range.
		if(buttonObj != null)
		{
			buttonObj.callBackParam	= (int)HOME_SEQ.GRADEUP_POPUP;
			buttonObj.callBack		= selectCallback;
			buttonObj.enableBack();
		}

		// 最高到達グレードレベルを使用した場合は最高グレードレベルの取り扱いが変更になります
		var maxGradeLevel = SCAPI_UserProfile.GetHighestGradeLevelAllOfSeason();
		// The grade-up event is armed only when the new level equals the highest level across all
		// seasons and exactly one valid point entry sits at that level. Otherwise the flag keeps
		// its previous value.
		if(maxGradeLevel == gradeChangeData.gradeLevelAfter)
		{
			// 最高到達グレードレベル保持量を取得
			var validPoint = SCAPI_UserProfile.GetValidPointList();
			var count = validPoint.Count(_point => _point.grade_level == maxGradeLevel);

			// 最高到達グレードレベルから初回一度のみイベント再生
			// 複数保持している場合は次のレベルになりイベント再生の必要はないので処理しない
			m_isExcuteGradeUpEvent = count == 1;
		}

		// 表示一つ前のグレードエンブレム
		MenuUtil.SpriteName(popup, "pos/emblem_before", string.Format("grade_{0:D2}", gradeChangeData.gradeLevelBefore));
		// 表示現在のグレードエンブレム
		MenuUtil.SpriteName(popup, "pos/emblem", string.Format("grade_{0:D2}", gradeChangeData.gradeLevelAfter));

		// グレードレベルアップ由来のアイテム表示
		if (gradeChangeData.gradeLevelUpRewardInfo.Count > 0)
		{
			// 一つしかこないはず
			SCAPI_Login._gradeLevelUpRewardInfo	gradeLevelUpRewardInfo = gradeChangeData.gradeLevelUpRewardInfo[0];

			// アイテムテキスト
			UILabel	labelObj = popup.transform.FindChild("pos/item_txt").GetComponent<UILabel>() as UILabel;
			// Only the first reward entry is shown. The label reads name×amount, and a category
			// not listed here leaves the label text as it was.
			switch(gradeLevelUpRewardInfo.item_category)
			{
				case (int)SaveData.ITEM_CATEGORY.GEM:		labelObj.text = string.Format("{0}×{1}", SaveData.GetItemCategoryName(gradeLevelUpRewardInfo.item_category), gradeLevelUpRewardInfo.game_gem); break;
				case (int)SaveData.ITEM_CATEGORY.COIN:		labelObj.text = string.Format("{0}×{1}", SaveData.GetItemCategoryName(gradeLevelUpRewardInfo.item_category), gradeLevelUpRewardInfo.game_coin); break;
				case (int)SaveData.ITEM_CATEGORY.GACHA_P:	labelObj.text = string.Format("{0}×{1}", SaveData.GetItemCategoryName(gradeLevelUpRewardInfo.item_category), gradeLevelUpRewardInfo.gacha_point); break;
				case (int)SaveData.ITEM_CATEGORY.DIVER:		labelObj.text = string.Format("{0}×{1}", gradeLevelUpRewardInfo.diver_info.name, gradeLevelUpRewardInfo.item_amount); break;
				case (int)SaveData.ITEM_CATEGORY.ITEM:		labelObj.text = string.Format("{0}×{1}", gradeLevelUpRewardInfo.item_info.item_name, gradeLevelUpRewardInfo.item_amount); break;
			}

			// アイテム画像表示
			var iconObj = popup.transform.Find("pos/faceicon_pos/faceicon_for_list_simple").gameObject;
			// Divers get a face icon, element icon and frame, and rarity frame from the diver
			// data, and card selections use MakeCSItem. Every other category hides those parts and
			// shows the item icon sprite in its color.
			if(gradeLevelUpRewardInfo.item_category == (int)SaveData.ITEM_CATEGORY.DIVER)	// ダイバー
			{
				// ダイバーアイコン
				var diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[gradeLevelUpRewardInfo.diver_info.id];
				if(iconObj != null)
				{
					MenuUtil.TextureASync(iconObj, "faceicon", "chF_" + string.Format("{0:D4}", diverData.image_id));
					MenuUtil.SpriteName (iconObj, "atb_icon",  "atb_icon_48_"  + ElementUtil.Suffix((ELEMENT)diverData.attribution));
					MenuUtil.SpriteName (iconObj, "atb_frame", "atb_frame_"    + ElementUtil.Suffix((ELEMENT)diverData.attribution));
					MenuUtil.SpriteName (iconObj, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diverData.rarity));
				}
			}
			else if(gradeLevelUpRewardInfo.item_category == (int)SaveData.ITEM_CATEGORY.CARD_SELECTION)	// カード
			{
				// カードアイコン
				if(iconObj != null)
				{
					FaceIconSimpleObject	faceIconSimpleObj = iconObj.GetComponent<FaceIconSimpleObject>() as FaceIconSimpleObject;
					faceIconSimpleObj.MakeCSItem(gradeLevelUpRewardInfo.diver_info.id);
				}
			}
			else
			{
				// Item,Gem,Coin,GachaPoint用の書き換え
				MenuUtil.Active					(iconObj, "faceicon",    false);
				MenuUtil.Active					(iconObj, "atb_icon",    false);
				MenuUtil.Active					(iconObj, "atb_frame",   false);
				MenuUtil.Active					(iconObj, "rare_frame",  false);
				MenuUtil.SpriteName				(iconObj, "icon_mat",    SaveData.GetIconSpriteName(gradeLevelUpRewardInfo.item_icon));
				MenuUtil.WidgetColor			(iconObj, "icon_mat",    SaveData.GetIconSpriteColor(gradeLevelUpRewardInfo.item_icon));
			}
		}
		// グレードレベルアップ由来のアイテムが無い場合は非表示
		else
		{
			// Without a reward, the reward texts and icon are hidden and only the two emblems
			// remain.
			MenuUtil.Active(popup, "pos/info_txt" , false);
			MenuUtil.Active(popup, "pos/info_txt2", false);
			MenuUtil.Active(popup, "pos/item_txt" , false);
			MenuUtil.Active(popup, "pos/faceicon_pos" , false);
		}

		Menu.Instance.IsLock = true;
		SubSeq++;
	}

	////////////////////////////////////////////////////////////////////////////////////
	void UpdateGradeLevelUpPopup()
	{

		switch(SubSeq)
		{
		case 0:
			//初期化处理
			InitGradeLevelUpPopup();
			break;
		
		case 1:
			////タッチ待ち
			break;
		
		case 2:
			// If the event is armed and Start reports true, the scene changes to the event and
			// SubSeq parks at 4 without closing the popup. Otherwise control falls through to the
			// normal close.
			if (m_isExcuteGradeUpEvent)
			{
				m_isExcuteGradeUpEvent = false;	// 一回だけ

				EventManager em = SingletonMonoBehaviour<EventManager>.Instance;
				var key = "ranking_grade_up";
				// The event path is the new grade level.
				var path = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA.gradeLevelAfter;
				var isEvent = em.Start(key, path);

				if (isEvent)
				{
					SingletonMonoBehaviour<ServerClient>.Instance.RequestBackgroundApi();

					em.reserveEventTrigger = key;
					em.Request(key, path);

					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpEvent");

					SubSeq = 4;
					break;
				}
			}
			//ポップアップ終了
			Menu.MenuSubRoot.ClosePopup();
			SubSeq++;
			// SubSeq 3 resumes after the 20-count wait.
			SetWait((int)HOME_SEQ.GRADEUP_POPUP, 20);
			break;
		
		case 3:
			//解放
			Menu.Instance.IsLock = false;
			// Clearing bGradeLevelUp releases checklist step 4.
			bGradeLevelUp = false;
			Seq = (int)HOME_SEQ.HOME;
			SubSeq = 1;		//ボタン入力対応状態にする
			break;
		// This method never moves SubSeq out of 4.
		case 4:
			// wait for event trigger
			break;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	void InitSeasonChangePopup()
	{
		//ポップアップ
		SCAPI_Login._CURRENT_SEASON_GRADE_CHANGE_DATA	gradeChangeData = SCAPI_Login.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;

		//ポップアップを開く
		Menu.MenuSubRoot.OpenPopup(15, null, false);

		//ポップアップ内容
		GameObject popup = this.gameObject.transform.Find("../login_season_change(Clone)").gameObject;

		//ポップアップボタン
		ButtonObject buttonObj = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>() as ButtonObject;
		if(buttonObj != null)
		{
			buttonObj.callBackParam	= (int)HOME_SEQ.SEASON_CHANGE_POPUP;
			buttonObj.callBack		= selectCallback;
			buttonObj.enableBack();
		}

		// Looks up the current season by the change data's seasonId, then the season it was based
		// on, then the user's grade point entry for that earlier season. Both season lookups are
		// dereferenced directly, so both seasons must exist in the list.
		var seasonDataList = SCAPI_GameDataGradeSeason.Data.GAME_DATA.gameDataGradeSeason;

		// 現在設定したシーズンを取得
		var currentSeasonData = seasonDataList.FirstOrDefault(data => data.season_id == gradeChangeData.seasonId);

		// 基準となった前のシーズン
		var prevSeasonData = seasonDataList.FirstOrDefault(data => data.season_id == currentSeasonData.change_base_season_id);

		// ポップアップの表示情報の作成
		// 前のシーズンのグレードレベルを取得
		var gradePointList = SCAPI_UserProfile.Data.USER_PROFILE.gradePointList;
		var prevGradePoint = gradePointList.FirstOrDefault(data => data.season_id == prevSeasonData.season_id);

		var server = SingletonMonoBehaviour<ServerClient>.Instance;
		// シーズン名のロカするためポップアップ(prefab)側のPopupクラスに回遊して作成する
		LoginSeasonChangePopup loginSeasonChangePopup = popup.GetComponent<LoginSeasonChangePopup>();
		// The earlier season's level falls back to 0 when the user has no grade point entry for
		// it. Start and end times are converted to local time before display.
		loginSeasonChangePopup.Init(
			prevSeasonData.season_name,
			prevGradePoint != null ? prevGradePoint.grade_level : 0,
			currentSeasonData.season_name,
			gradeChangeData.gradeLevelAfter,
			server.GetDateTime(currentSeasonData.season_start_at).ToLocalTime(),	// サーバーから受け取るUTCの他はLocalの時間使う
			server.GetDateTime(currentSeasonData.season_end_at).ToLocalTime()	// サーバーから受け取るUTCの他はLocalの時間使う
		);

		Menu.Instance.IsLock = true;
		SubSeq++;
	}

	////////////////////////////////////////////////////////////////////////////////////
	void UpdateSeasonChangePopup()
	{
		switch(SubSeq)
		{
		case 0:
			//初期化处理
			InitSeasonChangePopup();
			break;
		
		case 1:
			////タッチ待ち
			break;
		
		case 2:
			//ポップアップ終了
			Menu.MenuSubRoot.ClosePopup();
			SubSeq++;
			SetWait((int)HOME_SEQ.SEASON_CHANGE_POPUP, 20);
			break;

		case 3:
			//解放
			Menu.Instance.IsLock = false;
			// Clearing bSeasonChange releases checklist step 5.
			bSeasonChange = false;
			Seq = (int)HOME_SEQ.HOME;
			SubSeq = 1;		//ボタン入力対応状態にする
			break;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	public static void webViewCallback(string msg, int _id, int _param)
	{
		// Receives a target SUB_MENU id and a parameter. It always closes the popup first, and an
		// id of -1 means stay on the current menu.
		var menu = Menu.MenuSubRoot;
		menu.ClosePopup();

		if (_id == -1) return;

		SUB_MENU next = (SUB_MENU)_id;
		switch (next)
		{
		case SUB_MENU.MENU_SPECIAL_ROOT:
			// Sets isWebViewSpecial when the current tab is one of the special-stage or substory
			// screens listed below.
			switch ((SUB_MENU)menu.Tab)
			{
			case SUB_MENU.MENU_SPECIAL_SELECT:
			case SUB_MENU.MENU_SPECIAL_LEVEL:
			case SUB_MENU.MENU_SUBSTORY_ROOT:
			case SUB_MENU.MENU_SUBSTORY_LEVEL:
				menu.isWebViewSpecial = true;
				break;
			}
			menu.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_ROOT, false, 20);
			// A positive param selects that event master, marks it cleared and sets stage 0. Zero
			// or less resets the special stage type and the event fields to 0.
			if (_param > 0)
			{
				SingletonMonoBehaviour<GlobalParamObject>.Instance.GameCleard = true;
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID = _param;
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID = 0;
			}
			else
			{
				//準備中扱いの表示になるように初期化
				SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType = 0;

				SingletonMonoBehaviour<GlobalParamObject>.Instance.GameCleard = false;
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID = 0;
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID = 0;
			}
			break;
		case SUB_MENU.GACHA_ROOT:
			// The gacha target travels as the param's decimal string; for example 12 becomes "12".
			SingletonMonoBehaviour<GlobalParamObject>.Instance.gachaWebID = _param.ToString();
			menu.ChangeMenu(_id, false, 20);
			break;
		default:
			menu.ChangeMenu(_id, false, 20);
			break;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	void openNoticeView()
	{
		// Opens the notice URL in a webview popup and points the webview's callback at
		// webViewCallback.
		Menu.MenuSubRoot.OpenPopup(13, SCAPI_Config.Data.GAME_CONFIG.webview_url_notice);
		var webview = MenuSubRoot.MPopup.Object.transform.Find("../webview(Clone)").gameObject;
		if (webview)
		{
			WebViewController obj = webview.GetComponentInChildren<WebViewController>() as WebViewController;
			obj.callback = MenuHomeRoot.webViewCallback;
		}
		// Records the notice time and hides the notice badge.
		MenuUtil.UpdateNoticeTime();
		MenuUtil.Active(gameObject, "buttons/btn_infomation/badge_pos", false);
	}

	////////////////////////////////////////////////////////////////////////////////////
	void SetWait(int nextSeq, int Count)
	{
		// Enters WAITE for Count + 1 Update frames, then resumes nextSeq. SubSeq is left as it is,
		// so the resumed state continues from its current step.
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)HOME_SEQ.WAITE;
	}

	////////////////////////////////////////////////////////////////////////////////////
	void selectCallback(int idx, int param)
	{
		// Input is dropped while the menu is changing, during a wait, and while a checklist step
		// holds bLock.
		if ( Menu.MenuSubRoot.IsMoveMenu() || Seq == (int)HOME_SEQ.WAITE ) {
			return;
		}

		if (bLock) return;
		// -2 is accepted and does nothing.
		if (param == -2)
		{
		}
		else if (param >= 0 && param < 10)
		{
			// Home buttons work only in HOME, so they do nothing during popups and the achievement
			// or quit screens.
			if (Seq != (int)HOME_SEQ.HOME) return;

			switch (param)
			{
			case 0:
				{
					Menu.Instance.ActiveHeader(false);
					Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.PRESENTBOX_ROOT, false, 20);
					//プレゼントボックスを開いた時に一度だけ呼ぶ
					SCAPI_PreloadPlacement.ShowPlacement("open_presentbox");
				} break;
			case 1: openNoticeView(); break;
			case 2:
				{
					Menu.Instance.ActiveHeader(false);
					Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SCORE_RANKING_ROOT, false, 20);
				} break;
			case 3:
				{
					Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_ROOT, false, 20);
					SingletonMonoBehaviour<GlobalParamObject>.Instance.ClearStageInfo();
				} break;
			// Param 4 has no action but still plays the OK sound.
			case 4: break;
			case 5:
				{
					Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.SHOP_ROOT, false, 20);
					Menu.Instance.bShopDCMode = true;
				} break;
			case 6: Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.GACHA_ROOT, false, 20); break;
			case 7:
				// The stars reward URL gets the total stars as its num query value; for example 15
				// stars append "?num=15".
				Menu.MenuSubRoot.OpenPopup(13, SCAPI_Config.Data.GAME_CONFIG.webview_url_stars_reward + "?num=" + SaveData.Data.TotalStars);
				var webview = MenuSubRoot.MPopup.Object.transform.Find("../webview(Clone)").gameObject;
				if(webview)
				{
					WebViewController obj = webview.GetComponentInChildren<WebViewController>() as WebViewController;
					obj.callback = webViewCallback;
				}
				break;

			case 8:	// デバッグオプション
				if (SingletonMonoBehaviour<ServerClient>.Instance.DebugOption)
				{
					SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpDebugOption");
					SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = (int)SUB_MENU.HOME_ROOT;
				}
				break;
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if (param >= 10 && param < (int)HOME_SEQ.INFORMATION)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if (param >= (int)HOME_SEQ.INFORMATION && param < (int)HOME_SEQ.CB_POPUP)
		{
			// 10000 to 19999 closes the current popup and returns to idle HOME.
			Menu.MenuSubRoot.ClosePopup();
			Seq = (int)HOME_SEQ.HOME;
			SubSeq = 1;		//ボタン入力対応状態にする
		}
		else if(param >= (int)HOME_SEQ.CB_POPUP && param < (int)HOME_SEQ.ACHIEVEMENT)
		{
			// Advances only from the waiting step, so extra taps, or taps before setup finishes,
			// only play the sound.
			if(SubSeq == 1)
			{
				SubSeq++;
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if(param == (int)HOME_SEQ.GRADEUP_POPUP)
		{
			// The grade-up and season-change checks come before the achievement range below, which
			// also contains 50000 and 60000. Moving them after it would send those OK buttons to
			// the achievement list.
			if(SubSeq == 1)
			{
				SubSeq++;
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if(param == (int)HOME_SEQ.SEASON_CHANGE_POPUP)
		{
			if(SubSeq == 1)
			{
				SubSeq++;
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if ( param >= (int)HOME_SEQ.ACHIEVEMENT && param < (int)HOME_SEQ.END )
		{
			// Remaining values from 30000 up to 99998 open the achievement list, which is then
			// polled in the ACHIEVEMENT state.
			SingletonMonoBehaviour<MenuSystem>.Instance.ShowAchievementList();
			Seq = (int)HOME_SEQ.ACHIEVEMENT;
			SubSeq = 1;		//ボタン入力対応状態にする
		}
	}

	/// <summary>
	/// Picks one of four dialogue slots at random, never the same slot as last time, and falls back
	/// to the generic line when the chosen slot is null.
	/// </summary>
	private void SetDiverMessage()
	{
		//同じコメントが連続で出ないように番号を保持する（ランダムで同じコメントが２連続発生）
		int msgnum = 0;
		// Range(0, 4) yields 0 to 3; with oldMessageNo at 2, a draw of 2 is drawn again.
		do { msgnum = UnityEngine.Random.Range(0, 4); }
		while (msgnum == oldMessageNo);
		
		string msg = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "hr_diver_dialogue");

		switch(msgnum)
		{
		case 0:
			if(viewDiver.home_words1 != null)
			{
				msg = viewDiver.home_words1;
			}
			break;
		case 1:
			if(viewDiver.home_words2 != null)
			{
				msg = viewDiver.home_words2;
			}
			break;
		case 2:
			if(viewDiver.home_words3 != null)
			{
				msg = viewDiver.home_words3;
			}
			break;
		case 3:
			if(viewDiver.home_words4 != null)
			{
				msg = viewDiver.home_words4;
			}
			break;
		}

		// The bubble is hidden only when even the generic line is null.
		if(msg != null)
		{
			messageObj.SetActive(true);
			messageLabel.Reset(msg);
		}
		else
		{
			messageObj.SetActive(false);
		}
		
		oldMessageNo = msgnum;
	}

	/// <summary>
	/// Tapping the diver shows a line from a different slot than the current one.
	/// </summary>
	public void OnClick_Diver()
	{
		SetDiverMessage();
	}
}
