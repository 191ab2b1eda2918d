using UnityEngine;

/// <summary>
/// 背景ブルーム遮蔽. The glow layer over the board, stretched over the board's rectangle.
/// </summary>
public class BgBloom : MonoBehaviour
{
	public Color maskColor = new Color(1f, 1f, 1f, 0.5f);	//!< 光の色（低スペックでは透明にする）

	/// <summary>
	/// 盤面の左下と右上（NGUI の世界座標）に合わせる.
	/// </summary>
	public void SetAnchor(Vector2 leftBottom, Vector2 rightTop)
	{
		transform.position = new Vector3((leftBottom.x + rightTop.x) * 0.5f, (leftBottom.y + rightTop.y) * 0.5f, transform.position.z);
		transform.localScale = new Vector3(rightTop.x - leftBottom.x, rightTop.y - leftBottom.y, 1f);
	}
}
