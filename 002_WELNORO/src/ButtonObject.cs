/*
 * Handles a UI button with a debounced press, a long tap and an optional Escape-key back action.
 * onTap records time and pointer position; Update drops the tap if the pointer moves 20 units or
 * more, and fires callBackTap once it is held past LongTapTime. Presses and Escape run callBack,
 * or set a flag that IsOn reads and clears. Four static lock flags block input unless LockEnable
 * is false.
 */
using UnityEngine;

public class ButtonObject : MonoBehaviour
{
	public delegate void callbackButton(int idx, int param);

	private const float c_tapOutRange = 20f;

	private float LongTapTime = 0.2f;

	private Vector3 tapPos = new Vector3(0f, 0f, 0f);

	[SerializeField]
	[HideInInspector]
	public int callBackParam;

	[SerializeField]
	[HideInInspector]
	private bool backButton;

	[SerializeField]
	[HideInInspector]
	public callbackButton callBack;

	[SerializeField]
	[HideInInspector]
	public callbackButton callBackTap;

	[SerializeField]
	[HideInInspector]
	public bool LockEnable = true;

	private float LastTime;

	private bool bTap;

	private bool b_On;

	/// <summary>
	/// After a press fires, set to 30 and counted down once per Update, so further presses are
	/// ignored for 30 frames.
	/// </summary>
	private int cancelCounter;

	private int cancelCounterMax = 30;

	public static bool ButtonLock = false;

	public static bool ButtonLockNet;

	public static bool ButtonLockScene;

	public static bool ButtonLockEvent;

	private void Start()
	{
		b_On = false;
	}

	private void OnDestroy()
	{
		if (backButton && (bool)SingletonMonoBehaviour<MenuSystem>.Instance)
		{
			SingletonMonoBehaviour<MenuSystem>.Instance.UnregistButton(base.gameObject);
		}
	}

	private void Update()
	{
		// Example: tap at (100,100) then drag to (115,110) is about 18 units away and still
		// counts; at (130,100) it is cancelled.
		if (bTap && !((Input.mousePosition-tapPos).magnitude<c_tapOutRange))
		{
			bTap=false;
		}
		if (bTap && !(Time.realtimeSinceStartup - LastTime <= LongTapTime))
		{
			if (callBackTap != null)
			{
				callBackTap(0, callBackParam);
			}
			bTap = false;
		}
		if (cancelCounter > 0)
		{
			cancelCounter--;
		}
		if (!backButton)
		{
			return;
		}
		// Escape acts only for a registered back button on the foreground menu, with no user info
		// panel, lock or active event.
		if (!Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}
		if (Menu.Instance.IsUserInfoOpen())
		{
			return;
		}
		if (!SingletonMonoBehaviour<MenuSystem>.Instance.IsForeground(base.gameObject))
		{
			return;
		}
		if (ButtonLock || ButtonLockNet || ButtonLockScene || ButtonLockEvent)
		{
			if (LockEnable)
			{
				return;
			}
		}
		if (SingletonMonoBehaviour<EventManager>.Instance.IsActive())
		{
			return;
		}
		if (cancelCounter <= 0)
		{
			cancelCounter = cancelCounterMax;
			if (callBack != null)
			{
				callBack(0, callBackParam);
			}
			else
			{
				b_On = true;
			}
		}
	}

	/// <summary>
	/// Reading consumes the flag, so a press is seen by only one caller.
	/// </summary>
	public bool IsOn()
	{
		bool result = b_On;
		b_On = false;
		return result;
	}

	public void onButton()
	{
		if (ButtonLock || ButtonLockNet || ButtonLockScene || ButtonLockEvent)
		{
			if (LockEnable)
			{
				return;
			}
		}
		if (cancelCounter <= 0)
		{
			cancelCounter = cancelCounterMax;
			if (callBack != null)
			{
				callBack(0, callBackParam);
			}
			else
			{
				b_On = true;
			}
		}
	}

	public void onTap()
	{
		if (ButtonLock || ButtonLockNet || ButtonLockScene || ButtonLockEvent)
		{
			if (LockEnable)
			{
				return;
			}
		}
		if (SingletonMonoBehaviour<EventManager>.Instance.IsActive())
		{
			return;
		}
		bTap = true;
		LastTime = Time.realtimeSinceStartup;
		tapPos=Input.mousePosition;
	}

	/// <summary>
	/// Only ButtonLock is checked here, not the other three flags.
	/// </summary>
	public void onRelease()
	{
		if (ButtonLock && LockEnable)
		{
			return;
		}
		bTap=false;
	}

	/// <summary>
	/// Registers with MenuSystem so it can judge whether this button is foreground; OnDestroy
	/// unregisters it.
	/// </summary>
	public void enableBack()
	{
		if ((bool)SingletonMonoBehaviour<MenuSystem>.Instance)
		{
			SingletonMonoBehaviour<MenuSystem>.Instance.RegistButton(base.gameObject);
		}
		backButton = true;
	}

	public void disableBack()
	{
		if ((bool)SingletonMonoBehaviour<MenuSystem>.Instance)
		{
			SingletonMonoBehaviour<MenuSystem>.Instance.UnregistButton(base.gameObject);
		}
		backButton = false;
	}
}
