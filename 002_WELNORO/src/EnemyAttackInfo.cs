/*
 * Keeps one warning per enemy guid and always displays the most recently added one. The balloon is
 * not stored; each call overwrites it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敵の攻撃の予告と吹き出し
/// 予告は敵 (GUID) ごとに持ち, 最後に出した予告を画面上部に出す. 吹き出しは最後の1つ.
/// null を渡すとその敵の表示を消す (GUID -1 は全部).
/// </summary>
public class EnemyAttackInfo
{
	private class Warning
	{
		public int guid;
		public int enemyID;
		public string text;
	}

	private List<Warning> warnings = new List<Warning>();

	private GameObject root
	{
		get { return SingletonMonoBehaviour<GameSystem>.Instance.Panel_Top; }
	}

	public void SetWarning(string warning, int enemyID, int guid)
	{
		// A negative guid clears all warnings; a null or empty text then simply leaves them
		// cleared.
		if (guid < 0)
		{
			warnings.Clear();
		}
		else
		{
			// Removing first means each guid has at most one entry, and the new one goes to the
			// end of the list.
			warnings.RemoveAll(w => w.guid == guid);
		}
		if (!string.IsNullOrEmpty(warning))
		{
			Warning w = new Warning();
			w.guid = guid;
			w.enemyID = enemyID;
			w.text = warning;
			warnings.Add(w);
		}

		bool show = warnings.Count > 0;
		// When no warnings remain, the label is emptied and the warning object is hidden.
		MenuUtil.LabelText(root, "attack_info/warning/label", show ? warnings[warnings.Count - 1].text : string.Empty, false);
		setActive("attack_info/warning", show);
	}

	public void SetBalloon(string balloon, int enemyID)
	{
		bool show = !string.IsNullOrEmpty(balloon);
		MenuUtil.LabelText(root, "attack_info/balloon/label", show ? balloon : string.Empty, false);
		setActive("attack_info/balloon", show);
	}

	private void setActive(string path, bool sw)
	{
		// Nothing is toggled when the top panel is missing.
		if (root == null)
		{
			return;
		}
		Transform t = root.transform.Find(path);
		if (t != null)
		{
			t.gameObject.SetActive(sw);
		}
	}
}
