using UnityEngine;

/// <summary>
/// 背景黒遮蔽. The dark layer behind the board, stretched over the board's rectangle.
/// </summary>
public class BgMask : MonoBehaviour
{
	/// <summary>
	/// 盤面の左下と右上（NGUI の世界座標）に合わせる.
	/// </summary>
	public void SetAnchor(Vector2 leftBottom, Vector2 rightTop)
	{
		transform.position = new Vector3((leftBottom.x + rightTop.x) * 0.5f, (leftBottom.y + rightTop.y) * 0.5f, transform.position.z);
		transform.localScale = new Vector3(rightTop.x - leftBottom.x, rightTop.y - leftBottom.y, 1f);
	}
}
