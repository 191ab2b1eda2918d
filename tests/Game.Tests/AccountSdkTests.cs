using System;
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
			// Statics outlive each test instance, so the instance left by an earlier test is
			// cleared first.
			ObjectManager.inst = null;
			sdk = Engine.CreateSceneObject("WELNORO").AddComponent<ObjectManager>();
			Assert.True(sdk.InitializePlatformInformation("YOUR_APP_ID", "YOUR_APP_KEY", "YOUR_APP_SECRET", "1.0.0"));
			// One frame runs the new behaviour's Start, which Engine.Step calls only for awoken
			// behaviours.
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
			// An error callback sets errorId, so the wait also ends on failure. Past 100 frames
			// RunUntil returns false and the assert fails.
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
		public void EmailRegisterThenLoginGiveTheSameAccount()
		{
			EmailRegisterResponseData reg = null;
			sdk.SendEmailRegisterEx("player+1@example.com", "se&cret+1", d => reg = d, OnError, OnError);
			Wait(() => reg != null);

			EmailLoginResponseData login = null;
			sdk.SendEmailLoginEx("player+1@example.com", "se&cret+1", d => login = d, OnError, OnError);
			Wait(() => login != null);

			Assert.Equal(0, errorId);
			Assert.Equal(reg.uid, login.uid);
			Assert.Equal(reg.email_id, login.email_id);
			Assert.Equal(reg.email_sign, login.email_sign);
			// the password goes in the body, never in a URL
			Assert.All(account.Requests, r => Assert.Null(r.Query["passwd"]));
			// the address is kept as typed: the forgotten-password request finds it
			EmailForgetResponseData forget = null;
			sdk.SendEmailForgetEx("player+1@example.com", d => forget = d, OnError, OnError);
			Wait(() => forget != null);
			Assert.NotNull(account.ResetKeyOf("player+1@example.com"));
		}

		[Fact]
		public void MyCardOrderIsSignedAndItsPaymentStaysUnpaid()
		{
			MyCardAuthCodeResponseData order = null;
			sdk.SendMyCardBuyEx("100001", "sid1", "com.example.app.gem_60", "tw", d => order = d, OnError, OnError);
			Wait(() => order != null);

			StubRequest buy = account.Requests.Last();
			// The listed fields' values are joined in this order with no separator.
			string signed = string.Concat(new[] { "uid", "sid", "product_id", "area", "os_sys", "game", "system_number", "device_id", "game_version", "timestamp", "ip" }.Select(k => buy[k]));
			Assert.Equal(Utilities.Md5Sum(signed + "YOUR_KEY1" + "YOUR_KEY2"), buy["key"]);

			PaymentResponseData paid = null;
			sdk.SendMyCardPayEx("100001", "sid1", order.tid, "receipt", "signature", d => paid = d, OnError, OnError);
			Wait(() => paid != null);

			// The payment gives no reply, and the error callback fires instead.
			Assert.Null(paid);
			Assert.Equal(60120, errorId);
			Assert.Null(sdk.m_Payment.m_response_data.tid);
		}
	}
}
