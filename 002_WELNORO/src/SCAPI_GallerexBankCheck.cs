/*
 * Resumes a pending Gallerex bank purchase and records how it ends. Open sets Status to NONE,
 * raises sc.wwwAccessDummy, attaches the success, cancel and error handlers, and then calls
 * ContinuePurchase. A cancel is recorded as COMPLTE, the same as a success. Every outcome clears
 * wwwAccessDummy except a network error that is retried. Done returns false while Status is NONE
 * and detaches the handlers once it changes.
 */
using UnityEngine;

public class SCAPI_GallerexBankCheck : SCAPI_Base
{

	private enum STATUS : int
	{
		ERROR = -1,
		NONE = 0,
		COMPLTE,
	}

	public int Status;
	private bool bRegisted;
	/// <summary>
	/// Each network error decrements this count and retries while the result stays above zero.
	/// Starting from 3, the first two network errors retry and the third sets ERROR. Any other
	/// error code sets ERROR at once.
	/// </summary>
	private int RetryCount = 3;

	public SCAPI_GallerexBankCheck ()
	{

	}

	~SCAPI_GallerexBankCheck ()
	{
		registDelegate (false);
	}

	public override void Open ()
	{
		sc = ServerClient.Instance;

		Status = (int)STATUS.NONE;
		sc.wwwAccessDummy = true;

		registDelegate (true);
		Gallerex.GALLANO.Bank.ContinuePurchase ();
	}

	void registDelegate(bool bRegist)
	{
		if (bRegist) {
			if (!bRegisted) {
				Gallerex.GALLANO.GallerexEventManager.purchaseSuccessEvent += onComplete;
				Gallerex.GALLANO.GallerexEventManager.purchaseCancelEvent += onCancel;
				Gallerex.GALLANO.GallerexEventManager.purchaseErrorEvent += onError;
				bRegisted = true;
			}
		}
		else {
			if (bRegisted) {
				Gallerex.GALLANO.GallerexEventManager.purchaseSuccessEvent -= onComplete;
				Gallerex.GALLANO.GallerexEventManager.purchaseCancelEvent -= onCancel;
				Gallerex.GALLANO.GallerexEventManager.purchaseErrorEvent -= onError;
				bRegisted = false;
			}
		}
	}

	private void onComplete(string args)
	{
		Status = (int)STATUS.COMPLTE;
		sc.wwwAccessDummy = false;
	}

	private void onCancel(long e)
	{
		Status = (int)STATUS.COMPLTE;
		sc.wwwAccessDummy = false;
	}

	private void onError(long e){
		if (e == Gallerex.GALLANO.ErrorCode.NETWORK_ERROR) {
			if( 0 >= --RetryCount ){
				Status = (int)STATUS.ERROR;
				sc.wwwAccessDummy = false;
			}else{
				Gallerex.GALLANO.Bank.ContinuePurchase();
			}
		} else {
			Status = (int)STATUS.ERROR;
			sc.wwwAccessDummy = false;
		}
	}

	public override bool Done (string res)
	{
		// Waits for one of the purchase events before the handlers are detached.
		if (Status == (int)STATUS.NONE)
			return false;

		registDelegate (false);
		return true;
	}
}
