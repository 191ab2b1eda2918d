// Plain stand-in (not a rebuild) for the account service that the WELNORO requests call at
// https://sdk.provider.example/app/...; listens on 127.0.0.1 (the engine stand-in maps the host
// name here). Its accounts stay in its state file when given one. Payments are never completed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Servers
{
	public class AccountServer : StubServer
	{
		/// <summary>
		/// The host name the WELNORO code sends its requests to, and the sdk_domain the SDK version reply hands back.
		/// </summary>
		public const string HostName = "sdk.provider.example";

		// Values of "stage" in the version replies (eSDKVersionStageType / eGameVersionStageType;
		// Redirection, never sent here, would be 3).
		public const int StageNormal = 1;
		public const int StageForceUpdate = 2;

		const string UpdateUrl = "https://store.example/app";

		sealed class Account
		{
			public string Uid, FastId, FastSign;
			public string Email, Password, EmailId, EmailSign, ResetKey;
			public string FacebookId, FacebookSign;
			public string PushToken;
		}

		// Products of the productid list: product_id, name, price, gold.
		static readonly string[][] Products =
		{
			new[] { "com.example.app.gem_60", "gem_60", "30", "60" },
			new[] { "com.example.app.gem_330", "gem_330", "150", "330" },
			new[] { "com.example.app.gem_700", "gem_700", "300", "700" },
		};

		// The state file's content.
		sealed class Saved
		{
			public List<Account> Accounts;
			public long NextId;
		}

		readonly List<Account> m_accounts = new List<Account>();
		long m_nextId = 100001;

		public AccountServer(int port = 0) : base(port)
		{
		}

		/// <summary>
		/// While true every login (fast, e-mail, Facebook) is refused with its login error code.
		/// </summary>
		public bool RefuseLogins { get; set; }

		// A client version below the minimum is told to update (stage ForceUpdate); the current one is sent as stage_version.
		public string SdkVersionMin { get; set; } = "1.1.2";
		public string SdkVersionCurrent { get; set; } = "1.1.2";
		public string GameVersionMin { get; set; } = "0";
		public string GameVersionCurrent { get; set; } = "0";

		/// <summary>
		/// The reset key that email_forget would have mailed to this address; null when none is pending.
		/// </summary>
		public string ResetKeyOf(string email)
		{
			lock (Sync)
			{
				Account a = m_accounts.FirstOrDefault(x => x.Email == email);
				return a == null ? null : a.ResetKey;
			}
		}

		protected override object Handle(StubRequest r)
		{
			if (!r.Path.StartsWith("/app/"))
			{
				return null;
			}
			Account a;
			switch (r.Path.Substring(5))
			{
			case "sdk_version":
				bool sdkOld = Older(r["sdk_version"], SdkVersionMin);
				return Reply(1, "", "stage", sdkOld ? StageForceUpdate : StageNormal, "stage_version", SdkVersionCurrent,
					"sdk_domain", sdkOld ? UpdateUrl : HostName, "sdk_data", "", "sdk_stage_domain", "", "sdk_stage_data", "");

			case "game_version":
				bool gameOld = Older(r["client_version"], GameVersionMin);
				return Reply(1, "", "stage", gameOld ? StageForceUpdate : StageNormal, "stage_version", GameVersionCurrent,
					"game_url", gameOld ? UpdateUrl : "", "game_data", "", "game_stage_url", "", "game_stage_data", "");

			case "fast_reg":
				if (string.IsNullOrEmpty(r["key"]))
				{
					return Reply(10001, "Key Error!");
				}
				a = NewAccount();
				a.FastId = NewId();
				a.FastSign = NewSign();
				return Reply(1, "", "fast_id", long.Parse(a.FastId), "sign", a.FastSign, "uid", long.Parse(a.Uid), "result_game", "1");

			case "fast_login":
				a = m_accounts.FirstOrDefault(x => x.FastId != null && x.FastId == r["fast_id"]);
				if (RefuseLogins || a == null || a.FastSign != r["sign"])
				{
					return Reply(20001, "Fast Login Failed! Account authorization failed.");
				}
				return Reply(1, "", "fast_id", long.Parse(a.FastId), "sign", a.FastSign, "uid", long.Parse(a.Uid));

			case "email_reg":
				if (string.IsNullOrEmpty(r["email"]) || string.IsNullOrEmpty(r["passwd"]))
				{
					return Reply(10002, "Parameter Error! Lost parameter.");
				}
				if (ByEmail(r["email"]) != null)
				{
					return Reply(20100, "Email Already Exist!");
				}
				a = NewAccount();
				SetEmail(a, r["email"], r["passwd"]);
				return EmailReply(a, "result_game", "1");

			case "email_login":
				a = ByEmail(r["email"]);
				if (RefuseLogins || a == null || a.Password != r["passwd"])
				{
					return Reply(30001, "Email Login Failed!");
				}
				return EmailReply(a);

			case "email_play":
				a = m_accounts.FirstOrDefault(x => x.EmailId != null && x.EmailId == r["email_id"]);
				if (RefuseLogins || a == null || a.EmailSign != r["sign"])
				{
					return Reply(30001, "Email Login Failed!");
				}
				return EmailReply(a);

			case "email_bind":
				a = m_accounts.FirstOrDefault(x => x.FastId != null && x.FastId == r["fast_id"]);
				if (a == null)
				{
					return Reply(30100, "Bind Email Failed! Fast ID did not exist.");
				}
				if (a.FastSign != r["sign"])
				{
					return Reply(30101, "Bind Email Failed! Signature error.");
				}
				if (ByEmail(r["email"]) != null)
				{
					return Reply(30102, "Email has been bind!");
				}
				if (a.Email != null)
				{
					return Reply(30103, "Account has been bind!");
				}
				SetEmail(a, r["email"], r["passwd"]);
				return EmailReply(a);

			case "email_forget":
				a = ByEmail(r["email"]);
				if (a == null)
				{
					return Reply(30201, "Email did not Exist!");
				}
				a.ResetKey = NewSign().Substring(0, 8);
				return Reply(1, "");

			case "email_reset":
				a = ByEmail(r["email"]);
				if (a == null)
				{
					return Reply(30201, "Email did not Exist!");
				}
				if (a.ResetKey == null)
				{
					return Reply(30301, "Email No Reset Request!");
				}
				if (a.ResetKey != r["reset_key"])
				{
					return Reply(30303, "Reset Key Check Failed!");
				}
				a.Password = r["new_passwd"];
				a.ResetKey = null;
				return Reply(1, "");

			case "email_passwd_update":
				a = ByEmail(r["email"]);
				if (a == null || a.Password != r["old_passwd"])
				{
					return Reply(30401, "Cannot change email password!");
				}
				a.Password = r["new_passwd"];
				return Reply(1, "");

			case "fb_reg":
				if (string.IsNullOrEmpty(r["facebook_id"]))
				{
					return Reply(10002, "Parameter Error! Lost parameter.");
				}
				if (ByFacebook(r["facebook_id"]) != null)
				{
					return Reply(50001, "Facebook account is registered");
				}
				a = NewAccount();
				SetFacebook(a, r["facebook_id"]);
				return FacebookReply(a, "result_game", "1");

			case "fb_login":
				a = ByFacebook(r["fb_id"]);
				if (RefuseLogins || a == null)
				{
					return Reply(50101, "Facebook login failed! Please retry");
				}
				return FacebookReply(a);

			case "fb_play":
				a = ByFacebook(r["fb_id"]);
				if (RefuseLogins || a == null || a.FacebookSign != r["fb_sign"])
				{
					return Reply(50201, "Facebook login failed");
				}
				return FacebookReply(a);

			case "fb_bind":
				a = m_accounts.FirstOrDefault(x => x.FastId != null && x.FastId == r["fast_id"]);
				if (a == null || a.FastSign != r["sign"] || string.IsNullOrEmpty(r["facebook_id"]))
				{
					return Reply(50301, "Facebook binding failed");
				}
				if (ByFacebook(r["facebook_id"]) != null)
				{
					return Reply(50303, "Facebook account already bonded to another account");
				}
				if (a.FacebookId != null)
				{
					return Reply(50304, "Quick Start ID already bonded to another Facebook account");
				}
				SetFacebook(a, r["facebook_id"]);
				return FacebookReply(a);

			case "productid":
				return Reply(1, "", "data", Products.Select(p => new { product_id = p[0], name = p[1], icon = "", price = p[2], gold = p[3] }).ToArray());

			case "mycard_pay":
				// Only hands out an order; the payment itself never goes through (see payment).
				if (!Products.Any(p => p[0] == r["product_id"]))
				{
					return Reply(62110, "No product id list!");
				}
				return Reply(1, "", "auth_code", NewSign(), "id", "mc" + NewId());

			case "payment":
				return Reply(60120, "Transaction failed!");

			case "push":
				a = m_accounts.FirstOrDefault(x => x.Uid == r["uid"]);
				if (a != null)
				{
					a.PushToken = r["token"];
				}
				return Reply(1, "");
			}
			return null;
		}

		protected override object SavedState()
		{
			return new Saved { Accounts = m_accounts, NextId = m_nextId };
		}

		protected override void Restore(string json)
		{
			Saved saved = Read<Saved>(json);
			m_accounts.Clear();
			m_accounts.AddRange(saved.Accounts);
			m_nextId = saved.NextId;
		}

		Account NewAccount()
		{
			Account a = new Account { Uid = NewId() };
			m_accounts.Add(a);
			return a;
		}

		string NewId()
		{
			return (m_nextId++).ToString();
		}

		static string NewSign()
		{
			return Guid.NewGuid().ToString("N");
		}

		Account ByEmail(string email)
		{
			return email == null ? null : m_accounts.FirstOrDefault(x => x.Email == email);
		}

		Account ByFacebook(string facebookId)
		{
			return facebookId == null ? null : m_accounts.FirstOrDefault(x => x.FacebookId == facebookId);
		}

		void SetEmail(Account a, string email, string password)
		{
			a.Email = email;
			a.Password = password;
			a.EmailId = NewId();
			a.EmailSign = NewSign();
		}

		/// <summary>
		/// The reply's fb_id is the Facebook id itself, so fb_login (which sends the Facebook id as fb_id) and fb_play agree.
		/// </summary>
		static void SetFacebook(Account a, string facebookId)
		{
			a.FacebookId = facebookId;
			a.FacebookSign = NewSign();
		}

		static object EmailReply(Account a, params object[] more)
		{
			return Reply(1, "", new object[] { "email_id", long.Parse(a.EmailId), "sign", a.EmailSign, "uid", long.Parse(a.Uid) }.Concat(more).ToArray());
		}

		static object FacebookReply(Account a, params object[] more)
		{
			return Reply(1, "", new object[] { "fb_id", a.FacebookId, "sign", a.FacebookSign, "uid", long.Parse(a.Uid) }.Concat(more).ToArray());
		}

		/// <summary>
		/// succ is 1 on success, else the error code the client shows; then name/value pairs.
		/// </summary>
		static Dictionary<string, object> Reply(int succ, string errorMsg, params object[] pairs)
		{
			Dictionary<string, object> reply = new Dictionary<string, object> { ["succ"] = succ, ["errorMsg"] = errorMsg, ["runtime"] = 0.01 };
			for (int i = 0; i < pairs.Length; i += 2)
			{
				reply[(string)pairs[i]] = pairs[i + 1];
			}
			return reply;
		}

		/// <summary>
		/// Compares dotted version numbers part by part ("1.1.2" &lt; "1.2"); a missing or non-numeric part counts as 0.
		/// </summary>
		static bool Older(string version, string minimum)
		{
			long[] v = Parts(version), m = Parts(minimum);
			for (int i = 0; i < Math.Max(v.Length, m.Length); i++)
			{
				long a = i < v.Length ? v[i] : 0, b = i < m.Length ? m[i] : 0;
				if (a != b)
				{
					return a < b;
				}
			}
			return false;
		}

		static long[] Parts(string version)
		{
			return (version ?? "").Split('.').Select(p => { long n; return long.TryParse(p, out n) ? n : 0; }).ToArray();
		}
	}
}
