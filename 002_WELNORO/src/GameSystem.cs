/*
 * Holds the puzzle game's shared state in one persistent Unity singleton: the field and its data
 * sets, enemy managers, UI panel and anchor objects, damage rates, per-stage limits, and the play
 * data and score. Reset restores per-game defaults, taking damage rates from RootController and
 * ticket limits from GlobalParamObject's current stage. IsEvent combines a nested event counter
 * with EventManager's state. Exit and Result both end a game through one routine: it clears
 * messages and sound, picks the menu to return to, changes scene and posts the result to the
 * server according to the stage type.
 */
using UnityEngine;


public class GameSystem : SingletonMonoBehaviour<GameSystem>
{
	// フィールドに関するデータ
	[SerializeField, HideInInspector]
	public GameFieldObject field;
	[SerializeField, HideInInspector]
	public GameFieldParam param;

	[SerializeField, HideInInspector]
	public DiversData diverData;
	[SerializeField, HideInInspector]
	public SkillsData skillData;

	[SerializeField, HideInInspector]
	public EnemiesData enemyData;
	[SerializeField, HideInInspector]
	public MapData mapData;

	[SerializeField, HideInInspector]
	public EnemyManager enemy_manager;
	[SerializeField, HideInInspector]
	public EnemyAttackManager enemy_atk_manager;

	[SerializeField, HideInInspector]
	public GameObject Panel_BottomLeft;
	[SerializeField, HideInInspector]
	public GameObject Panel_Center_Center;

	[SerializeField, HideInInspector]
	public GameObject Panel_Top;
	[SerializeField, HideInInspector]
	public GameObject Panel_TopBottom;

	[SerializeField, HideInInspector]
	public GameObject Panel_Bottom;

	[SerializeField, HideInInspector]
	public GameObject RootGameObject;

	[SerializeField, HideInInspector]
	public GameObject PanelGemTop;

	[SerializeField, HideInInspector]
	public GameObject PanelGemBottom;

	[SerializeField, HideInInspector]
	public GameObject Anchor_Top;

	[SerializeField, HideInInspector]
	public GameObject Anchor_Center;

	[SerializeField, HideInInspector]
	public GameObject Anchor_Bottom;

	/// <summary>
	/// Nesting counter for in-game events, raised and lowered by Event; zero means none are open.
	/// Reset sets it back to 0.
	/// </summary>
	[SerializeField, HideInInspector]
	public int gameEvent;

	[SerializeField, HideInInspector]
	public bool InGameEvent;

	[SerializeField, HideInInspector]
	public bool EnemyGuard = false;
	/// <summary>
	/// Damage multipliers that each Reset reloads from RootController's attack data, so changes
	/// made during a game last only until the next Reset.
	/// </summary>
	[SerializeField, HideInInspector]
	public float DamageRateResist;
	[SerializeField, HideInInspector]
	public float DamageRateWeak;
	[SerializeField, HideInInspector]
	public float DamageRatePurpleWhite;

	// ロビープラグイン
	[SerializeField, HideInInspector]
	public LobiWrapper m_lobi;

	/// <summary>
	/// Copied from the current stage's info on Reset; when that info is null, both limits keep
	/// their previous values.
	/// </summary>
	[SerializeField, HideInInspector]
	public int skill_charge_ticket_limit_count;

	[SerializeField, HideInInspector]
	public int skill_all_charge_ticket_limit_count;

	[SerializeField, HideInInspector]
	public bool NoHeal = false;

	[SerializeField, HideInInspector]
	public bool GemTouch = true;

	/// <summary>
	/// ゲーム中に消すジェムの個数
	/// </summary>
	[SerializeField, HideInInspector]
	public int GemDeleteNum = 3;

	[SerializeField, HideInInspector]
	public PlayData playData = new PlayData();

	[SerializeField, HideInInspector]
	public PlayScore playScore = new PlayScore();

	/// <summary>
	/// Cleared when a game ends through Exit or Result and set again by Reset; IsActive reports it.
	/// </summary>
	private bool bActive = true;

	/// <summary>
	/// 初期化（初回１度のみ）
	/// </summary>
	public void Awake()
	{
		// Only the object that Instance returns survives; any other copy destroys its whole
		// GameObject and returns early. DontDestroyOnLoad below therefore runs for one object,
		// which then persists across scene loads.
		if (this != SingletonMonoBehaviour<GameSystem>.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Start()
	{
		// セーブデータの読み込み
		SaveData.Load();

		// ロビープラグイン
		m_lobi = new LobiWrapper();

	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		
	}

	/// <summary>
	/// イベント発生時
	/// </summary>
	/// <param name="ev">true:開始.false:終了</param>
	public void Event(bool ev)
	{
		// Calls must come in pairs: each start raises the count and each end lowers it. For
		// example, two starts and one end leave 1, so IsEvent stays true unless EventManager
		// decides otherwise. A count of zero or below reads as no event.
		if (ev)
		{
			gameEvent++;
		}
		else
		{
			gameEvent--;
		}
	}

	/// <summary>
	/// イベント中か
	/// </summary>
	public bool IsEvent()
	{
		// EventManager takes precedence. While its game event runs, this reports no event even
		// with a positive counter. Otherwise an active EventManager counts as an event, and only
		// then does the local counter decide.
		if (SingletonMonoBehaviour<EventManager>.Instance.IsGameEvent()) {
			return false;
		}
		if (SingletonMonoBehaviour<EventManager>.Instance.IsActive()) {
			return true;
		}
		return gameEvent > 0 ? true : false;
	}

	/// <summary>
	/// リセット
	/// </summary>
	public void Reset()
	{
		// Drops the per-game references and returns flags to their defaults before the next game.
		// enemy_manager, the UI objects, playData and playScore are left as they are.
		field = null;
		param = null;
		diverData = null;
		skillData = null;
		enemyData = null;
		mapData = null;
		enemy_atk_manager = null;
		gameEvent = 0;
		bActive = true;
		InGameEvent = false;
		GemTouch = true;
		EnemyGuard = false;
		GemDeleteNum = 3;
		// Reads RootController and its gameSystemData with no null check, so both must exist
		// whenever Reset is called.
		DamageRateWeak = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateWeak;
		DamageRateResist = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateResist;
		DamageRatePurpleWhite = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRatePurpleWhite;

		// With no stage info, Reset still completes and leaves the two ticket limits unchanged.
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info != null) {
			skill_charge_ticket_limit_count = SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.skill_charge_ticket_limit_count;
			skill_all_charge_ticket_limit_count = SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.skill_all_charge_ticket_limit_count;
		}
	}

	/// <summary>
	/// 戻るメニュー設定
	/// </summary>
	private void SetBackMenu()
	{
		GlobalParamObject paramObj = SingletonMonoBehaviour<GlobalParamObject>.Instance;

		// SpecialStageType is stored as an int and cast here. Normal, Ranking and Substory get
		// their own screen values, and every other value falls to the default, which matches the
		// Substory value.
		switch ((StageType) paramObj.SpecialStageType)
		{

		case StageType.Normal:
			paramObj.toMenuScreen	= 0;
			break;

		case StageType.Ranking:
			paramObj.toMenuScreen	= 56;
			break;
			
		case StageType.Substory:
			paramObj.toMenuScreen	= 53;
			break;
			
		default:							paramObj.toMenuScreen	= 53; break;



		}
	}

	public bool IsActive()
	{
		return bActive;
	}
	/// <summary>
	/// Exit ends the game without a clear and Result ends it with one; both go through the same
	/// shutdown path.
	/// </summary>
	public void Exit()
	{
		PuzzleGameSceneFinished(false);
	}
	public void Result()
	{
		PuzzleGameSceneFinished(true);
	}

	private void PuzzleGameSceneFinished(bool isClear)
	{
		// Play data is cleared here while playScore is not, so GameResultAPIRequest below can
		// still read the server score.
		GameSystem load = SingletonMonoBehaviour<GameSystem>.Instance;
		load.playData.ClearData(true);
		// ゲーム用のメッセージを削除
		SingletonMonoBehaviour<RootController>.Instance.messageData.RemoveCategory("game");
		SingletonMonoBehaviour<RootController>.Instance.messageData.RemoveCategory("game_ex");

		SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
		SingletonMonoBehaviour<SoundManager>.Instance.StopBGM();
		SingletonMonoBehaviour<SoundManager>.Instance.Pause(false);

		// ゲーム終了
		bActive = false;

		// SetBackMenu and GameCleard run before ChangeScene, so both values are already in
		// GlobalParamObject when the scene change is requested.
		SetBackMenu();
		// リザルトへ
		SingletonMonoBehaviour<GlobalParamObject>.Instance.GameCleard = isClear;
		// A clear goes to the result scene; anything else goes straight back to the menu scene.
		SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene(isClear ? "MpResult" : "MpMenu", false);

		// Runs before EventManager is reset and reads SpecialStageType again, so that value must
		// still hold this stage's type here.
		GameResultAPIRequest(isClear);

		SingletonMonoBehaviour<EventManager>.Instance.ResetGameEvent();
	}

	/// <summary>
	/// ゲーム結果をサーバに送信する
	/// スコアはフィールドに置いていたスコア用のデータから持ってくる
	/// </summary>
	private void GameResultAPIRequest(bool isClear)
	{
		// The server receives the clear flag as 1 or 0.
		int clear = isClear ? 1 : 0;

		// Each branch first builds the score string from playScore.SRV_SCORE. It then sends the
		// sequence for the stage type, with the play log ID, the clear flag and the continue
		// count. Ranking uses the ranking variants of both the score builder and the log ID
		// source. Types without a case take the plain GAME_RESULT sequence.
		switch ((StageType)SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType)
		{
		case StageType.Week:
			SCAPI_GameResult.MakeScoreString(playScore.SRV_SCORE);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GAME_RESULT_WEEK, SCAPI_GameStart.Data.PLAY_LOG_ID, clear, SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount);
			break;
		case StageType.Term:
			SCAPI_GameResult.MakeScoreString(playScore.SRV_SCORE);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GAME_RESULT_TERM, SCAPI_GameStart.Data.PLAY_LOG_ID, clear, SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount);
			break;
		case StageType.Ranking:
			SCAPI_GameResultRanking.MakeScoreString(playScore.SRV_SCORE);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GAME_RESULT_RANKING, SCAPI_GameStartRanking.Data.PLAY_LOG_ID, clear, SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount);
			break;
		case StageType.Substory:
			SCAPI_GameResult.MakeScoreString(playScore.SRV_SCORE);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GAME_RESULT_SUBSTORY, SCAPI_GameStart.Data.PLAY_LOG_ID, clear, SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount);
			break;
		default:
			SCAPI_GameResult.MakeScoreString(playScore.SRV_SCORE);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GAME_RESULT, SCAPI_GameStart.Data.PLAY_LOG_ID, clear, SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount);
			break;
		}
	}
}
