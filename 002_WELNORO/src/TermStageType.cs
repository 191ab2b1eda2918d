/// <summary>
/// 期間イベントステージの種類 (通常, 鍵付き, チャレンジ).
/// </summary>
public enum TermStageType
{
	Normal = 0,
	KeyLocked,
	Challenge,
}
