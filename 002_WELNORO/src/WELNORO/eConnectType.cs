namespace WELNORO
{
	/// <summary>
	/// How ConnectToSDK sends a request: fields in the query string (GET) or as form data (POST).
	/// </summary>
	public enum eConnectType
	{
		kHttpGET,
		kHttpPOST,
	}
}
