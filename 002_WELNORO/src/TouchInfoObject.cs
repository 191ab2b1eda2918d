using UnityEngine;

/// <summary>
/// タッチで情報を出す所 (パーティの枠など). タッチをイベント (チュートリアル) に callBackParam で知らせる.
/// </summary>
public class TouchInfoObject : MonoBehaviour
{
	[HideInInspector]
	public int callBackParam;

	private void OnClick()
	{
		SingletonMonoBehaviour<EventManager>.Instance.Touch(callBackParam);
	}
}
