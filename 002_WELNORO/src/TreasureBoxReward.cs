/// <summary>
/// ステージの宝箱 (MapData.StageReward の 4 個)
/// </summary>
public static class TreasureBoxReward
{
	public enum Kind
	{
		Box1,
		Box2,
		Box3,
		Box4,
		Num,
	}
}
