// Stands in for the cue-sheet class that CRI Atom Craft (the CRIWARE audio middleware) generates for
// a project, CRIWAREWork, of which the game names only the BGM cue ids. A plain stand-in, not the
// generated file: only the cue the game names, numbered as the game's own calls number it (the title
// BGM is played as cue 0 by Title.cs).
public static class CRIWAREWork
{
	public enum BGM_ID
	{
		TITLE = 0
	}
}
