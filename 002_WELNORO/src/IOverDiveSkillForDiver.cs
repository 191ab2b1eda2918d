/// <summary>
/// ダイバー個別に掛かるオーバーダイブスキル (Clone 時に対象ダイバーの番号を持つ).
/// </summary>
public interface IOverDiveSkillForDiver
{
	int targetDiverIndex { get; set; }
}
