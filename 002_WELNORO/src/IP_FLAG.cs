/// <summary>
/// ステージの ip_flag. ON (1) のステージはキャラクターの権利の都合で録画などを止める
/// </summary>
public enum IP_FLAG
{
	ON = 1,
}
