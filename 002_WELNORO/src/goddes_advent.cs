using UnityEngine;

/// <summary>
/// The goddess on the field while summoned: her banner at the bottom of the board with the turns
/// left, the damage rate and her lines.
/// </summary>
public class goddes_advent : MonoBehaviour
{
	public void Setup(GoddessesData.GoddessData data)
	{
		MenuUtil.Texture(gameObject, "goddess/goddess_img", "goddess/goddess_" + data.image_id);
		MenuUtil.LabelText(gameObject, "banner/name", data.god_name, false);
		MenuUtil.WidgetColor(gameObject, "banner/bg", data.bg_color);
	}

	public void SetTurnCount(int turn)
	{
		MenuUtil.LabelText(gameObject, "banner/turn/turn_value", turn.ToString(), false);
	}

	public void SetGoddessMessage(string message)
	{
		MenuUtil.LabelText(gameObject, "balloon/balloon_txt", message, false);
	}

	/// <summary>
	/// ダメージ倍率を整数部と小数部で表示する（1.1 は 1 と 1）.
	/// </summary>
	public void SetElementRate(int whole, int fraction)
	{
		MenuUtil.LabelText(gameObject, "banner/rate/rate_value", whole.ToString() + "." + fraction.ToString(), false);
	}

	/// <summary>
	/// 盤面の下に入ってくる.
	/// </summary>
	public void StartInAnimation()
	{
		MenuUtil.SetTrigger(gameObject, null, "in");
	}

	/// <summary>
	/// 盤面の下から出ていく.
	/// </summary>
	public void StartOutAnimation()
	{
		MenuUtil.SetTrigger(gameObject, null, "out");
	}

	/// <summary>
	/// 連続召喚で倍率が上がった演出.
	/// </summary>
	public void StartRateAnimation()
	{
		MenuUtil.SetTrigger(gameObject, "banner/rate", "up");
	}
}
