using UnityEngine;

/// <summary>
/// 広告枠 (プレースメント) の表示.
/// 画面を開いたとき ("open_" + 画面名) に先読みした枠を出す。広告サービスはこのプロジェクトに含まれないので、
/// どの枠を出したかを記録するだけ。
/// </summary>
public class SCAPI_PreloadPlacement
{
	public static void ShowPlacement(string name)
	{
		Debug.Log("Placement: " + name);
	}
}
