// Stands in for the UniPasteBoard plug-in (the device clipboard). A small replacement, not the real
// plug-in: the clipboard is a string kept in memory for the life of the process.
public static class UniPasteBoard
{
	private static string clipBoard = string.Empty;

	public static string GetClipBoardString()
	{
		return clipBoard;
	}

	public static void SetClipBoardString(string text)
	{
		clipBoard = text ?? string.Empty;
	}
}
