/// <summary>
/// 女神スキル: ドリームマスターのスコアアップ
/// ランキングステージで女神のスキルを使った後, スコアに rate を掛ける
/// </summary>
public class DreamMastersScoreUp
{
	private float rate = 1.0f;

	public DreamMastersScoreUp(float rate)
	{
		this.rate = rate;
	}

	public float GetRate()
	{
		return rate;
	}
}
