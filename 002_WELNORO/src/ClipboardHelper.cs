/*
 * Reads and writes the system clipboard through UniPasteBoard.
 */
using UnityEngine;

public static class ClipboardHelper
{
    public static void SetString(string value)
    {
        UniPasteBoard.SetClipBoardString(value);
    }

    public static string GetString()
    {
        return UniPasteBoard.GetClipBoardString();
    }
}
