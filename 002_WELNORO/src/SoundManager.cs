using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サウンド管理 (BGM, SE, ボイス). シーンをまたいで残る.
/// SE は名前 (シート) と番号, ボイスは (ID, キー) で LoadVoice した素材を鳴らす.
/// 素材は Load の後はダウンロードしたもの (AssetFileManager.LoadAudio) を, なければ Resources の "sound/" 以下から読む.
/// 音量は SaveData の音量 (百分率) を掛ける.
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
	/// <summary>
	/// BGM の切り替え方.
	/// </summary>
	public enum BGM_CONNECT
	{
		IMMIDIATE = 0,	// すぐ切り替える
		FADE,			// 今の曲をフェードアウトしてから
		MEASURE,		// 小節の切れ目で切り替え, コールバックで知らせる
	}

	/// <summary>
	/// "Result" の SE 番号.
	/// </summary>
	public enum SE_Result
	{
		COMMON_OK = 0,
		CANCEL = 1,
	}

	/// <summary>
	/// "InGame" の SE 番号.
	/// </summary>
	public enum InGameSE
	{
		SHUFFLE = 0,
		MOVED_WAVE = 1,
	}

	/// <summary>
	/// 標準のフェード時間 (フレーム).
	/// </summary>
	public const int DEFAULT_FADE_TIME = 30;

	/// <summary>
	/// "Menu" の決定音.
	/// </summary>
	private const int MENU_SE_FIX = 2;

	private const string SOUND_PATH = "sound/";

	private AudioSource bgmSource;
	private AudioSource seSource;
	private AudioSource voiceSource;

	private bool bPause = false;
	private bool bDownload = false;		// ダウンロードした素材を読む

	// 読み込んだ素材
	private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	// BGM
	private int playingBGM = -1;		// 鳴っている (切り替え中なら切り替え先の) 曲
	private int nextBGM = -1;			// フェード後に鳴らす曲
	private int fadeCount = 0;
	private int fadeCountMax = 0;
	private bool bMeasureWait = false;	// 小節待ちの切り替え
	private Action<int> bgmCallback;
	private int bgmCallbackParam;
	private Action bgmFinished;			// ループしない曲が終わった時
	private float bgmEndTime;

	// ボイス
	private readonly Dictionary<string, AudioClip> voices = new Dictionary<string, AudioClip>();

	// SE の終了待ち
	private readonly List<KeyValuePair<float, Action>> seFinished = new List<KeyValuePair<float, Action>>();
	private readonly List<AudioSource> loopSE = new List<AudioSource>();

	private void Awake()
	{
		if (this != SingletonMonoBehaviour<SoundManager>.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		bgmSource = gameObject.AddComponent<AudioSource>();
		bgmSource.loop = true;
		seSource = gameObject.AddComponent<AudioSource>();
		voiceSource = gameObject.AddComponent<AudioSource>();
	}

	private void Update()
	{
		if (bPause)
		{
			return;
		}

		// オプションで変えた音量にすぐ合わせる
		bgmSource.volume = Volume(SaveData.VOLUME_ID.VOLUME_BGM);
		if (fadeCount > 0)
		{
			fadeCount--;
			bgmSource.volume *= (float)fadeCount / (float)fadeCountMax;
			if (fadeCount <= 0)
			{
				StartBGM(nextBGM);
			}
		}
		else if (bMeasureWait)
		{
			// 鳴らす音が無いので次のフレームを小節の切れ目とする
			bMeasureWait = false;
			StartBGM(nextBGM);
			if (bgmCallback != null)
			{
				Action<int> callback = bgmCallback;
				bgmCallback = null;
				callback(bgmCallbackParam);
			}
		}
		else if (bgmFinished != null && Time.time >= bgmEndTime)
		{
			Action finished = bgmFinished;
			bgmFinished = null;
			bgmSource.Stop();
			finished();
		}

		for (int i = seFinished.Count - 1; i >= 0; i--)
		{
			if (Time.time >= seFinished[i].Key)
			{
				Action finished = seFinished[i].Value;
				seFinished.RemoveAt(i);
				finished();
			}
		}
	}

	private AudioClip LoadClip(string name)
	{
		AudioClip clip;
		if (!clips.TryGetValue(name, out clip))
		{
			AssetFileManager assets = SingletonMonoBehaviour<AssetFileManager>.Instance;
			clip = (bDownload && assets != null) ? assets.LoadAudio(name, SOUND_PATH, null) : null;
			if (clip == null)
			{
				clip = Resources.Load<AudioClip>(SOUND_PATH + name);
			}
			clips[name] = clip;
		}
		return clip;
	}

	/// <summary>
	/// SaveData の音量 (百分率) を AudioSource の音量に.
	/// </summary>
	private static float Volume(SaveData.VOLUME_ID id)
	{
		return SaveData.GetVolume(id) * 0.01f;
	}

	//-------------------------------------------
	// 読み込み

	/// <summary>
	/// ダウンロードが済んだ後に呼ぶ. 読み込み済みの素材を捨て, 以降はダウンロードした素材を読む.
	/// </summary>
	public void Load()
	{
		bDownload = true;
		clips.Clear();
	}

	/// <summary>
	/// 全部止めて読み込んだ素材を捨てる (データ削除の前).
	/// </summary>
	public void Reset()
	{
		StopBGM();
		ResetSE();
		ResetVoice();
		bDownload = false;
		clips.Clear();
	}

	/// <summary>
	/// BGM とボイスの一時停止.
	/// </summary>
	public void Pause(bool pause)
	{
		if (bPause == pause)
		{
			return;
		}
		bPause = pause;
		if (pause)
		{
			bgmSource.Stop();
			voiceSource.Stop();
		}
		else if (playingBGM >= 0)
		{
			bgmSource.Play();
		}
	}

	//-------------------------------------------
	// BGM

	private void StartBGM(int no)
	{
		playingBGM = no;
		nextBGM = -1;
		bgmSource.volume = Volume(SaveData.VOLUME_ID.VOLUME_BGM);
		bgmSource.clip = (no >= 0) ? LoadClip(string.Format("bgm_{0:D2}", no)) : null;
		if (no >= 0 && !bPause)
		{
			bgmSource.Play();
		}
		else
		{
			bgmSource.Stop();
		}
		if (bgmFinished != null)
		{
			bgmEndTime = Time.time + ((bgmSource.clip != null) ? bgmSource.clip.length : 0.0f);
		}
	}

	/// <summary>
	/// fade フレームで今の曲をフェードアウトして no を鳴らす. 同じ曲なら何もしない.
	/// </summary>
	public bool PlayBGM(int no, int fade = 0)
	{
		bgmFinished = null;
		bgmSource.loop = true;
		return PlayBGM(no, (fade > 0) ? BGM_CONNECT.FADE : BGM_CONNECT.IMMIDIATE, null, 0, null, fade);
	}

	/// <summary>
	/// no を 1 回鳴らし, 終わったら finished を呼ぶ.
	/// </summary>
	public bool PlayBGM(int no, Action finished)
	{
		bgmSource.loop = false;
		bgmFinished = finished;
		playingBGM = -1;
		return PlayBGM(no, BGM_CONNECT.IMMIDIATE, null, 0, finished);
	}

	/// <summary>
	/// connect の方法で no に切り替える. MEASURE で切り替えを待つ時は true を返し,
	/// 切り替わった時に callback(param) を呼ぶ.
	/// </summary>
	public bool PlayBGM(int no, BGM_CONNECT connect, Action<int> callback = null, int param = 0, Action finished = null)
	{
		return PlayBGM(no, connect, callback, param, finished, DEFAULT_FADE_TIME);
	}

	private bool PlayBGM(int no, BGM_CONNECT connect, Action<int> callback, int param, Action finished, int fade)
	{
		bgmFinished = finished;
		if (finished == null)
		{
			bgmSource.loop = true;
		}
		if (no == playingBGM && nextBGM < 0 && fadeCount <= 0 && !bMeasureWait)
		{
			return false;
		}
		bMeasureWait = false;
		bgmCallback = null;
		fadeCount = 0;
		switch (connect)
		{
		case BGM_CONNECT.FADE:
			if (playingBGM >= 0 && fade > 0)
			{
				nextBGM = no;
				fadeCount = fadeCountMax = fade;
				return false;
			}
			break;
		case BGM_CONNECT.MEASURE:
			if (playingBGM >= 0)
			{
				nextBGM = no;
				bMeasureWait = true;
				bgmCallback = callback;
				bgmCallbackParam = param;
				return true;
			}
			break;
		}
		StartBGM(no);
		return false;
	}

	/// <summary>
	/// 切り替え中でなければ true.
	/// </summary>
	public bool ReadyBGM()
	{
		return fadeCount <= 0 && !bMeasureWait;
	}

	/// <summary>
	/// 鳴っている (切り替え中なら切り替え先の) 曲. 無ければ -1.
	/// </summary>
	public int GetPlayingBGMIndex()
	{
		return (nextBGM >= 0) ? nextBGM : playingBGM;
	}

	/// <summary>
	/// 小節待ちの切り替えのコールバックを取り消す (切り替え自体は行う).
	/// </summary>
	public void CancelBGM_Callback()
	{
		bgmCallback = null;
	}

	public void StopBGM()
	{
		bMeasureWait = false;
		bgmCallback = null;
		bgmFinished = null;
		fadeCount = 0;
		nextBGM = -1;
		playingBGM = -1;
		bgmSource.Stop();
		bgmSource.clip = null;
	}

	/// <summary>
	/// 今の曲を頭から鳴らし直す.
	/// </summary>
	public void ResetBGM()
	{
		int no = GetPlayingBGMIndex();
		StopBGM();
		if (no >= 0)
		{
			StartBGM(no);
		}
	}

	//-------------------------------------------
	// SE

	/// <summary>
	/// name の index 番の SE を鳴らす. loop なら ResetSE まで鳴らし続ける.
	/// finished は鳴り終わった時に呼ぶ.
	/// </summary>
	public void PlaySE(string name, int index = 0, bool loop = false, Action finished = null)
	{
		if (string.IsNullOrEmpty(name))
		{
			return;
		}
		AudioClip clip = LoadClip((index > 0) ? name + "_" + index : name);
		if (loop)
		{
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.volume = Volume(SaveData.VOLUME_ID.VOLUME_SE);
			source.clip = clip;
			source.loop = true;
			source.Play();
			loopSE.Add(source);
		}
		else
		{
			seSource.volume = Volume(SaveData.VOLUME_ID.VOLUME_SE);
			seSource.PlayOneShot(clip);
		}
		if (finished != null)
		{
			seFinished.Add(new KeyValuePair<float, Action>(Time.time + ((clip != null) ? clip.length : 0.0f), finished));
		}
	}

	/// <summary>
	/// 音量の既定値 (0〜1). SaveData の音量 100% がこの値にあたる.
	/// </summary>
	public float GetVolumeDefault(SaveData.VOLUME_ID id)
	{
		return 1.0f;
	}

	public void PlaySE_ButtonSysOK()
	{
		PlaySE("Result", (int)SE_Result.COMMON_OK);
	}

	public void PlaySE_ButtonSysNG()
	{
		PlaySE("Result", (int)SE_Result.CANCEL);
	}

	public void PlaySE_ButtonFix()
	{
		PlaySE("Menu", MENU_SE_FIX);
	}

	/// <summary>
	/// ループ中の SE を止める.
	/// </summary>
	public void ResetSE()
	{
		foreach (AudioSource source in loopSE)
		{
			if (source != null)
			{
				source.Stop();
				Destroy(source);
			}
		}
		loopSE.Clear();
		seFinished.Clear();
		seSource.Stop();
	}

	//-------------------------------------------
	// ボイス

	private static string VoiceKey(int id, string key)
	{
		return id + "/" + key;
	}

	/// <summary>
	/// name のボイスを (id, key) で鳴らせるようにする. name が空なら登録しない.
	/// </summary>
	public void LoadVoice(int id, string key, string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return;
		}
		voices[VoiceKey(id, key)] = LoadClip(name);
	}

	/// <summary>
	/// LoadVoice した (id, key) のボイスを鳴らす. 鳴っているボイスは止める.
	/// </summary>
	public void PlayVoice(int id, string key)
	{
		AudioClip clip;
		if (!voices.TryGetValue(VoiceKey(id, key), out clip))
		{
			return;
		}
		voiceSource.Stop();
		voiceSource.clip = clip;
		voiceSource.volume = Volume(SaveData.VOLUME_ID.VOLUME_VOICE);
		if (!bPause)
		{
			voiceSource.Play();
		}
	}

	public void StopVoice()
	{
		voiceSource.Stop();
	}

	/// <summary>
	/// 止めて, 読み込んだボイスを全部捨てる.
	/// </summary>
	public void ResetVoice()
	{
		voiceSource.Stop();
		voiceSource.clip = null;
		voices.Clear();
	}
}
