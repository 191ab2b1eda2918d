namespace WELNORO
{
	public abstract partial class ConnBase<T1, T2>
	{
		/// <summary>
		/// Where a request stands, in the order a request passes through them.
		/// </summary>
		public enum eConnectStatus
		{
			kConnectStart,
			kCreateRequestString,
			kCreateRequestData,
			kSendGETRequest,
			kSendPOSTRequest,
			kConnectWaiting,
			kConnectTimeout,
			kReceivedData,
			kParseData,
			kConnectFinished,
			kConnectError,
			kConnectErrorNotInit,
			kConnectErrorResponseNoFile,
		}
	}
}
