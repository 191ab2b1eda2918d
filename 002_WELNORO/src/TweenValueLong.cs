/*
 * NGUI tweener that animates a long from from to to and raises onUpdate with each new value; Begin
 * starts it on a GameObject from the current value.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class TweenValueLongCallback : UnityEvent<long> {}

public class TweenValueLong : UITweener
{
	public long from;
	public long to = 1;

	public TweenValueLongCallback onUpdate = new TweenValueLongCallback ();

	private long mValue = -1;

	/// <summary>
	/// onUpdate fires only when the value changes, so repeated samples of one value raise nothing.
	/// </summary>
	public long value { get { return mValue; } set { if (mValue != value) { mValue = value; onUpdate.Invoke (mValue); } } }

	protected override void OnUpdate (float factor, bool isFinished)
	{
		float t = Mathf.Clamp01 (factor);
		// Interpolates in double, then truncates: 0 to 1000 at t 0.25 gives 250, and t 1 lands
		// exactly on to.
		value = (t >= 1f) ? to : from + (long) ((double) (to - from) * t);
	}

	static public TweenValueLong Begin (GameObject go, float duration, long value, float delay = 0)
	{
		var comp = UITweener.Begin<TweenValueLong> (go, duration);

		comp.from = comp.value;
		comp.to = value;
		comp.delay = delay;

		// A zero or negative duration jumps straight to the end value and disables the tween.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	public override void SetStartToCurrentValue () { from = value; }
	public override void SetEndToCurrentValue () { to = value; }
}
