/// <summary>
/// サーバーの RESULT の値.
/// </summary>
public enum GameResultType
{
	SUCCESS = 1,
}
