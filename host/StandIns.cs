// The three server stand-ins started on free ports of 127.0.0.1, with the host names the code's
// settings name (the Env_* base URLs, the SDK hosts) sent to them. The host and the tests start the
// game against them. Given a data folder, each keeps its state in a file there (read at the start,
// written at Dispose); else they start empty. The game server's clock runs on the game's time.
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using EvtaFen.ClientSettings;
using Servers;
using UnityEngine;

public sealed class StandIns : IDisposable
{
	public readonly BillingServer Billing = new BillingServer();
	public readonly AccountServer Account = new AccountServer();
	public readonly GameServer Game = new GameServer();

	public StandIns(string folder = null)
	{
		if (folder != null)
		{
			Billing.StateFile = Path.Combine(folder, "BillingServer.json");
			Account.StateFile = Path.Combine(folder, "AccountServer.json");
			Game.StateFile = Path.Combine(folder, "GameServer.json");
		}
		Billing.Wallets = Game.WalletOf;
		// The game server's clock follows the game's time, which the client adds to the server's last
		// time: the wall clock at the start, then the frames run; a new process (Engine.Reset) goes on from there.
		long start = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), last = 0;
		Game.Clock = () =>
		{
			long now = start + (long)(Time.realtimeSinceStartup * 1000);
			if (now < last)
			{
				start += last - now;
				now = last;
			}
			return last = now;
		};
		Billing.Start();
		Account.Start();
		Game.Start();
		string patch = Path.Combine(Scenes.Repo, "tools", "PatchBuilder", "bin", "patch", "patch_001.zip");
		if (File.Exists(patch))
		{
			Game.PatchZip = File.ReadAllBytes(patch);
		}
		foreach (string url in new[] { Env_Product.base_url, Env_Product.maintenance_url, Env_Product.zero_url, Env_Staging.base_url,
			Env_Staging.maintenance_url, Env_Staging.zero_url, Env_SandBox.base_url, Env_SandBox.maintenance_url, Env_SandBox.zero_url })
		{
			WWW.HostMap[new Uri(url).Host] = "127.0.0.1:" + Game.Port;
		}
		WWW.HostMap["api.example"] = WWW.HostMap["sandbox-api.example"] = "127.0.0.1:" + Billing.Port;
		WWW.HostMap[AccountServer.HostName] = "127.0.0.1:" + Account.Port;
	}

	/// <summary>
	/// The account of this device on the game server as an earlier install left it, past the
	/// tutorial stages and the tutorial gacha, with stamina spent on them, the divers of their
	/// treasure boxes and exchange points from divers sold: a returning player on a new install.
	/// Made through the server's own session path with the device's id. Two more players (Dune,
	/// Echo), each on a device of its own, have asked it to be friends.
	/// </summary>
	public GameServer.Player ReturningPlayer()
	{
		using (HttpClient http = new HttpClient())
		{
			int userId = Post(http, "/session/create/1/ja/2/" + SystemInfo.deviceUniqueIdentifier + "/0").GetProperty("SESSION_DATA").GetProperty("user_id").GetInt32();
			foreach (string name in new[] { "Dune", "Echo" })
			{
				JsonElement session = Post(http, "/session/create/1/ja/2/device-" + name + "/0").GetProperty("SESSION_DATA");
				string sid = session.GetProperty("session_id").GetString();
				string token = Post(http, "/accessToken/create/" + sid).GetProperty("ACCESS_TOKEN_DATA").GetProperty("access_token").GetString();
				Game.PlayerOf(session.GetProperty("user_id").GetInt32()).Name = name;
				Post(http, "/friend/request/create/" + sid + "@" + token + "/" + userId);
			}
			GameServer.Player p = Game.PlayerOf(userId);
			p.Name = "Diver";
			p.TutorialFlag = 1;
			p.StageClear = 3;
			p.Ap = p.ApMax - 3;
			p.ExchangePoints = 250;
			for (int s = 1; s <= p.StageClear; s++)
			{
				p.Stages[s] = new GameServer.StageRecord { Stars = 3, PlayCount = 1, ClearCount = 1, HighScore = 1000 * s };
			}
			// the boxes' divers: two training divers and a red one, trained since to its max level
			Game.AddDiver(p, 10, 1);
			Game.AddDiver(p, 10, 1);
			Game.AddDiver(p, 1, 10);
			return p;
		}
	}

	/// <summary>A form post to the game server (no fields) and its reply.</summary>
	JsonElement Post(HttpClient http, string path)
	{
		return JsonDocument.Parse(http.PostAsync(Game.BaseUrl + path, new StringContent("dummy=0")).Result.Content.ReadAsStringAsync().Result).RootElement;
	}

	public void Dispose()
	{
		Game.Dispose();
		Account.Dispose();
		Billing.Dispose();
	}
}
