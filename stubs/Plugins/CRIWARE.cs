// Stands in for the cue-sheet class that CRI Atom Craft (the CRIWARE audio middleware) generates for
// a project, CRIWAREWork, of which the game names only the BGM cue ids. A plain stand-in, not the
// generated file: only the cues the game names, numbered as the game's own calls number them (the title
// BGM is played as cue 0 by Title.cs, the menu BGM as cue 1 by the menu screens).
public static class CRIWAREWork
{
	public enum BGM_ID
	{
		TITLE = 0,
		BGM = 1
	}
}
