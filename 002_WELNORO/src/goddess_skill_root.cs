using UnityEngine;

/// <summary>
/// The goddess summon cut-in: the goddess picture and the number of summons in a row.
/// </summary>
public class goddess_skill_root : MonoBehaviour
{
	/// <summary>
	/// 女神の画像を読み込む.
	/// </summary>
	public void Setup(int imageId)
	{
		MenuUtil.Texture(gameObject, "goddess/goddess_img", "goddess/goddess_" + imageId);
	}

	/// <summary>
	/// 召喚演出を流す. continuityCount は連続召喚の回数（初回 0）.
	/// </summary>
	public void StartAnimation(int continuityCount)
	{
		MenuUtil.LabelText(gameObject, "count/count_value", (continuityCount + 1).ToString());
		MenuUtil.Active(gameObject, "count", continuityCount > 0);
		MenuUtil.SetTrigger(gameObject, null, "start");
	}
}
