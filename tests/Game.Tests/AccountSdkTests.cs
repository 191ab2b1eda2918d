using System;
using System.IO;
using System.Linq;
using Servers;
using UnityEngine;
using WELNORO;
using Xunit;

namespace Game.Tests
{
	/// <summary>The account SDK through WELNORO.ObjectManager, set up as RootController does and driven in Logo's order.</summary>
	public class AccountSdkTests : GameTest
	{
		readonly AccountServer account = new AccountServer(0);
		readonly ObjectManager sdk;
		int errorId;
		string errorMsg;

		public AccountSdkTests()
		{
			account.Start();
			WWW.HostMap[AccountServer.HostName] = "127.0.0.1:" + account.Port;
			ObjectManager.inst = null;
			sdk = Engine.CreateSceneObject("WELNORO").AddComponent<ObjectManager>();
			Assert.True(sdk.InitializePlatformInformation("YOUR_APP_ID", "YOUR_APP_KEY", "YOUR_APP_SECRET", "1.0.0"));
			Engine.Step();
		}

		public override void Dispose()
		{
			account.Dispose();
			base.Dispose();
		}

		void OnError(int id, string msg)
		{
			errorId = id;
			errorMsg = msg;
		}

		/// <summary>Runs frames until the reply has come (done) or an error callback has fired.</summary>
		void Wait(Func<bool> done)
		{
			Assert.True(Engine.RunUntil(() => done() || errorId != 0, 100));
			Assert.Empty(Engine.Exceptions);
		}

		FastRegisterResponseData Register()
		{
			FastRegisterResponseData reg = null;
			sdk.SendFastRegisterEx(d => reg = d, OnError, OnError);
			Wait(() => reg != null);
			return reg;
		}

		[Fact]
		public void HandshakeEndsWithTheGuestUidKept()
		{
			SDKVersionCheckResponseData sdkVersion = null;
			sdk.SendSDKVersionCheckEx(d => sdkVersion = d, OnError, OnError);
			Wait(() => sdkVersion != null);
			Assert.Equal(eSDKVersionStageType.kSDKVersionStageNormal, sdkVersion.stage_type);

			GameVersionCheckResponseData gameVersion = null;
			sdk.SendGameVersionCheckEx("1", d => gameVersion = d, OnError, OnError);
			Wait(() => gameVersion != null);
			Assert.Equal(eGameVersionStageType.kGameVersionStageNormal, gameVersion.stage_type);

			FastRegisterResponseData reg = Register();
			Assert.Equal("YOUR_APP_KEY", account.Requests.Last()["key"]);

			FastLoginResponseData login = null;
			sdk.SendFastLoginEx(reg.fast_id, reg.fast_sign, d => login = d, OnError, OnError);
			Wait(() => login != null);

			PushNotificationRegisterResponseData push = null;
			sdk.SendPushRegisterEx(sdk.m_FastRegister.m_response_data.uid, "1", new string('0', 64), d => push = d, OnError, OnError);
			Wait(() => push != null);

			Assert.Equal(0, errorId);
			Assert.Equal(reg.uid, login.uid);
			Assert.Equal("/app/push", account.Requests.Last().Path);
			Assert.Equal(reg.uid, sdk.IsFastRegisted().uid);
		}

		[Fact]
		public void AGuestAccountKeptInTheStateFileSignsInOnTheNextStart()
		{
			account.StateFile = Path.Combine(Engine.PersistentDataPath, "AccountServer.json");
			FastRegisterResponseData reg = Register();
			account.Dispose();

			using (AccountServer next = new AccountServer(0) { StateFile = account.StateFile })
			{
				next.Start();
				WWW.HostMap[AccountServer.HostName] = "127.0.0.1:" + next.Port;
				FastLoginResponseData login = null;
				sdk.SendFastLoginEx(reg.fast_id, reg.fast_sign, d => login = d, OnError, OnError);
				Wait(() => login != null);

				Assert.Equal(0, errorId);
				Assert.Equal(reg.uid, login.uid);
			}
		}

		[Fact]
		public void RefusedLoginReachesTheErrorCallbackWithTheServiceCode()
		{
			FastRegisterResponseData reg = Register();
			account.RefuseLogins = true;

			FastLoginResponseData login = null;
			sdk.SendFastLoginEx(reg.fast_id, reg.fast_sign, d => login = d, OnError, OnError);
			Wait(() => login != null);

			Assert.Null(login);
			Assert.Equal(20001, errorId);
			Assert.Equal("Fast Login Failed! Account authorization failed.", errorMsg);
			Assert.True(sdk.m_FastLogin.IsAnyError());
			Assert.Equal(FastLogin.eConnectStatus.kConnectFinished, sdk.m_FastLogin.GetConnStat());
			Assert.Equal("登入失敗！", WELNORO.Singleton<ErrorCodeHelper>.Instance.GetErrorStringByCode(errorId));
		}

		[Fact]
		public void EmailRegisterThenLoginGiveTheSameAccount()
		{
			EmailRegisterResponseData reg = null;
			sdk.SendEmailRegisterEx("player@example.com", "secret1", d => reg = d, OnError, OnError);
			Wait(() => reg != null);

			EmailLoginResponseData login = null;
			sdk.SendEmailLoginEx("player@example.com", "secret1", d => login = d, OnError, OnError);
			Wait(() => login != null);

			Assert.Equal(0, errorId);
			Assert.Equal("1", reg.result_game);
			Assert.Equal(reg.uid, login.uid);
			Assert.Equal(reg.email_id, login.email_id);
			Assert.Equal(reg.email_sign, login.email_sign);
		}

		[Fact]
		public void MyCardOrderIsSignedAndItsPaymentStaysUnpaid()
		{
			MyCardAuthCodeResponseData order = null;
			sdk.SendMyCardBuyEx("100001", "sid1", "com.example.app.gem_60", "tw", d => order = d, OnError, OnError);
			Wait(() => order != null);

			StubRequest buy = account.Requests.Last();
			string signed = string.Concat(new[] { "uid", "sid", "product_id", "area", "os_sys", "game", "system_number", "device_id", "game_version", "timestamp", "ip" }.Select(k => buy[k]));
			Assert.Equal(Utilities.Md5Sum(signed + "YOUR_KEY1" + "YOUR_KEY2"), buy["key"]);
			Assert.Equal(32, order.authcode.Length);
			Assert.StartsWith("mc", order.tid);

			PaymentResponseData paid = null;
			sdk.SendMyCardPayEx("100001", "sid1", order.tid, "receipt", "signature", d => paid = d, OnError, OnError);
			Wait(() => paid != null);

			Assert.Null(paid);
			Assert.Equal(60120, errorId);
			Assert.Null(sdk.m_Payment.m_response_data.tid);
		}
	}
}
