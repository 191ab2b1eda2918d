// Stands in for NGUI's tweens: UITweener (with AnimationOrTween.Direction), TweenPosition,
// TweenScale and TweenAlpha. A small replacement written from the game's calls and NGUI's public API
// shape, not NGUI's source. A tween runs while enabled: after its delay it moves its factor from 0 to
// 1 (or back) by Time.deltaTime / duration each frame, shapes it through animationCurve, and applies
// the value (OnUpdate). Once tweens stop at the end, disable themselves and run onFinished; Loop
// tweens start over; PingPong tweens turn round at each end.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Forward = 1
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong
	}

	public Style style = Style.Once;

	/// <summary>Shapes the factor; none (the default) is the straight line NGUI's default curve draws.</summary>
	public AnimationCurve animationCurve;

	public float delay = 0f;

	public float duration = 1f;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private bool mStarted;

	private float mStartTime;

	// Signed: positive plays forward, negative in reverse.
	private float mAmountPerDelta = 1f;

	private float mFactor;

	/// <summary>The factor change per second, signed by the direction of play.</summary>
	private float amountPerDelta
	{
		get
		{
			float perSecond = duration > 0f ? 1f / duration : 1000f;
			return mAmountPerDelta < 0f ? -perSecond : perSecond;
		}
	}

	/// <summary>How far the tween is, 0 (start) to 1 (end).</summary>
	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	public AnimationOrTween.Direction direction
	{
		get { return mAmountPerDelta < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
	}

	protected virtual void Start()
	{
		Update();
	}

	protected void Update()
	{
		float time = Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime)
		{
			return;
		}
		float step = amountPerDelta;
		mFactor += step * Time.deltaTime;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= Mathf.Floor(mFactor);
			}
			else if (mFactor < 0f)
			{
				mFactor += Mathf.Ceil(-mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}
		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	/// <summary>Applies the value at factor (0 to 1), shaped by animationCurve.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (animationCurve != null && animationCurve.keys != null && animationCurve.keys.Length > 0)
		{
			val = animationCurve.Evaluate(val);
		}
		OnUpdate(val, isFinished);
	}

	/// <summary>Plays forward (true) or in reverse (false) from where the tween is.</summary>
	public void Play(bool forward)
	{
		mAmountPerDelta = forward ? 1f : -1f;
		enabled = true;
		Update();
	}

	public void Play()
	{
		Play(true);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>Goes back to the start of the current direction (its end when reversed) and waits the delay again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mAmountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public virtual void SetStartToCurrentValue()
	{
	}

	public virtual void SetEndToCurrentValue()
	{
	}

	/// <summary>
	/// The T tween of go (added when missing), set to play once forward from its start over duration.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = 1f;
		comp.style = Style.Once;
		comp.animationCurve = null;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;

	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;

	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}

	/// <summary>Tweens go's local scale from where it is to scale.</summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens the alpha of the widget or panel on its object (or the first one below it).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;

	public float to = 1f;

	private UIRect mRect;

	private float mAlpha = 1f;

	private float value
	{
		get
		{
			Cache();
			return mRect != null ? mRect.alpha : mAlpha;
		}
		set
		{
			Cache();
			if (mRect != null)
			{
				mRect.alpha = value;
			}
			else
			{
				mAlpha = value;
			}
		}
	}

	private void Cache()
	{
		if (mRect == null)
		{
			mRect = GetComponent<UIRect>();
			if (mRect == null)
			{
				mRect = GetComponentInChildren<UIRect>();
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	/// <summary>Tweens go's alpha from where it is to alpha.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
