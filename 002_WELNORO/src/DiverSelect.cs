using UnityEngine;

/// <summary>
/// ブリーフィング（出撃準備）画面のルート (SUB_MENU 26)。
/// パーティ確認 (28) を抜ける時に MenuSubRoot から EndStart で通知され、開始演出を終える。
/// </summary>
public class DiverSelect : MonoBehaviour
{
	public void EndStart()
	{
		MenuUtil.SetBool(gameObject, null, "start", false);
	}
}
