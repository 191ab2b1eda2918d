namespace Gallerex.Impl
{

/// <summary>
/// Carries one error with both code forms: InCode, the internal value after conversion, and ExCode,
/// the external value it came from.
/// </summary>
public struct ErrorDetail
{
	// class Messageから取得できるerrorCode.
	// 内部のみでの利用。
	// ※廃止予定。
	[System.Obsolete]
	public long Code;

	// 課金API失敗時のマーケット固有コード、またはFB固有コード。
	public long InCode;

	// 標準化したコード。
	// additionalInfo:ExCodeおよびexternalInfo:ExCode。
	public long ExCode;

	// マーケット固有の詳細エラー文言が格納される。
	// ※廃止予定。
	[System.Obsolete]
	public string Detail;

	// MNTG側での詳細エラー文言、または通信failメソッドで取得した文言が格納される。
	public string Message;
}
}
