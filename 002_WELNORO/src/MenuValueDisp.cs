using UnityEngine;

/// <summary>
/// 「値 / 最大」の表示 (レベル, スキルレベル, コスト, 所持ダイバー数).
/// 値が最大を超えたら値を赤で出す.
/// </summary>
public class MenuValueDisp
{
	private static readonly Color overColor = new Color(1.0f, 0f, 0f, 1.0f);

	/// <summary>
	/// obj の path (null なら obj) の下の valueName に value, maxName に max を出す.
	/// titleName があればそのラベルも表示する. frame が正なら value まで数え上げる.
	/// bHideMax なら最大を出さない. bActive ならラベルを表示状態にもする. maxFormat は最大の書式 (既定 "/{0}").
	/// </summary>
	public static void Init(GameObject obj, string path, string valueName, string maxName, int value, int max,
		string titleName = null, int frame = 0, bool bHideMax = false, bool bActive = false, string maxFormat = null)
	{
		GameObject root = obj;
		if (obj != null && !string.IsNullOrEmpty(path))
		{
			Transform t = obj.transform.Find(path);
			root = (t != null) ? t.gameObject : null;
		}
		if (root == null)
		{
			return;
		}

		MenuUtil.LabelTextColor(root, valueName, value.ToString(), (value > max) ? overColor : Color.white);
		if (frame > 0)
		{
			MenuUtil.LabelNumber(root, valueName, 0, value, frame);
		}
		if (bActive)
		{
			MenuUtil.Active(root, valueName, true);
		}

		MenuUtil.LabelText(root, maxName, string.Format(maxFormat ?? "/{0}", max), bActive);
		MenuUtil.Active(root, maxName, !bHideMax);

		if (!string.IsNullOrEmpty(titleName))
		{
			MenuUtil.Active(root, titleName, true);
		}
	}

	/// <summary>
	/// 所持ダイバー数 / 枠 (obj の下の have_diver).
	/// </summary>
	public static void InitHaveCard(GameObject obj)
	{
		int num = 0;
		foreach (SaveData.DiverInfo info in SaveData.Data.diverList)
		{
			if (info.DiverID > 0)
			{
				num++;
			}
		}
		Init(obj, "have_diver", "value", "value_max", num, SaveData.Data.CardMax);
	}
}
