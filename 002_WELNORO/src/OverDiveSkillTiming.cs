/// <summary>
/// オーバーダイブスキルの発動タイミング (スキルデータの skill_action).
/// 0 はタイミングを持たないスキル (他の処理から直接呼ばれるもの).
/// </summary>
public enum OverDiveSkillTiming
{
	GameStart = 1,	// ゲーム開始時
	TurnStart,		// ターン開始時
	WaveMoved,		// ウェーブ移動時
}
