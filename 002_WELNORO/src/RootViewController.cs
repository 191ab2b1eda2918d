using UnityEngine;

/// <summary>
/// 画面全体の管理 (シーン切り替え, 画面比率による UI の補正値, カメラ). シーンをまたいで残る.
/// UI は 640 x 1136 で作られていて, それより横長の画面では高さ 1136 に合わせて横を広げる.
/// </summary>
public class RootViewController : SingletonMonoBehaviour<RootViewController>
{
	/// <summary>
	/// UI の基準サイズ.
	/// </summary>
	private const int BASE_WIDTH = 640;
	private const int BASE_HEIGHT = 1136;

	/// <summary>
	/// シーン切り替えのフェード時間 (フレーム).
	/// </summary>
	private const int FADE_FRAME = 15;

	/// <summary>
	/// 基準より横長の画面 (5:8 など). 以下の補正値はこの時に使う.
	/// </summary>
	public static bool aspect5x8 = false;

	/// <summary>
	/// 横長の画面で UI の高さが 1136 に固定されている (画面の高さの比が変わらない).
	/// </summary>
	public static bool LockAspect = false;

	/// <summary>
	/// 2:3 以上の横長画面. パズル盤面を中央に寄せる.
	/// </summary>
	public static bool LockAspect2x3 = false;

	/// <summary>
	/// 画面全体の UI 上の幅と高さ.
	/// </summary>
	public static int fw = BASE_WIDTH;
	public static int fh = BASE_HEIGHT;

	/// <summary>
	/// UI 上の画面の高さ (Screen.height との比が UI の拡大率).
	/// </summary>
	public static int screenHeight = BASE_HEIGHT;

	/// <summary>
	/// 5:8 の画面を 1 とした横幅の比.
	/// </summary>
	public static float fr = 1.0f;

	/// <summary>
	/// 基準幅 640 に対する画面幅の比.
	/// </summary>
	public static float br = 1.0f;

	/// <summary>
	/// 画面の左端が基準から動いた量 (横長ほど負).
	/// </summary>
	public static float lx = 0.0f;

	/// <summary>
	/// 盤面のライト位置 (ブロックの光の向き).
	/// </summary>
	public GameObject AxisLight;

	/// <summary>
	/// UI のカメラ.
	/// </summary>
	public Camera camRoot;

	/// <summary>
	/// 前のシーンの名前を覚えておく (ログインボーナスからの戻り先など).
	/// </summary>
	private string saveSceneName = null;

	private string nextScene = null;
	private int fadeCount = 0;

	private void Awake()
	{
		if (this != SingletonMonoBehaviour<RootViewController>.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		SetAspect(Screen.width, Screen.height);
	}

	/// <summary>
	/// 画面サイズから UI の補正値を決める.
	/// </summary>
	private static void SetAspect(int width, int height)
	{
		float aspect = (float)width / (float)height;
		aspect5x8 = aspect > (float)BASE_WIDTH / (float)BASE_HEIGHT;
		LockAspect = aspect5x8;
		LockAspect2x3 = aspect >= 2.0f / 3.0f;
		if (aspect5x8)
		{
			fw = Mathf.RoundToInt(BASE_HEIGHT * aspect);
			screenHeight = BASE_HEIGHT;
		}
		else
		{
			fw = BASE_WIDTH;
			screenHeight = Mathf.RoundToInt(BASE_WIDTH / aspect);
		}
		fh = screenHeight;
		fr = aspect / (5.0f / 8.0f);
		br = (float)fw / (float)BASE_WIDTH;
		lx = -(fw - BASE_WIDTH) * 0.5f;
	}

	private void Update()
	{
		if (nextScene == null)
		{
			return;
		}
		if (--fadeCount <= 0)
		{
			string scene = nextScene;
			nextScene = null;
			Application.LoadLevel(scene);
		}
	}

	/// <summary>
	/// シーンを切り替える. bFade なら FADE_FRAME フレームのフェードの後, そうでなければこのフレームの終わりに.
	/// 切り替え待ちの間に呼ばれたら後の方に切り替える.
	/// </summary>
	public void ChangeScene(string sceneName, bool bFade = true)
	{
		if (!bFade)
		{
			nextScene = null;
			Application.LoadLevel(sceneName);
			return;
		}
		nextScene = sceneName;
		fadeCount = FADE_FRAME;
	}

	public void SetSaveSceneName(string sceneName)
	{
		saveSceneName = sceneName;
	}

	public string GetSaveSceneName()
	{
		return saveSceneName;
	}

	/// <summary>
	/// 敵の行動演出でカメラを寄せる.
	/// </summary>
	public void ZoomEvent()
	{
		if (camRoot != null)
		{
			MenuUtil.SetTrigger(camRoot.gameObject, null, "zoom");
		}
	}
}
