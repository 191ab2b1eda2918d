using UnityEngine;

/// <summary>
/// A particle that waits <see cref="delay"/> seconds, flies to <see cref="TargetPos"/> along an arc
/// bent sideways by up to <see cref="random_circle"/>, reports its arrival and removes itself.
/// </summary>
public class PtclMoveTarget : MonoBehaviour
{
	public delegate void callbackArrive(Vector3 pos, int point, int param);

	public Vector3 TargetPos;
	public float random_circle = 0.3f;	//!< 軌道の横ぶれの大きさ（距離に対する割合）
	public float delay;					//!< 飛び始めるまでの秒数
	public float moveTime = 0.4f;		//!< 飛んでいる秒数
	public int AttackPoint;				//!< 着いた時に callBack へ渡す値
	public int callBackParam;			//!< 着いた時に callBack へ渡す値
	public callbackArrive callBack;
	public System.Action onArrive;

	Vector3 startPos;
	Vector3 bend;
	float time;
	bool started;

	void Update()
	{
		if (delay > 0f)
		{
			delay -= Time.deltaTime;
			return;
		}
		if (!started)
		{
			started = true;
			startPos = transform.position;
			// 進む向きに直角な方向へ曲げる
			Vector3 dir = TargetPos - startPos;
			Vector3 side = new Vector3(-dir.y, dir.x, 0f);
			bend = side * Random.Range(-random_circle, random_circle);
		}

		time += Time.deltaTime;
		float t = moveTime > 0f ? Mathf.Clamp01(time / moveTime) : 1f;
		transform.position = Vector3.Lerp(startPos, TargetPos, t) + bend * (4f * t * (1f - t));

		if (t >= 1f)
		{
			Arrive();
		}
	}

	void Arrive()
	{
		if (callBack != null)
		{
			callBack(TargetPos, AttackPoint, callBackParam);
		}
		if (onArrive != null)
		{
			onArrive();
		}
		callBack = null;
		onArrive = null;
		Destroy(gameObject);
	}
}
