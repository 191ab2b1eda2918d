using System;

/// <summary>
/// カウントダウンを持つ敵攻撃 (隕石・魔女の吐息) のカウントを早める.
/// count 個目以降の攻撃を turn だけ進め, 進めたブロックごとに showEffect を呼ぶ.
/// </summary>
public interface ITurnQuick
{
	void TurnQuick(int count, int turn, Action<BlockObject> showEffect);
}
