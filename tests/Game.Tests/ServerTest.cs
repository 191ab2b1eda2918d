using System;
using System.Linq;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The server client against the stand-ins: scene MpLogo without its Logo (the test drives the
	/// client itself), a new save file, the client initialised.
	/// </summary>
	public abstract class ServerTest : GameTest
	{
		readonly StandIns servers;
		protected readonly GameServer server;
		protected readonly BillingServer billing;
		protected readonly ServerClient client;

		protected ServerTest()
		{
			servers = new StandIns();
			server = servers.Game;
			billing = servers.Billing;
			Scene("MpLogo", "Logo");
			client = SingletonMonoBehaviour<ServerClient>.Instance;
			SaveData.CreateSaveFile();
			client.Init(true);
		}

		public override void Dispose()
		{
			servers.Dispose();
			base.Dispose();
		}

		/// <summary>The title's calls: maintenance, version check, config (then session, token, login, the user's data).</summary>
		protected GameServer.Player Login()
		{
			client.Request(ServerClient.SEQ.MAINTENANCE);
			client.Request(ServerClient.SEQ.VERSION_CHECK);
			client.Request(ServerClient.SEQ.CONFIG);
			Run();
			return server.PlayerOf(SCAPI_Session.Data.SESSION_DATA.user_id);
		}

		/// <summary>Runs until the client has no call left.</summary>
		protected void Run()
		{
			Run(() => !client.IsBusy());
		}

		protected void Run(Func<bool> done)
		{
			Assert.True(Engine.RunUntil(done, 600), string.Join(" ", server.Requests.Select(r => r.Path).Reverse().Take(4)) + " " + client.ErrorCode + " " + string.Join("\n", Engine.Exceptions));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
