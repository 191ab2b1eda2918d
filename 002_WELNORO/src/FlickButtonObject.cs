using UnityEngine;

/// <summary>
/// タップと左右のフリックを受けるスイッチ. 離した時に callBack(向き, callBackParam, 押していた秒数)
/// を呼ぶ. 向きは右が 1, 左が -1, 動かさずに離したら 0 (タップ).
/// </summary>
public class FlickButtonObject : MonoBehaviour
{
	public delegate void callbackButton(int dir, int param, float time);

	/// <summary>
	/// この距離 (ピクセル) 以上横に動かしたらフリック.
	/// </summary>
	private const float FLICK_RANGE = 20.0f;

	/// <summary>
	/// 全フリックボタンを止める (画面切り替え中など).
	/// </summary>
	public static bool ButtonLock = false;

	[HideInInspector]
	public int callBackParam;

	[HideInInspector]
	public callbackButton callBack;

	private bool bTap = false;
	private Vector3 tapPos;
	private float tapTime;

	/// <summary>
	/// 押している間 true.
	/// </summary>
	public bool IsTap()
	{
		return bTap;
	}

	/// <summary>
	/// 押した所から横に動かした量.
	/// </summary>
	public float GetDir()
	{
		return bTap ? Input.mousePosition.x - tapPos.x : 0.0f;
	}

	private void OnPress(bool pressed)
	{
		if (pressed)
		{
			if (ButtonLock)
			{
				return;
			}
			bTap = true;
			tapPos = Input.mousePosition;
			tapTime = Time.realtimeSinceStartup;
			return;
		}
		if (!bTap)
		{
			return;
		}
		float dx = GetDir();
		bTap = false;
		// 動かさずに離した時は OnClick がタップとして送る
		if (Mathf.Abs(dx) >= FLICK_RANGE)
		{
			Send((dx > 0.0f) ? 1 : -1, Time.realtimeSinceStartup - tapTime);
		}
	}

	private void OnClick()
	{
		Send(0, 0.0f);
	}

	private void Send(int dir, float time)
	{
		if (ButtonLock || callBack == null)
		{
			return;
		}
		callBack(dir, callBackParam, time);
	}
}
