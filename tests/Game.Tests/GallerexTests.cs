using Gallerex.GALLANO;
using Gallerex.Impl;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GallerexTests : GameTest
	{
		readonly BillingServer billing = new BillingServer(0, must: 5, latest: 8);

		public GallerexTests()
		{
			billing.Start();
			WWW.HostMap["api.example"] = "127.0.0.1:" + billing.Port;
			Settings.Initialize(4, "user1", RuntimePlatform.Android, ENV_TYPE.PRODUCTION);
			new GameObject("GallerexEventManager").AddComponent<GallerexEventManager>();
		}

		public override void Dispose()
		{
			billing.Dispose();
			base.Dispose();
		}

		int CheckUpdate(int currentVersion)
		{
			int result = -1;
			// The result starts at -1, so RunUntil waits up to 10 frames for the success event to
			// set a status of 0 or more; if it never fires, the method returns -1.
			GallerexEventManager.checkUpdateSuccessEvent = status => result = status;
			Settings.CurrentAppVersion = currentVersion;
			Version.CheckUpdate();
			Engine.RunUntil(() => result >= 0, 10);
			return result;
		}

		[Fact]
		public void CheckUpdateAsksTheServiceAndDecidesFromItsAnswer()
		{
			Assert.Equal((int)Version.UpdateType.must, CheckUpdate(4));
			Assert.Equal((int)Version.UpdateType.latest, CheckUpdate(5));
			Assert.Equal((int)Version.UpdateType.nothing, CheckUpdate(8));
			Assert.Equal("https://store.example/app", Version.GetMarketURL());
		}

		[Fact]
		public void ReplyWithErrorStatusFillsTheErrorThroughTheDto()
		{
			TransactionDTO dto = new TransactionDTO("{\"status\":\"ng\",\"error\":{\"code\":10120107}}");

			Assert.False(dto.isOK());
			Assert.Equal(10120107, dto.error.ExCode);
			Assert.Equal(ErrorCode.GetErrorMessage(ErrorCode.ConvertCodeExToIn(10120107)), dto.error.Message);
			Assert.Null(dto.TransactionID);
		}
	}
}
