/// <summary>
/// ダウンロードするパッチファイル (CONFIG の CLIENT_PATCH_FILES から作る)
/// </summary>
public class DownloadPatchFile
{
	public string	url;					//!< ダウンロード元
	public string	name;					//!< 保存名 (URLの上二階層)
	public bool		tutorialFlag = false;	//!< チュートリアル中に必要
}
