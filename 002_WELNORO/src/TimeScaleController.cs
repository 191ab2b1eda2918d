using UnityEngine;

/// <summary>
/// Frame counts in the game are written for BASE_FRAME_RATE frames a second. This scales them to
/// the frame rate the app runs at, and by the wait multiplier set on the prefab.
/// </summary>
public class TimeScaleController : SingletonMonoBehaviour<TimeScaleController>
{
	private const float BASE_FRAME_RATE = 30f;

	// 待ち時間の倍率(1で標準)
	[SerializeField] private float timeScale = 1f;

	// コンボ演出の間隔(BASE_FRAME_RATE でのフレーム数)
	[SerializeField] private int comboFrame = 10;

	void Awake()
	{
		// Only the first instance lives on across scenes.
		if (this != SingletonMonoBehaviour<TimeScaleController>.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Frame rate multiplier alone, e.g. 2 at 60 fps.
	/// </summary>
	public float getMulBaseTime()
	{
		int frameRate = Application.targetFrameRate > 0 ? Application.targetFrameRate : (int)BASE_FRAME_RATE;
		return frameRate / BASE_FRAME_RATE;
	}

	/// <summary>
	/// Frame rate multiplier times the wait multiplier.
	/// </summary>
	public float getMulTime()
	{
		return getMulBaseTime() * timeScale;
	}

	/// <summary>
	/// Frames between two passes of a combo.
	/// </summary>
	public int getComboTime()
	{
		return Mathf.Max(1, (int)(comboFrame * getMulTime()));
	}
}
