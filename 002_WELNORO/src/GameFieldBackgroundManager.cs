using UnityEngine;

/// <summary>
/// The scenery behind the enemies: one long picture per stage, scrolled one screen width per wave;
/// between waves the party walks to the next screen.
/// </summary>
public class GameFieldBackgroundManager : SingletonMonoBehaviour<GameFieldBackgroundManager>
{
	const float c_waveWidth = 640f;		//!< １ウェーブ分の幅（NGUI 座標）
	const float c_walkTime = 0.8f;		//!< 次のウェーブまで歩く秒数

	[SerializeField] private GameObject backRoot;		//!< 背景のルート
	[SerializeField] private UITexture backTexture;	//!< 背景画像

	float fromX;
	float toX;
	float walkTime = -1f;

	/// <summary>
	/// ステージの背景画像を読み込む.
	/// </summary>
	public void SetBackImage()
	{
		string name = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.FrontImageName;
		backTexture.mainTexture = Resources.Load("bg/" + name + "_back") as Texture;
	}

	/// <summary>
	/// wave 番目のウェーブの位置にする. immediate でなければ歩いて移動する.
	/// </summary>
	public void SetWaveBg(int wave, bool immediate = true)
	{
		toX = -wave * c_waveWidth;
		if (immediate)
		{
			walkTime = -1f;
			SetX(toX);
		}
		else
		{
			fromX = backRoot.transform.localPosition.x;
			walkTime = 0f;
		}
	}

	void Update()
	{
		if (walkTime < 0f)
		{
			return;
		}
		walkTime += Time.deltaTime;
		float t = Mathf.Clamp01(walkTime / c_walkTime);
		SetX(Mathf.Lerp(fromX, toX, t));
		if (t >= 1f)
		{
			walkTime = -1f;
		}
	}

	void SetX(float x)
	{
		Vector3 pos = backRoot.transform.localPosition;
		backRoot.transform.localPosition = new Vector3(x, pos.y, pos.z);
	}
}
