/*
 * An NGUI tweener that animates a plain float from `from` to `to` and raises onUpdate whenever the
 * value changes. Begin starts from the current value; a zero or negative duration jumps to the end
 * and disables the tween.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

[Serializable]
public class TweenValueCallback : UnityEvent<float> { }
public class TweenValue : UITweener
{
    public float from;
    public float to = 1f;
	public TweenValueCallback onUpdate = new TweenValueCallback();

	/// <summary>
	/// Because this starts at -1, the first sampled value, even 0, counts as a change and fires
	/// onUpdate.
	/// </summary>
	float mValue = -1f;
	public float value
	{
		get
		{
			return mValue;
		}
		set
		{
			if(mValue != value){
				mValue = value;
				onUpdate.Invoke(mValue);
			}
		}
	}

	/// <summary>
	/// Tween's current value.
	/// </summary>
	protected override void OnUpdate (float factor, bool isFinished) 
	{
		value = Mathf.Lerp(from, to, factor);
	}

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public TweenValue Begin(GameObject go, float duration, float value, float delay = 0)
	{
		TweenValue comp = UITweener.Begin<TweenValue>(go, duration);
		comp.from = comp.value;
		comp.to = value;
		comp.delay = delay;
		
		if (duration <= 0f) {
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	
	public override void SetStartToCurrentValue () { from = value; }
	public override void SetEndToCurrentValue () { to = value; }
}
