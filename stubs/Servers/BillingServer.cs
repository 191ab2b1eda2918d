// Plain stand-in (not a rebuild) for the billing and version service that 001_Gallerex calls
// through the Gallerex.GALLANO.ENV URL templates; listens on 127.0.0.1. It answers unpaid: a
// purchase completes only after a test's own MarkPaid call. Its users, transactions and balances
// stay in its state file when given one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Servers
{
	public class BillingServer : StubServer
	{
		// Server error codes, as listed in Gallerex.GALLANO.ErrorCode.errorCodeTable.
		const long InputError = 10020100;
		const long IdError = 10120102;
		const long ReceiptError = 10120107;
		const long TimesOver = 10120109;
		const long ProductNotDefined = 10120111;

		sealed class Item
		{
			public long Id, Price, Free, Charge, GroupId;
			public string Name;
		}

		sealed class Transaction
		{
			public string Id, User, Rid;
			public long ProductId, MarketId, Time;
			public bool Paid;
		}

		sealed class CUser
		{
			public long Cuid;
			public Dictionary<long, string> Pfs = new Dictionary<long, string>();
			public Dictionary<long, string> Apps = new Dictionary<long, string>();
		}

		// Currency products: ids 1-3 sold any time, id 4 in group 1 (one purchase per user).
		static readonly Item[] Items =
		{
			new Item { Id = 1, Name = "dc_100", Price = 120, Free = 0, Charge = 100 },
			new Item { Id = 2, Name = "dc_550", Price = 600, Free = 50, Charge = 500 },
			new Item { Id = 3, Name = "dc_1200", Price = 1200, Free = 200, Charge = 1000 },
			new Item { Id = 4, Name = "dc_first", Price = 120, Free = 100, Charge = 100, GroupId = 1 },
		};

		// The state file's content.
		sealed class Saved
		{
			public Dictionary<string, long[]> Balances;
			public List<Transaction> Transactions;
			public List<CUser> CUsers;
		}

		readonly Dictionary<string, long[]> m_balances = new Dictionary<string, long[]>();
		readonly List<Transaction> m_transactions = new List<Transaction>();
		readonly List<CUser> m_cusers = new List<CUser>();

		/// <param name="port">Port on 127.0.0.1, 0 for a free one.</param>
		/// <param name="must">Versions below this must update.</param>
		/// <param name="latest">Versions below this may update.</param>
		/// <param name="examination">Versions from this one on are in review (IsReleased false); 0 for none. At most 32767.</param>
		public BillingServer(int port = 0, int must = 0, int latest = 0, int examination = 0) : base(port)
		{
			Must = must;
			Latest = latest;
			Examination = examination;
		}

		/// <summary>The balances that the game server keeps for its players, by app user (null for another user, kept here).</summary>
		public Func<string, long[]> Wallets { get; set; }

		// The app version reply, the same for every app id and market.
		public int Must { get; set; }
		public int Latest { get; set; }
		public int Examination { get; set; }
		public string MarketUrl { get; set; } = "https://store.example/app";

		/// <summary>
		/// The store's word that a transaction was paid: the only way a purchase completes. Adds the
		/// product's charge currency (2 on market 1, 3 otherwise) and free currency to the user's balance.
		/// False when the id is unknown or already paid.
		/// </summary>
		public bool MarkPaid(string transactionId)
		{
			lock (Sync)
			{
				Transaction t = m_transactions.FirstOrDefault(x => x.Id == transactionId);
				if (t == null || t.Paid)
				{
					return false;
				}
				t.Paid = true;
				Item item = Items.First(x => x.Id == t.ProductId);
				long[] balance = BalanceOf(t.User);
				balance[1] += item.Free;
				balance[t.MarketId == 1 ? 2 : 3] += item.Charge;
				return true;
			}
		}

		protected override object SavedState()
		{
			return new Saved { Balances = m_balances, Transactions = m_transactions, CUsers = m_cusers };
		}

		protected override void Restore(string json)
		{
			Saved saved = Read<Saved>(json);
			m_balances.Clear();
			foreach (KeyValuePair<string, long[]> b in saved.Balances)
			{
				m_balances[b.Key] = b.Value;
			}
			m_transactions.Clear();
			m_transactions.AddRange(saved.Transactions);
			m_cusers.Clear();
			m_cusers.AddRange(saved.CUsers);
		}

		protected override object Handle(StubRequest request)
		{
			string[] s = request.Path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
			if (s.Length == 2 && s[0] == "auth")
			{
				switch (s[1])
				{
				case "csessions": return Authenticate(request);
				case "cusers": return PlatformUsers(request);
				case "fbappusers": return FacebookUsers(request);
				}
				return null;
			}
			if (s.Length == 3 && s[0] == "app_version" && s[1] == "apps")
			{
				return Ok("versions", new[] { new { latest = (long)Latest, must = (long)Must, market_url = MarketUrl, examination = (long)Examination } });
			}
			if (s.Length < 4 || s[0] != "currency" || s[1] != "apps")
			{
				return null;
			}
			if (s.Length == 4)
			{
				switch (s[3])
				{
				case "currency_products": return Ok("currency_products", Items.Select(ProductJson));
				case "currency_product_terms": return Ok("currency_products", Items.Where(x => x.GroupId != 0 && Available(request["appuid"], x)).Select(ProductJson));
				case "age_restrictions": return Ok("age_restrictions", new[]
				{
					new { age_until = 16L, purchase_limit = 5000L },
					new { age_until = 20L, purchase_limit = 10000L },
					new { age_until = 0L, purchase_limit = 0L },
				});
				}
				return null;
			}
			if (s.Length == 5 && s[3] == "currency_product_group")
			{
				string[] ids = s[4].Split(',');
				return Ok("currency_product_group", Items.Where(x => x.GroupId != 0).Select(x => x.GroupId).Distinct().Where(g => ids.Contains(g.ToString())).Select(g => new
				{
					group_id = g,
					group_name = "first_purchase",
					group_type = 0L,
					limit_date_count = 0L,
					period_date = 0L,
					payment_count = 1L,
					start_time = 0L,
					end_time = 0L,
				}));
			}
			if (s[3] != "appusers" || s.Length < 5)
			{
				return null;
			}
			string user = s[4];
			if (s.Length == 5)
			{
				long[] b = BalanceOf(user);
				return Ok("currency_categories", new[]
				{
					new
					{
						currency_category_id = 1L,
						currencies = new[]
						{
							new { currency_id = 1L, currency_balance = b[1] },
							new { currency_id = 2L, currency_balance = b[2] },
							new { currency_id = 3L, currency_balance = b[3] },
						},
					},
				});
			}
			if (s.Length == 6 && s[5] == "currency_product_check")
			{
				Item item = Find(request["currency_product_id"]);
				long? count = item != null && item.GroupId != 0 ? PaidInGroup(user, item.GroupId) : null;
				long? error = item == null ? ProductNotDefined : (Available(user, item) ? null : TimesOver);
				return Ok("isAvailable", error == null, "errorCode", error, "count", count);
			}
			if (s.Length == 6 && s[5] == "transactions")
			{
				Item item = Find(request["currency_product_id"]);
				if (item == null)
				{
					return Error(ProductNotDefined, "no such currency product");
				}
				if (!Available(user, item))
				{
					return Error(TimesOver, "purchase limit reached");
				}
				Transaction t = new Transaction
				{
					Id = "tx" + (m_transactions.Count + 1),
					Rid = "rid" + (m_transactions.Count + 1),
					User = user,
					ProductId = item.Id,
					MarketId = Number(request["market_id"], 2),
					Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				};
				m_transactions.Add(t);
				return TransactionJson(t);
			}
			if (s.Length == 7 && s[5] == "transactions")
			{
				Transaction t = m_transactions.FirstOrDefault(x => x.Id == s[6] && x.User == user);
				if (t == null)
				{
					return Error(IdError, "no such transaction");
				}
				return t.Paid ? TransactionJson(t) : Error(ReceiptError, "payment not received");
			}
			return null;
		}

		/// <summary>
		/// Links a platform user (pfid, pfuid; the access token stands for the pfuid when none is
		/// given) to an app user (appid, appuid) under one common user id.
		/// </summary>
		object Authenticate(StubRequest request)
		{
			string pfuid = request["pfuid"] ?? request["token"] ?? request["access_token"];
			string appuid = request["appuid"];
			if (string.IsNullOrEmpty(pfuid) || string.IsNullOrEmpty(appuid))
			{
				return Error(InputError, "pfuid and appuid are required");
			}
			long pfid = Number(request["pfid"], 2);
			long appid = Number(request["appid"], 4); // the game's Gallerex game id
			CUser cuser = m_cusers.FirstOrDefault(x => x.Pfs.TryGetValue(pfid, out string p) && p == pfuid)
				?? m_cusers.FirstOrDefault(x => x.Apps.TryGetValue(appid, out string a) && a == appuid);
			if (cuser == null)
			{
				cuser = new CUser { Cuid = m_cusers.Count + 1 };
				m_cusers.Add(cuser);
			}
			cuser.Pfs[pfid] = pfuid;
			cuser.Apps[appid] = appuid;
			return Ok("cuid", cuser.Cuid);
		}

		object PlatformUsers(StubRequest request)
		{
			long pfid = Number(request["pfid"], 0);
			string[] pfuids = request.Query.GetValues("pfuids[]") ?? new string[0];
			return Ok("cusers", m_cusers.Where(x => x.Pfs.TryGetValue(pfid, out string p) && pfuids.Contains(p)).Select(x => new
			{
				cuid = x.Cuid,
				pfs = x.Pfs.Select(p => new { pfid = p.Key, pfuid = p.Value }),
				apps = x.Apps.Select(a => new { appid = a.Key, appuid = a.Value }),
			}));
		}

		/// <summary>
		/// Facebook users known to the service: their platform user id is the Facebook user id itself.
		/// </summary>
		object FacebookUsers(StubRequest request)
		{
			string[] ids = request.Query.GetValues("fbappuids[]") ?? new string[0];
			return Ok("fbusers", m_cusers.Where(x => x.Pfs.TryGetValue(2, out string p) && ids.Contains(p)).Select(x => new { pfuid = x.Pfs[2], fbappuid = x.Pfs[2] }));
		}

		static long Number(string text, long fallback)
		{
			long value;
			return long.TryParse(text, out value) ? value : fallback;
		}

		static Item Find(string productId)
		{
			return Items.FirstOrDefault(x => x.Id.ToString() == productId);
		}

		long PaidInGroup(string user, long groupId)
		{
			return m_transactions.Count(t => t.Paid && t.User == user && Find(t.ProductId.ToString()).GroupId == groupId);
		}

		bool Available(string user, Item item)
		{
			return item.GroupId == 0 || PaidInGroup(user, item.GroupId) < 1;
		}

		long[] BalanceOf(string user)
		{
			long[] balance = Wallets?.Invoke(user);
			if (balance == null && !m_balances.TryGetValue(user, out balance))
			{
				balance = new long[4];
				m_balances[user] = balance;
			}
			return balance;
		}

		static object ProductJson(Item item)
		{
			return new
			{
				currency_product_id = item.Id,
				markets = new[] { 1L, 2L }.Select(m => new
				{
					market_id = m,
					market_product_id = "com.example.app." + item.Name,
					price = item.Price,
					group_id = item.GroupId,
					currency_product_details = new[] { new { currency_amount = item.Free }, new { currency_amount = item.Charge } },
				}),
			};
		}

		static object TransactionJson(Transaction t)
		{
			return new { status = "ok", transaction_id = t.Id, time = t.Time, rid = t.Rid };
		}

		static Dictionary<string, object> Ok(params object[] pairs)
		{
			Dictionary<string, object> reply = new Dictionary<string, object> { ["status"] = "ok" };
			for (int i = 0; i < pairs.Length; i += 2)
			{
				reply[(string)pairs[i]] = pairs[i + 1];
			}
			return reply;
		}

		static object Error(long code, string message)
		{
			return new { status = "error", error = new { code = code, message = message } };
		}
	}
}
