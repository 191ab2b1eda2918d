// Stands in for NGUI's event plumbing: EventDelegate, UIButtonColor, UIButton and UIEventTrigger. A
// small replacement written from the game's calls and NGUI's public API shape, not NGUI's source.
// Input arrives as NGUI delivers it, by SendMessage("OnClick") / SendMessage("OnPress", bool) to the
// object touched: a UIButton there runs its onClick delegates, a UIEventTrigger its onClick or
// onPress delegates.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// A call to make later: a C# callback, or a method (without parameters) of a target behaviour
/// named by string.
/// </summary>
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public bool oneShot;

	private readonly Callback mCallback;

	private readonly MonoBehaviour mTarget;

	private readonly string mMethodName;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>Makes the call; false when there is nothing (left) to call.</summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName))
		{
			return false;
		}
		for (System.Type type = mTarget.GetType(); type != null; type = type.BaseType)
		{
			MethodInfo method = type.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (method != null)
			{
				try
				{
					method.Invoke(mTarget, null);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				return true;
			}
		}
		Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
		return false;
	}

	/// <summary>
	/// Runs every delegate of list in order; a delegate may change the list while it runs. One-shot
	/// delegates are removed after their call.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count;)
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count)
				{
					break;
				}
				if (list[i] != del)
				{
					continue;
				}
				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			i++;
		}
	}

	/// <summary>Makes callback the only delegate of list.</summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return null;
		}
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	/// <summary>Adds ev to list unless it is there already.</summary>
	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list != null && ev != null && !list.Contains(ev))
		{
			list.Add(ev);
		}
	}
}

/// <summary>
/// Colours the widget of tweenTarget (its own object by default) by the button's state.
/// </summary>
public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled
	}

	public GameObject tweenTarget;

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);

	public Color pressed = new Color(183f / 255f, 163f / 255f, 133f / 255f, 1f);

	public Color disabledColor = Color.grey;

	private bool mInitDone;

	private Color mDefaultColor;

	private UIWidget mWidget;

	protected State mState = State.Normal;

	public Color defaultColor
	{
		get
		{
			Init();
			return mDefaultColor;
		}
		set
		{
			Init();
			mDefaultColor = value;
			ApplyColor();
		}
	}

	private void Init()
	{
		if (mInitDone)
		{
			return;
		}
		mInitDone = true;
		if (tweenTarget == null)
		{
			tweenTarget = gameObject;
		}
		mWidget = tweenTarget.GetComponent<UIWidget>();
		mDefaultColor = mWidget != null ? mWidget.color : Color.white;
	}

	protected void SetState(State state)
	{
		Init();
		mState = state;
		ApplyColor();
	}

	private void ApplyColor()
	{
		if (mWidget == null)
		{
			return;
		}
		switch (mState)
		{
		case State.Hover:
			mWidget.color = hover;
			break;
		case State.Pressed:
			mWidget.color = pressed;
			break;
		case State.Disabled:
			mWidget.color = disabledColor;
			break;
		default:
			mWidget.color = mDefaultColor;
			break;
		}
	}
}

public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick delegates are running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField]
	private bool mIsEnabled = true;

	/// <summary>A disabled button ignores clicks and shows disabledColor.</summary>
	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			if (mIsEnabled != value)
			{
				mIsEnabled = value;
				SetState(value ? State.Normal : State.Disabled);
			}
		}
	}

	protected void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				current = null;
			}
		}
	}
}

public class UIEventTrigger : MonoBehaviour
{
	/// <summary>The trigger whose delegates are running.</summary>
	public static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public List<EventDelegate> onPress = new List<EventDelegate>();

	protected void OnClick()
	{
		Run(onClick);
	}

	protected void OnPress(bool pressed)
	{
		if (pressed)
		{
			Run(onPress);
		}
	}

	private void Run(List<EventDelegate> list)
	{
		if (current != null)
		{
			return;
		}
		current = this;
		try
		{
			EventDelegate.Execute(list);
		}
		finally
		{
			current = null;
		}
	}
}
