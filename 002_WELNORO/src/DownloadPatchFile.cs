/// <summary>
/// A patch file to download: its URL and the name it is recorded under once unpacked.
/// </summary>
public class DownloadPatchFile
{
	public string	url;
	public string	name;
	public bool		tutorialFlag;						// チュートリアル前に必要
}
