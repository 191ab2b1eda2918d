/// <summary>
/// サウンドの番号表.
/// </summary>
public class SoundData
{
	/// <summary>
	/// "Menu" の SE 番号.
	/// </summary>
	public static class SE_ID
	{
		/// <summary>ポップアップを閉じる.</summary>
		public const int CLOSE = 15;
	}
}
