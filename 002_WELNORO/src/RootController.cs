/*
 * A persistent root object that holds the game's data components, found on its XmlLoader child,
 * and loads them at startup. Awake keeps the first instance across scenes and runs Init. Init
 * resolves any unassigned data references and loads the menu and error messages. When the server
 * client is not connected, Init also loads all data, stage info and areas, and creates a save file
 * if there are no areas. StartServer initializes the server client once and then the platform
 * object, also once; Load does the first full load or a requested reload, and save data is written
 * on quit.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  ゲーム時の総合的なコントローラー
///   他リソース保持
/// </summary>
public class RootController : SingletonMonoBehaviour<RootController>
{
	// ダイバーインベントリープレハブ
	[SerializeField] private GameObject prefab_diverinventory;

	// 全データのオブジェクト
	[UnityEngine.HideInInspector][SerializeField] public GameObject xmlData;

	// データ群
	[SerializeField][HideInInspector]           public MapData mapData;
	[UnityEngine.HideInInspector][SerializeField] public DiversData diverData;
	[UnityEngine.HideInInspector][SerializeField] public SkillsData skillData;
	[UnityEngine.HideInInspector][SerializeField] public GoddessesData goddessData;
	[SerializeField][HideInInspector]           public EnemiesData enemyData;
	[UnityEngine.HideInInspector][SerializeField] public AttacksData attackData;
	[UnityEngine.HideInInspector][SerializeField] public GameSystemData gameSystemData;
	[UnityEngine.HideInInspector][SerializeField] public MessageData messageData;
	[SerializeField][HideInInspector]			public GemStatusData gemStatusData;

	// オーバーダイブスキル辞書（計算のソートの為）
	public Dictionary<int, OverDiveSkillData> overDiveSkillDictionary;

	/// <summary>
	/// Becomes true after the first Load, which switches Load to its reload branch.
	/// </summary>
	bool bConfigLoaded = false;
	bool bServerStarted = false;
	public GameObject goGOM;		// Global object manager.

	bool bWELNOROStarted = false;

	private static readonly string prefab_timescale = "util/TimeScaleController";

	void Awake()
	{
		GameObject go = GameObject.Find("Reporter");		// iTween.OnDrawGizmosで無限ループするため、手動で切る
		if( go != null ) {
			go.SetActive( false );
		}

		// Copies created by later scene loads are destroyed, so Init runs only for the first
		// instance.
		if( this != SingletonMonoBehaviour<RootController>.Instance ) {
			Destroy( gameObject );
		} else {
			DontDestroyOnLoad( gameObject );
			Init();
		}
	}

	void Start()
	{
		Input.multiTouchEnabled = false;
	}

	void OnApplicationQuit()
	{
		SaveData.Save();
	}

	// 読み込み
	private void Init()
	{
		NGUITools.AddChild(gameObject, prefab_diverinventory);

		GallerexBridge	gallerex = GallerexBridge.Instance;

		// References already assigned keep their values; only null ones are looked up on the
		// XmlLoader child.
		if( xmlData == null ) {
			xmlData = transform.Find("XmlLoader").gameObject;
		}
		if( mapData == null ) {
			mapData = xmlData.GetComponent<MapData>();		// 必要ファイルから読み込み
		}
		if( diverData == null ) {
			diverData = xmlData.GetComponent<DiversData>();	// ダイバー情報
		}
		if( skillData == null ) {
			skillData = xmlData.GetComponent<SkillsData>();	// スキル情報
		}
		if( goddessData == null ) {
			goddessData = xmlData.GetComponent<GoddessesData>();	// 女神情報
		}
		if( enemyData == null ) {
			enemyData = xmlData.GetComponent<EnemiesData>();		// エネミー情報
		}
		if( attackData == null ) {
			attackData = xmlData.GetComponent<AttacksData>();	// 攻撃情報
		}
		if( gameSystemData == null ) {
			gameSystemData = xmlData.GetComponent<GameSystemData>();	// 基礎情報
		}
		if( messageData == null ) {
			messageData = xmlData.GetComponent<MessageData>();	// 文字情報
		}
		if (gemStatusData == null) {
			gemStatusData = xmlData.GetComponent<GemStatusData>();	// ギアステータス
		}

		// 文字情報読み込み
		messageData.Load( "menu" , "message_menu" , false , "xml" );
		messageData.Load( "error" , "message_error" , false , "xml" );

		if (!SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
			Load();	// 各データ読み込み、内在するファイルを確認

			mapData.LoadStageInfoReward();
			mapData.LoadArea();
			SingletonMonoBehaviour<GlobalParamObject>.Instance.SetupStageInfo();

			// セーブデータ作成
			if (SaveData.Data.areaList.Count <= 0) {
				SaveData.CreateSaveFile();
			}
		}

		// タイムスケールコントローラ
		Instantiate( Resources.Load( prefab_timescale ) as GameObject );
	}

	public void StartServer( bool env_only = false )
	{
		// The server client is started once, but StartWELNORO is still called every time; it guards
		// itself.
		if (!bServerStarted) {
			bServerStarted = true;
			SingletonMonoBehaviour<ServerClient>.Instance.Init( env_only );
		}

		StartWELNORO();
	}

	public void StartWELNORO()
	{
		// This guard makes every later call a no-op, including those from StartServer.
		if( bWELNOROStarted ) {
			return;
		}
		bWELNOROStarted = true;

		string bundleVersion = ServerClient.BundleVersion;
		WELNORO.ObjectManager.inst.InitializePlatformInformation( "YOUR_APP_ID", "YOUR_APP_KEY", "YOUR_APP_SECRET", bundleVersion );
	}

	// データ読み込み
	public void Load( bool bReload = false )
	{
		// Before the first load, bReload is ignored and a full load runs. After that, the call
		// does nothing unless bReload is true. A reload skips the local database, map data and the
		// menu messages that the first load covers.
		if( bConfigLoaded ) {
			if( bReload ) {
				diverData.Load();		// ダイバー情報
				skillData.Load();		// スキル情報
				enemyData.Load();		// エネミー情報
				attackData.Load();		// 攻撃情報
				gameSystemData.Load();	// 基礎情報
				gemStatusData.Load();	// ギアステータス
				goddessData.Load();		// 女神情報
				messageData.Load( "default" , "event_message" , false , "xml" );	// 文章情報
				SingletonMonoBehaviour<EventManager>.Instance.Load();	// イベントメニューマネージャー
			}
		}
		else {
			// 初回起動
			SingletonMonoBehaviour<ServerClientDB>.Instance.LoadLocalData();

			diverData.Load(); skillData.Load(); enemyData.Load(); attackData.Load();
			gameSystemData.Load(); gemStatusData.Load(); goddessData.Load();
			messageData.Load( "menu" , "message_menu" , true , "xml" );					// 文章情報		(サーバでの情報を優先)
			messageData.Load( "default" , "event_message" , false , "xml" );			// 文章情報		(イベントで配布する場合はサーバから読み込む、ないならこっちで読み込む)
			SingletonMonoBehaviour<EventManager>.Instance.Load();						// イベントメニューマネージャー
			bConfigLoaded = true;	// これ以降の必要データの取得はスクリプトからアクセスするようにします
		}
	}
}
