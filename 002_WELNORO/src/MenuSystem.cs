/*
 * Runs the in-battle pause menu and also some global per-frame state. Each Update first recomputes
 * stamina (ap) recovery against the server clock. While paused, it then routes input through a
 * small state machine: TOP, OPTION, POPUP and POPUP2. Pause() shows the window and pauses sound
 * and diver input. Button callbacks move between the top menu, the volume/ATB options screen and a
 * two-step leave confirmation. That confirmation ends by raising an exit flag, which IsExit hands
 * out once. Separately, the class keeps a registry of buttons to decide which is frontmost, an
 * application-quit popup, and thin wrappers over the achievement object created in Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 戦闘メニュー画面
/// </summary>
public class MenuSystem : SingletonMonoBehaviour<MenuSystem>{
	// ポーズスライダーサウンドタイプ
	public enum TYPE_SLIDER
	{
		/// <summary>
		/// The index of each entry is used for the slider array, for typeSliderName and as a
		/// SaveData.VOLUME_ID cast, so the order must match those. COUNT sizes the slider array and
		/// bounds the loops.
		/// </summary>
		BGM = 0 ,
		SE ,
		VOICE ,
	    COUNT ,
	} ;

	// ポーズ切り替えボタン
	public enum TYPE_FLICK
	{
		ATB = 0 ,
		COUNT ,
	} ;
	/// <summary>
	/// Child object names under the options root, indexed by TYPE_SLIDER. This array must keep the
	/// same order and length as that enum.
	/// </summary>
	private string[]		typeSliderName = {
		"music" ,
		"fx" ,
		"voice" ,
	};
	/// <summary>
	/// Child name for the switch, indexed by TYPE_FLICK; only index 0 is read.
	/// </summary>
	private string[]		typeFlickName = {
		"atb" ,
	};

	/// <summary>
	/// Half the travel of the switch knob. The knob rests at +52 when the ATB is shown and at -52
	/// when HIDE_ATB is set.
	/// </summary>
	private const float c_halfDist = 52;

	// ポーズ操作ステート
	private enum PAUSE_STATE
	{
		NONE = 0 ,
		TOP ,
		OPTION ,
		POPUP ,
        POPUP2 ,
	} ;
	/// <summary>
	/// NONE whenever the pause menu is closed; pauseUpdate reads it only while bPause is true.
	/// </summary>
	private PAUSE_STATE					pauseState = PAUSE_STATE.NONE;
	private	UISlider[] 					slider = new UISlider[(int)TYPE_SLIDER.COUNT];
    private GameObject                  optionFlickObj = null;
	private	FlickButtonObject 			flick;
	private	GameObject                  pause = null;
	private	GameObject                  pause_yn = null;
	private	bool                        bPause = false;
	private	bool                        bCleard = false;
	/// <summary>
	/// Set only when the second leave confirmation is accepted. It blocks further popup callbacks
	/// and is consumed by IsExit.
	/// </summary>
	private	bool                        bExit = false;
	private GooglePlayAchievement		googlePlay = null;
	private GameObject                  app_end_yn = null;

	/// <summary>
	/// Buttons registered by RegistButton, in registration order, which IsForeground relies on.
	/// </summary>
	private List<GameObject> buttonList = new List<GameObject>();

	[HideInInspector][SerializeField] public MenuUtil menuUtil = new MenuUtil();	// ユーティリティメソッドを包括したクラス
	[SerializeField][HideInInspector]		public Tips		tips = new Tips();		// ヒントメニューデータ

	/// <summary>
	/// A duplicate copy from a newly loaded scene destroys itself, but first makes the surviving
	/// instance run Init again so that pause is looked up in the new scene. Tips are loaded only
	/// once, by the first instance.
	/// </summary>
	public void Awake()
	{
		if( this != SingletonMonoBehaviour<MenuSystem>.Instance ) {
			Destroy( gameObject );
			SingletonMonoBehaviour<MenuSystem>.Instance.Init();
		} else {
			DontDestroyOnLoad( gameObject );
			Init();
			tips.LoadTips();
		}
	}

	void Start()
	{
		ResetGooglePlay();
	}

	public void ResetGooglePlay()
	{
		googlePlay = new GooglePlayAchievement();
		googlePlay.Start();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		// If the panel or window is not found, pause keeps its previous value. On the 5x8 aspect,
		// the blackmat widget is resized to the full screen size.
		GameObject panel = GameObject.Find("Panel_Center_Center");
		if (panel != null) {
			Transform trans = panel.transform.Find("pause_window_2");
			if (trans != null) {
				pause = trans.gameObject;
				if (RootViewController.aspect5x8) {
					MenuUtil.WidgetSize(pause, "blackmat", RootViewController.fw, RootViewController.fh);
				}
			}
		}
	}

	/// <summary>
	/// 時間文字列取得
	/// </summary>
	public static string TimeToString(int time)
	{
		// Example: 3725 becomes hour 1, minutes 2, second 5, giving "1:02:05", while 125 gives
		// "2:05". Hours wrap modulo 24, so 90000 (25 hours) gives "1:00:00".
		string temp = String.Empty;
		int hour    = time / 3600 % 24;
		int minutes = time / 60   % 60;
		int second  = time        % 60;

		if( hour > 0 ) {
			temp += hour.ToString()+":";
			temp += String.Format("{0:D2}",minutes)+":";
		} else {
			if( minutes >= 0 ) {
				temp += minutes.ToString()+":";
			}
		}
		temp += String.Format("{0:D2}",second);

		return temp;
	}

	/// <summary>
	/// 毎Updateの更新を行います
	/// </summary>
	void Update()
	{
		// AP recovery is measured from the anchor ap_recovery_at. With interval 300, anchor 1000
		// and now 1700, apTime is 700. One point is added and the anchor becomes 1300; the next
		// frame sees 400 and adds another.
		SaveData.GameData sv = SaveData.Data;
		sv.playTimeNow = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
		if (sv.ap < sv.apMax) {
			sv.apTime = sv.playTimeNow - sv.ap_recovery_at;
			// A server time earlier than the anchor restarts the count from now instead of leaving
			// a negative elapsed time.
			if( sv.apTime < 0.0d ) {
				sv.ap_recovery_at = sv.playTimeNow;
				sv.apTime = 0.0d;
			}
			// Only one point is added per frame, and the anchor moves forward by one interval, so
			// any time beyond one interval is carried over to later frames.
			if( sv.apTime >= sv.ap_recovery_interval ) {
				sv.ap++;
				sv.ap_recovery_at += (long)sv.ap_recovery_interval;
			}
		}
		else {
			// At or above the maximum, the anchor tracks the current time, so a full interval is
			// needed after ap next drops below apMax.
			sv.apTime = 0.0d;
			sv.ap_recovery_at = sv.playTimeNow;
		}

		menuUtil.Update();

		// ポーズ中の操作更新
		if (bPause) {
			pauseUpdate();
		}
	}

	/// <summary>
	/// ポーズ更新を行います
	/// </summary>
	private void pauseUpdate()
	{
		// Escape in TOP acts like the leave button (idx 2), and in either popup it acts like "No"
		// (param 0). OPTION instead polls the controls every frame.
		switch (pauseState) {
		case PAUSE_STATE.TOP:
			// バックキー
			if (Input.GetKeyDown(KeyCode.Escape)) {
				selectCallback(2, 0);
			}
			break;

		case PAUSE_STATE.OPTION:
			// Volumes are written to SaveData every frame while the options screen is open, not on
			// leaving it.
			UpdateOptionButton( slider , optionFlickObj , flick );
			break;

		case PAUSE_STATE.POPUP:
			// バックキー
			if (Input.GetKeyDown(KeyCode.Escape)) {
				selectCallback_YN(0, 0);
			}
			break;

        case PAUSE_STATE.POPUP2:
            // バックキー
            if (Input.GetKeyDown(KeyCode.Escape)) {
                selectCallback_YN2(0, 0);
            }
            break;
		}
	}

	/// <summary>
	/// ステージスタート
	/// </summary>
	public void StageStart()
	{
		bCleard = false;
	}

	/// <summary>
	/// ステージクリアを反映
	/// </summary>
	public void StageCleard()
	{
		bCleard = true;
	}

	/// <summary>
	/// ステージクリアしたのかどうか返します
	/// </summary>
	/// <returns></returns>
	public bool IsStageCleard()
	{
		return bCleard;
	}

	/// <summary>
	/// ステージクリアをリセットします
	/// </summary>
	public void StageCleardReset()
	{
		bCleard = false;
	}

	/// <summary>
	/// サウンドオプションのボタン初期化
	/// </summary>
	public void InitOptionButton( ref UISlider[] slider, ref GameObject flickObj , ref FlickButtonObject flickButton , GameObject parent , string rootName )
	{
		// Maps each saved volume, an integer percent, onto a 0..1 slider where 1 equals twice the
		// sound's default. Example: default 0.5 gives a base of 1.0, so a saved 50 becomes 0.5.
		// Values above the base are clamped to 1. The output arrays and objects are filled through
		// ref for the caller to keep.
		for( int i=0 ; i<(int)TYPE_SLIDER.COUNT ; ++i )
		{
            string soundName = rootName + "/" + typeSliderName[i];
            GameObject optionParts = parent.transform.Find(soundName).gameObject;
            if (optionParts != null) {
                Transform volumeSld = optionParts.transform.Find("volume_slider/Slider");
                if (volumeSld != null) {
				    slider[i] = volumeSld.GetComponent<UISlider>();
				    if ( slider[i] != null ) {
					    float volumeDefaultMaxBase = SingletonMonoBehaviour<SoundManager>.Instance.GetVolumeDefault( (SaveData.VOLUME_ID)(i) ) * 2.0f;
					    int saveVol = SaveData.GetVolume( (SaveData.VOLUME_ID)(SaveData.VOLUME_ID.VOLUME_BGM + i) );
					    float saveVolNrm = (((float)saveVol) * 0.01f) / volumeDefaultMaxBase;
					    slider[i].value = Mathf.Clamp( saveVolNrm , 0.0f , 1.0f );
				    }
                }
			}
		}

		string flickName = rootName + "/" + typeFlickName[0];
		flickObj = parent.transform.Find(flickName).gameObject;
		if (flickObj != null) {
			Transform flickTrans = flickObj.transform.Find( "switch" );
			if( ( flickTrans != null ) ) {
				flickButton = flickTrans.GetComponent<FlickButtonObject>();
				if( flickButton != null ) {
					// Parameter 0 is what selectCallbackFlick routes to Check.
					flickButton.callBackParam = 0;
					// The switch shows "on" when HIDE_ATB is clear.
					SwitchOptionButton( ( SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB) == false ) , flickObj );
				}
			}
		}
	}

	/// <summary>
	/// フリックボタンの方向切り替え
	/// </summary>
	public void SwitchOptionButton( bool flag , GameObject obj )
	{
		// flag true shows the "on" label, hides "off" and moves the knob to +c_halfDist; false
		// does the reverse.
		if( obj != null ) {
			UILabel label;

			label = obj.transform.Find("switch/on").GetComponent<UILabel>();
			if( label ) {
				label.gameObject.SetActive( flag ? true : false );
			}
			label = obj.transform.Find("switch/off").GetComponent<UILabel>();
			if( label ) {
				label.gameObject.SetActive( flag ? false : true );
			}

			UISprite sprite = obj.transform.Find("switch/switch_move").GetComponent<UISprite>();
			if( sprite ) {
				sprite.transform.localPosition = new Vector3( flag ? c_halfDist : -c_halfDist , 0.0f , 0.0f );
			}
		}
	}


	/// <summary>
	/// ポーズメニューのボタンが押された動作
	/// </summary>
	private void selectCallback(int idx, int param)
	{
		// idx tells the buttons apart: 1 resumes, 2 opens the leave confirmation, 3 opens options,
		// and 4 returns from options. 4 comes from the back binding set by enableBack(4) in case
		// 3.
		switch (idx) {
			// OPTION -> TOP
			case 4:
				bExit = false;
				pause.GetComponent<Animator>().SetTrigger("pause");
				pauseState = PAUSE_STATE.TOP;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				ButtonsObject bo1 = pause.GetComponent<ButtonsObject>();
				if( bo1 != null ) {
					bo1.disableBack();
				}

				break;

			// TOP -> OPTION
			case 3:
				bExit = false;
				pause.GetComponent<Animator>().SetTrigger("option");
				InitOptionButton( ref slider , ref optionFlickObj , ref flick , pause , "option_parts" );
				// The flick callback is assigned only if none is set, so entering options again
				// keeps the existing delegate.
				if( flick != null && flick.callBack == null ) {
					flick.callBack = selectCallbackFlick;
				}
				pauseState = PAUSE_STATE.OPTION;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				ButtonsObject bo = pause.GetComponent<ButtonsObject>();
				if( bo != null ) {
					bo.enableBack(4);
				}

				break;

			// ゲーム終了
			case 2:
				// A new confirmation popup is created from the prefab each time this case runs.
				GameObject  target    = GameObject.Find("Panel_Center_Center");
				GameObject  prefab_yn = Resources.Load("menu/menu_common/common_popup_2btn_small") as GameObject;
				pause_yn = NGUITools.AddChild(target, prefab_yn);
				MenuUtil.SetLayer( pause_yn, prefab_yn.layer );
				MenuUtil.LabelText( pause_yn, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pause_yn"), false );

				ButtonObject btnYes = pause_yn.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
					btnYes.callBackParam = 1;
					btnYes.callBack      = selectCallback_YN;

				ButtonObject btnNo  = pause_yn.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
					btnNo.callBackParam = 0;
					btnNo.callBack      = selectCallback_YN;

				MenuUtil.SetBool( pause_yn, null, "switch", true );

				pauseState = PAUSE_STATE.POPUP;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				break;

			// ゲーム再開
			case 1:
				// Resume is ignored unless the top menu is showing, so it cannot fire under a
				// popup or the options screen.
				if (pauseState != PAUSE_STATE.TOP) {
					return;
				}
				bExit = false;
				pause.GetComponent<Animator>().SetTrigger("end");

				// Undoes the sound pause and diver lock applied in Pause.
				SingletonMonoBehaviour<SoundManager>.Instance.Pause( false );
				SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetDiversLockAll( false );
				bPause = false;
				pauseState = PAUSE_STATE.NONE;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				break;
		}
	}

	/// <summary>
	/// フリックボタンが操作された動作
	/// </summary>
	private void selectCallbackFlick( int dir , int param , float time )
	{
		switch( param ) {
			case 0:
				Check( dir , time , optionFlickObj );
				break;
		}
	}

	public void Check( int dir, float time , GameObject obj )
	{
		// flag is the current HIDE_ATB value (true means hidden), and the branches below compute
		// the new one.
		bool flag = SaveData.TestFlag( SaveData.SYSTEM_FLAG.HIDE_ATB );
		// dir 0 is a tap and simply toggles.
		if( dir == 0 ) {
			flag = flag ? false:true;
		} else {
			// A quick flick toggles only toward the other side. A positive flick while hidden
			// shows the ATB, and a negative flick while shown hides it; a flick toward the current
			// side changes nothing.
			if( time < 0.2f ) {
				// 切り替えている方向では切り替えない
				if( ( 0 < dir && flag ) || ( dir < 0 && flag == false ) ) {
					flag = flag ? false:true;
				}
			} else if ( optionFlickObj != null ){
				// A slow drag is decided by where the knob was left: left of centre hides, right
				// of centre shows, and exactly 0 keeps the current value.
				UISprite sprite = obj.transform.Find("switch/switch_move").GetComponent<UISprite>();
				if( sprite ) {
					float pos = sprite.transform.localPosition.x;
					if( pos < 0.0f ) {
						flag = true;
					} else if( 0.0f < pos ) {
						flag = false;
					}
				}
			}
		}

		// The switch visuals are set before the flag is saved so that both reflect the same value.
		SwitchOptionButton( ( flag == false ) , obj );
		if( flag ) {
			SaveData.SetFlag( SaveData.SYSTEM_FLAG.HIDE_ATB );
		} else {
			SaveData.ClearFlag( SaveData.SYSTEM_FLAG.HIDE_ATB );
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// サウンドオプションの更新
	/// </summary>
	public void UpdateOptionButton( UISlider[] sliderObj , GameObject optionObj , FlickButtonObject flickObj )
	{
		// スライダー
		for( int i=0 ; i<(int)TYPE_SLIDER.COUNT ; ++i )
		{
			// This is the inverse of the mapping in InitOptionButton, with vol = slider * 2 *
			// default stored as a truncated percent. Example: default 0.5 and slider 0.75 save 75.
			if( sliderObj[i] != null ) {
				float volumeDefaultMaxBase = SingletonMonoBehaviour<SoundManager>.Instance.GetVolumeDefault( (SaveData.VOLUME_ID)(i) ) * 2.0f;
				float vol = Mathf.Lerp( 0.0f , volumeDefaultMaxBase , sliderObj[i].value );
				SaveData.SetVolume( (SaveData.VOLUME_ID)(i) , (int)( vol * 100.0f ) );
			}
		}

		// フリックボタン
		if( flickObj != null && flickObj.IsTap()) {
			// While the switch is held, the knob follows the drag offset from its rest side,
			// clamped to the track. Example: hidden (rest -52) with a drag of +30 puts it at -22.
			UISprite sprite = optionObj.transform.Find("switch/switch_move").GetComponent<UISprite>();
			if( sprite != null ) {
				bool flag = SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);
				float posBase = flag ? -c_halfDist : c_halfDist;
				float pos = posBase + flickObj.GetDir();
				pos = Mathf.Clamp( pos , -c_halfDist , c_halfDist );
				sprite.transform.localPosition = new Vector3( pos , 0.0f , 0.0f );
			}
		}
	}

	/// <summary>
	/// ゲーム終了の確認選択肢動作
	/// </summary>
	/// <param name="idx"></param>
	/// <param name="param"></param>
	void selectCallback_YN( int idx , int param )
	{
		// Ignored once the second confirmation is up or the exit has been accepted. Cancel returns
		// to TOP, while Yes replaces this popup with a second one answered by selectCallback_YN2.
		if (pause_yn == null || pauseState == PAUSE_STATE.POPUP2 || bExit) {
			return;
		}

		MenuUtil.SetBool( pause_yn, null, "switch", false );

		switch (param) {
			// キャンセル
			case 0:
				MenuUtil.DestroyObject( pause_yn, 10 );
				pauseState = PAUSE_STATE.TOP;
				
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_backicon");
				// Clearing the reference makes later calls return early until a new popup is
				// created.
				pause_yn = null;
				break;

			// YES
			case 1:
				MenuUtil.DestroyObject( pause_yn, 10 );

				GameObject target     = GameObject.Find("Panel_Center_Center");
				GameObject prefab_yn  = Resources.Load("menu/menu_common/common_popup_2btn_small") as GameObject;
				         pause_yn     = NGUITools.AddChild(target, prefab_yn);
				MenuUtil.SetLayer( pause_yn, prefab_yn.layer );
				MenuUtil.LabelText( pause_yn, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gf_continue_yn_info"), false );


				ButtonObject btnYes = pause_yn.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
					btnYes.callBackParam = 1;
					btnYes.callBack      = selectCallback_YN2;

				ButtonObject btnNo  = pause_yn.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
					btnNo.callBackParam = 0;
					btnNo.callBack      = selectCallback_YN2;

				MenuUtil.SetBool( pause_yn, null, "switch", true );
				pauseState = PAUSE_STATE.POPUP2;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				break;
		}
	}

    /// <summary>
    /// コンティニュー可能で終了する場合の選択肢動作
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="param"></param>
    void selectCallback_YN2(int idx, int param) {
        // Cancel rebuilds the first confirmation and goes back to POPUP. Yes commits the exit,
        // ends the pause state and plays the end animation.
        if (pause_yn == null || bExit || pauseState == PAUSE_STATE.NONE) {
            return;
        }

        MenuUtil.SetBool(pause_yn, null, "switch", false);

        switch (param) {
            // キャンセル
            case 0:
                MenuUtil.DestroyObject(pause_yn, 10);

                {
                    GameObject target = GameObject.Find("Panel_Center_Center");
                    GameObject prefab_yn = Resources.Load("menu/menu_common/common_popup_2btn_small") as GameObject;
                    pause_yn = NGUITools.AddChild(target, prefab_yn);
                    MenuUtil.SetLayer(pause_yn, prefab_yn.layer);
                    MenuUtil.LabelText(pause_yn, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pause_yn"), false);

                    ButtonObject btnYes = pause_yn.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
                    btnYes.callBackParam = 1;
                    btnYes.callBack = selectCallback_YN;

                    ButtonObject btnNo = pause_yn.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
                    btnNo.callBackParam = 0;
                    btnNo.callBack = selectCallback_YN;

                    MenuUtil.SetBool(pause_yn, null, "switch", true);
                    pauseState = PAUSE_STATE.POPUP;

                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
                break;

            // YES
            case 1:
                {
                    LobiWrapper lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;
                    // Recording is stopped and posted only when recording is usable, the stage is
                    // not an event IP stage, and capture is running.
                    if (lobi.CanUseRecord() && !SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageIPFlag && Beltelio.Lobi.SDK.LobiRecBridge.IsCapturing()) {
                        lobi.RecordStop();
                        lobi.PostMovie(LobiWrapper.PostType.LOSE);
                    }
                }

                // IsExit reports this flag once to whoever polls it.
                bExit = true;
                pause.GetComponent<Animator>().SetTrigger("end");
                bPause = false;
                pauseState = PAUSE_STATE.NONE;

                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_ok");
                break;
        }
    }

	/// <summary>
	/// ポーズ開始
	/// </summary>
	public void Pause()
	{
		// Repeated calls while paused do nothing. pause must have been found by Init, or the lines
		// below fail.
		if (bPause) {
			return;
		}

		pause.SetActive(true);
		pause.GetComponent<Animator>().SetTrigger("start");

		// 戦闘音をストップ
		SingletonMonoBehaviour<SoundManager>.Instance.Pause( true );

		// ポーズUI用テキスト更新
		if(SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType > 0) {
			// Special stages show the chapter title in place of the stage number.
			MenuUtil.LabelText( pause, "pause_parts/stage_num", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.chapter_title, false );
		}
		else {
			MenuUtil.LabelText( pause, "pause_parts/stage_num", string.Format("Stage {0}", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo), false );		
		}
		EnemyManager enemyMng = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		// The wave count is shown one-based, so a displayed count of 0 with a maximum of 3 reads
		// "BATTLE 1/3".
		MenuUtil.LabelText( pause, "pause_parts/battle_num", string.Format("BATTLE {0}/{1}",(enemyMng.EnemyWaveCountDisp+1),enemyMng.EnemyWaveCountMaxDisp), false );
		MenuUtil.LabelText( pause, "pause_parts/stage_name", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.stage_name, false );

		// ポーズ中はダイバーをロック
		SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetDiversLockAll( true );

		// コールバック設定
		ButtonsObject bo = pause.GetComponent<ButtonsObject>();
		if( bo != null ) {
			bo.callBackParam = 0;
			// Every pause button reports to selectCallback with its own idx.
			bo.callBack      = selectCallback;
		}

		bPause = true;
		pauseState = PAUSE_STATE.TOP;
	}

	public bool IsPause()
	{
		return bPause;
	}

	public bool IsExit()
	{
		// Read-once: after returning true, it returns false until bExit is set again.
		bool flag = bExit;
		bExit = false;
		return flag;
	}

	public void RegistButton( GameObject obj ) {
		// Registering the same object twice has no effect, so one Unregister removes it.
		if( buttonList.Contains( obj ) == false ) {
			buttonList.Add( obj );
		}
	}

	public void UnregistButton( GameObject obj ) {
		buttonList.Remove( obj );
	}

	/// <summary>
	/// A button is foreground only if it has the highest layer among the non-null registered
	/// buttons and is the last registered with that layer. Example: with A on layer 5, then B and C
	/// on layer 8, only C is foreground.
	/// </summary>
	public bool IsForeground( GameObject button ) {
		if( 1 <= buttonList.Count ) {
			int layer = buttonList.Where( b => b != null ).Max( b => b.layer );

			if( button.layer == layer ) {
				if( buttonList.Where( b => b != null ).Last( b => b.layer == layer ) == button) {
					return true;
				}
			}
		}
		return false;
	}

	public bool IsPressBackKey_Android()
	{
		// The back key counts only when no event is active and no server or menu popup is open.
		if( SingletonMonoBehaviour<EventManager>.Instance != null && SingletonMonoBehaviour<EventManager>.Instance.IsActive() == false &&
			SingletonMonoBehaviour<ServerClient>.Instance != null && SingletonMonoBehaviour<ServerClient>.Instance.IsPopupShow() == false &&
			Menu.MenuSubRoot != null && Menu.MenuSubRoot.IsPopupActive() == false &&
			Menu.Instance.IsPopupActive() == false )
		{
			if( Input.GetKeyDown( KeyCode.Escape ) )
			{
				return true;
			}
		}
		return false;
	}

	public void CreateQuitPopup()
	{
		// Only one quit popup exists at a time. Yes is param 0 and No is param 1, which is the
		// reverse of the pause confirmations.
		if( app_end_yn == null ) {
			GameObject target     = GameObject.Find("Panel_Center_Center");
			GameObject prefab_yn  = Resources.Load("menu/menu_common/common_popup_2btn") as GameObject;
			        app_end_yn    = NGUITools.AddChild(target, prefab_yn);
			MenuUtil.SetLayer( app_end_yn, prefab_yn.layer );
			MenuUtil.LabelText( app_end_yn, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "app_end_yn" ), false );

			ButtonObject btnYes = app_end_yn.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
				btnYes.callBackParam = 0;
				btnYes.callBack      = selectCallbackQuit;

			ButtonObject btnNo  = app_end_yn.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
				btnNo.callBackParam = 1;
				btnNo.callBack      = selectCallbackQuit;

			btnNo.enableBack();
		}
	}

	private void selectCallbackQuit( int idx , int param )
	{
		// ポップアップを削除
		if( app_end_yn != null ) {
			// The popup is removed before either answer is handled.
			Destroy( app_end_yn );
			app_end_yn = null;
		}

		switch( param ) {
			// YES
			case 0:
				// ゲーム終了
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				Application.Quit();
				break;

			// ゲームを続ける
			case 1:
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				break;
		}
	}

	/// <summary>
	/// 終了ポップアップ中かどうか
	/// </summary>
	public bool UpdateConfirmQuit()
	{
		// True for as long as the quit popup exists.
		return app_end_yn != null;
	}

	/// <summary>
	/// GooglePlay実績を表示する
	/// </summary>
	public void ShowAchievementList()
	{
		// These wrappers do nothing, or return false, while googlePlay is null.
		if( googlePlay != null ) {
			googlePlay.ShowAchievementList();
		}
	}

	/// <summary>
	/// GooglePlay実績の更新を行う
	/// </summary>
	public bool UpdateGooglePlay()
	{
		if( googlePlay != null ) {
			return googlePlay.Update();
		}
		return false;
	}

	public void CheckAchievement()
	{
		if( googlePlay != null ) {
			googlePlay.CheckAchievement();
		}
	}
}
