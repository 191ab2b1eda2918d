/*
 * Initializes the Gallerex settings for the current user and loads the point balances into save
 * data. Open sets Status to NONE, raises wwwAccessDummy, assigns the balance callbacks and
 * requests the balances. Done returns false until a callback changes Status. On COMPLTE it copies
 * free and charge into GiftPoint and BuyPoint, and it clears wwwAccessDummy on every outcome.
 */
using UnityEngine;

public class SCAPI_GallerexBankInfo : SCAPI_Base
{
	enum STATUS : int
	{
		ERROR = -1,
		NONE = 0,
		COMPLTE,
		CANCEL,
	}

	private int Status;
	private Gallerex.GALLANO.Balance balance;

	public SCAPI_GallerexBankInfo ()
	{

	}

	public override void Open ()
	{
		sc = ServerClient.Instance;

		Status = (int)STATUS.NONE;
		sc.wwwAccessDummy = true;

		int gameID = sc.MPZ_GALLEREX_GAME_ID;
		string userID = sc.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID;
		Gallerex.GALLANO.ENV_TYPE envType = sc.gallerexEnvType;
		RuntimePlatform platform = sc.sdkPlatform;

		Gallerex.GALLANO.Settings.Initialize (gameID, userID, platform, envType);
		Gallerex.GALLANO.Settings.DebugPurchase = sc.sdkDebugMode;

		// The callbacks are assigned with = and so replace any earlier handlers. Only the first
		// balance in the array is used, and an empty array counts as an error.
		Gallerex.GALLANO.GallerexEventManager.getBalanceSuccessEvent = (b) => {
			if(0 < b.Length){
				balance = b[0];
				Status = (int)STATUS.COMPLTE;				
			}else{
				Status = (int)STATUS.ERROR;
			}
		};
		Gallerex.GALLANO.GallerexEventManager.getBalanceErrorEvent = (errorCode) => {
			Status = (int)STATUS.ERROR;
		};
		GallerexBridge.Instance.getBalances ();
	}

	public override bool Done (string res)
	{
		if (Status == (int)STATUS.NONE)
			return false;

		if (Status == (int)STATUS.COMPLTE) {
			SaveData.Data.GiftPoint = (int)balance.free;
			SaveData.Data.BuyPoint = (int)balance.charge;
			sc.wwwAccessDummy = false;
			return true;
		} else if (Status == (int)STATUS.CANCEL) {
			sc.wwwAccessDummy = false;
			return true;
		} else if (Status == (int)STATUS.ERROR) {
			sc.wwwAccessDummy = false;
			return true;
		}

		return false;
	}
}
