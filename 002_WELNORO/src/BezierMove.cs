/*
 * Moves its own transform along a cubic Bezier curve in local space, then fires an optional
 * callback and destroys its game object. SetBezierNode stores the four points and makes this
 * transform the target. Update waits until a target exists and the delay has run out, then
 * advances the curve parameter by scaled frame time.
 */
using UnityEngine;

public class BezierMove : MonoBehaviour {

	public Transform target = null;

	//回调参数
	public delegate void callbackDelegate(int index);
	public callbackDelegate CallbackEvent = null;
	public int CallbackEventParam = 0;

	private float beziverTime = 0.0f;
	public float timeScale = 1.7f;
	
	//bezier四点坐标
	public Vector3[] pl = new Vector3[4];
	
	//延迟时长
	private float delayTime = 0.3f;
	
	//初始化
	void Start() {
	}
	
	void Update() {

		//目标为空或仍在延迟中则返回
		if(target == null || delayTime > 0){
			delayTime -= Time.deltaTime;
			return;
		}

		if(beziverTime > 1.0f) {
			//完成贝塞尔，回调，销毁
			if (CallbackEvent != null) {
				CallbackEvent(CallbackEventParam);
			}
			// Destroy takes effect at the end of the frame, so the lines below still run once more
			// with the parameter above 1, placing the object past p3.
			GameObject.Destroy(this.gameObject);
		}
		
		//时间戳（控制速度）
		beziverTime += Time.deltaTime * timeScale;
		
		//计算贝塞尔位置
		target.localPosition = CalculatePosition(beziverTime, pl[0], pl[1], pl[2], pl[3]);
	}
	
	/// <summary>
	/// 计算贝塞尔位置
	/// </summary>
	/// <returns>位置</returns>
	private Vector3 CalculatePosition(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3) {
		// Bernstein form (1-t)^3·p0 + 3(1-t)^2·t·p1 + 3(1-t)·t^2·p2 + t^3·p3: t=0 gives p0, t=1
		// gives p3, and t=0.5 weights the points 1/8, 3/8, 3/8, 1/8.
		float rt   = 1 - t,
		      time = t * t,
		      rtFa = rt * rt,
		      rtRt = rtFa * rt,
		      timeT= time * t;
		
		Vector3 targetPosition = rtRt * p0;
		targetPosition += 3 * rtFa* t * p1;
		targetPosition += 3 * rt * time * p2;
		targetPosition += timeT * p3;
		
		return targetPosition;
	}
	
	public void SetTimeScale(float scale) {
		this.timeScale = scale;
	}
	
	/// <summary>
	/// 设置贝塞尔曲线控制点
	/// </summary>
	public void SetBezierNode(Vector3 p0,Vector3 p1,Vector3 p2,Vector3 p3) {
		pl[0] = p0;
		pl[1] = p1;
		pl[2] = p2;
		pl[3] = p3;
		target = this.transform;
		if (target != null) {
			target.localPosition = p0;
		}
	}
}
