// Plain stand-in (not a rebuild) for the game's API server: the SCAPI_* paths, the maintenance URL and
// the "zero" invite server (/invite/apps/...). It keeps a small in-memory state per instance (in its
// state file when given one) and answers each path the code calls with the fields the code reads,
// computed from the request and that state. Listens on 127.0.0.1; the host-name map sends the Env_*
// base_url, maintenance_url and zero_url host names here, so one server answers all three.
//
// WIRE FORMAT (what ServerClient sends; fixed):
//  - Base URLs: Env_*.base_url (game API), maintenance_url and zero_url all point at this server.
//  - createConnectGet(path, ...), createConnectGet_SID(path), createConnectGet_Zero(path):
//      HTTP GET base + path (a query string in the path, as in the zero invite_url path, is kept).
//  - createConnectPost(path, data), createConnectPost_SID(path, data), createConnectPost_Zero(path, dict):
//      HTTP POST base + path, body application/x-www-form-urlencoded with the given fields
//      (a Dictionary<string,string>, values URL-encoded), or "dummy=0" when there are none.
//      The overload createConnectPost(path, null, jsonText, null, null) (Gallerex connect) posts
//      jsonText itself as the body, Content-Type application/json.
//  - createConnectPost_Enc_SID(path, data): HTTP POST base + "/enc", form field q = DCrypt.Encrypt(path)
//      (AES-128, ECB, PKCS7, UTF-8 key "AES_KEY_16_BYTES" as in DCrypt.cs, base64; URL-encoded in the
//      form). The server decrypts q and handles the decrypted path as a POST.
//  - createConnectPost_SID_EBP(path, ebp, time, headers): HTTP POST base + path, form field
//      ebp = DCrypt.Encrypt(ebp) (the JSON body the code built, e.g. SCAPI_GameStart.EBP,
//      SCAPI_GameResult.EBP), plus time = the time string when given. The server decrypts ebp and
//      reads the JSON. For a week stage result (/game/weekstage/result/) the body must carry
//      cs2 = MD5Hash(compactJSON(STAGE_SCORE.STAGE_SCORE) + time + Env_Global.md5Key_game_result, 5), MD5Hash(s, n)
//      being the first n lowercase hex characters of MD5(UTF-8 s); a wrong or missing cs2 is refused
//      with RESULT -9999. (Other results are checked the same way when they carry cs2.)
//  - Request(SEQ, args...) -> currentStringParam: the args joined with "/", a list or array argument
//      written as its items joined with ","; the SCAPI class appends it to its path.
//  - Session: POST /session/create/{device}/{lang}/{market}/{uuid}/{push} hands out SESSION_ID (the
//      same account for the same uuid); POST /accessToken/create/{sid} hands out an ACCESS_TOKEN;
//      later paths carry "{sid}@{token}" as a path segment. An unknown session or a wrong token is
//      answered with RESULT -1312 (ResultBadSession: "session not found" in SCAPI_Transfer); the
//      client then creates a new session and token.
//  - Every game reply: RESULT (1 success; the codes the files check otherwise), CURRENT_TIME
//      (milliseconds since the Unix epoch, UTC: ServerTime is compared with ap_recovery_at in ms and
//      turned into DateTime by GetDateTime), ACCESS_TOKEN_REGEN ("" normally; a new token when the
//      server rotates it, which the client must use from then on), plus the fields the SCAPI class
//      reads. Other times in replies are in the same milliseconds; intervals (ap_recovery_interval)
//      are in seconds. Zero-server replies carry status "ok", rid and time (seconds, int).
//  - Unknown paths answer HTTP 404. The images that replies name (gacha banners, diver pictures) are
//    URLs under /img/ here, each answered with a blank PNG.
//
// Paths of the SCAPI classes written beside ServerClient:
//  GAME_RESULT POST(EBP) /game/result/{sid@tok}/{playLogId}/{clear 0|1}/{continueCount}; the
//  GAME_RESULT_TERM, _SUBSTORY and _RANKING results the same under /game/specialstage/result/,
//  /game/substory/result/, /rankingstage/result/ (week: /game/weekstage/result/ as the file has it);
//  LOGIN POST /user/login/{sid@tok}; LOGIN_BONUS_LIST GET /user/loginbonus/list/{sid@tok};
//  MQ GET /event/mq/get/list/{sid@tok}; ITEM_LIST GET /gamedata/item/list/{sid@tok};
//  GRADE_SEASON GET /gamedata/gradeseason/list/{sid@tok};
//  ITEM_USE POST /user/item/use/{sid@tok}/{inventoryId}/{count}[/...]; MAINTENANCE GET maintenance_url/maintenance/{device}/{appVersion}.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Web;

namespace Servers
{
	public partial class GameServer : StubServer
	{
		public const int ResultOk = 1;
		/// <summary>Unknown session or wrong access token.</summary>
		public const int ResultBadSession = -1312;
		/// <summary>Any other refusal that no file gives its own code (bad parameter, unknown id, not allowed).</summary>
		public const int ResultError = -9999;
		/// <summary>Not enough gems, coins or points ("所持ポイント不足").</summary>
		public const int ResultShortOfPoints = -5001;

		const string AesKey = "AES_KEY_16_BYTES";	// DCrypt.cs
		const string Md5Key = "YOUR_GAME_RESULT_KEY";	// Env_Global.md5Key_game_result
		const string PatchPath = "/patch/";
		const string ImagePath = "/img/";
		// the image every banner and diver picture path answers: a blank 1x1 PNG
		static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		sealed class Session
		{
			public string Id, Token;
			public Player Player;
		}

		sealed class Call
		{
			public string Method, Path;
			public string[] Args = new string[0];
			public StubRequest Request;
			public Session S;
			public Player P;
			public JsonElement Ebp;
			public bool HasEbp;

			public string Arg(int i)
			{
				return i < Args.Length ? Args[i] : "";
			}

			public int Int(int i)
			{
				int v;
				return int.TryParse(Arg(i), out v) ? v : 0;
			}

			public long Long(int i)
			{
				long v;
				return long.TryParse(Arg(i), out v) ? v : 0;
			}

			/// <summary>A list argument: its items joined with ",".</summary>
			public List<int> Ints(int i)
			{
				int v;
				return Arg(i).Split(',').Where(x => int.TryParse(x, out v)).Select(int.Parse).ToList();
			}
		}

		sealed class Route
		{
			public string Method, Prefix;
			public bool Auth;
			public Func<Call, object> Run;
		}

		readonly List<Route> m_routes = new List<Route>();
		readonly List<Player> m_players = new List<Player>();
		readonly Dictionary<string, Session> m_sessions = new Dictionary<string, Session>();
		readonly Dictionary<string, Player> m_devices = new Dictionary<string, Player>();
		readonly Dictionary<string, Player> m_gallerexLinks = new Dictionary<string, Player>();
		readonly Dictionary<string, int> m_failNext = new Dictionary<string, int>();
		readonly Random m_random = new Random(18);
		/// <summary>The patch zip CONFIG names: the shipped patch (tools/PatchBuilder) when the host or a test
		/// hands it over, otherwise two small text files.</summary>
		public byte[] PatchZip;
		long m_timeShift;
		int m_nextUserId = 100001, m_nextId = 1;

		public GameServer(int port = 0) : base(port)
		{
			PatchZip = BuildPatchZip();
			AddRoutes();
			m_routes.Sort((a, b) => b.Prefix.Length.CompareTo(a.Prefix.Length));
			SeedOthers();
		}

		/// <summary>
		/// When set, the next reply to a request with a session carries a new access token in
		/// ACCESS_TOKEN_REGEN; the old token is refused from then on. Clears itself once used.
		/// </summary>
		public bool RegenerateTokenOnNextReply { get; set; }

		/// <summary>Every account, the other players the server seeds included (a copy of the list).</summary>
		public IReadOnlyList<Player> Players
		{
			get { lock (Sync) { return m_players.ToArray(); } }
		}

		/// <summary>The account with this user id, or null. Read it after a request has finished.</summary>
		public Player PlayerOf(int userId)
		{
			lock (Sync)
			{
				return m_players.FirstOrDefault(x => x.UserId == userId);
			}
		}

		/// <summary>
		/// The gem balance of the billing service's app user ("{prefix}{userId}", as the code names
		/// it there) when that is a player here: one balance for both services. Null for others.
		/// </summary>
		public long[] WalletOf(string appUser)
		{
			int id;
			return int.TryParse(appUser.Substring(appUser.LastIndexOf('@') + 1), out id) ? PlayerOf(id)?.Bank : null;
		}

		/// <summary>The next request whose path starts with pathPrefix is answered with this RESULT.</summary>
		public void FailNext(string pathPrefix, int result = ResultError)
		{
			lock (Sync)
			{
				m_failNext[pathPrefix] = result;
			}
		}

		/// <summary>Moves the server clock (CURRENT_TIME, AP recovery, login days) forward.</summary>
		public void AdvanceTime(TimeSpan span)
		{
			lock (Sync)
			{
				m_timeShift += (long)span.TotalMilliseconds;
			}
		}

		/// <summary>The server clock before AdvanceTime's shift, in Unix milliseconds: the wall clock unless the starter sets it (the host: the game's time).</summary>
		public Func<long> Clock = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		long Now
		{
			get { return Clock() + m_timeShift; }
		}

		/// <summary>The absolute URL of an image the replies name (the code downloads it as it is).</summary>
		string Image(string path)
		{
			return BaseUrl + ImagePath + path;
		}

		void On(string method, string prefix, bool auth, Func<Call, object> run)
		{
			m_routes.Add(new Route { Method = method, Prefix = prefix, Auth = auth, Run = run });
		}

		// A route that needs "{sid}@{token}" as its first segment after the prefix.
		void Get(string prefix, Func<Call, object> run) { On("GET", prefix, true, run); }
		void Post(string prefix, Func<Call, object> run) { On("POST", prefix, true, run); }
		void Any(string prefix, Func<Call, object> run) { On(null, prefix, true, run); }

		protected override object Handle(StubRequest r)
		{
			string path = r.Path, method = r.Method;
			if (path.StartsWith(PatchPath) && path.EndsWith(".zip"))
			{
				return PatchZip;
			}
			if (path.StartsWith(ImagePath))
			{
				return BlankPng;
			}
			if (path == "/enc" && method == "POST")
			{
				path = Decrypt(r.Form["q"]);
				if (path == null)
				{
					return Reply(null, ResultError);
				}
			}
			int q = path.IndexOf('?');
			if (q >= 0)
			{
				path = path.Substring(0, q);
			}
			string failed = m_failNext.Keys.FirstOrDefault(x => path.StartsWith(x));
			if (failed != null)
			{
				int code = m_failNext[failed];
				m_failNext.Remove(failed);
				return Reply(null, code);
			}
			Route route = m_routes.FirstOrDefault(x => path.StartsWith(x.Prefix) && (x.Method == null || x.Method == method));
			if (route == null)
			{
				return null;
			}
			Call c = new Call { Method = method, Path = path, Request = r };
			string[] rest = path.Substring(route.Prefix.Length).Split('/').Select(HttpUtility.UrlDecode).ToArray();
			if (route.Auth)
			{
				string[] st = rest[0].Split(new[] { '@' }, 2);
				Session s;
				if (st.Length < 2 || !m_sessions.TryGetValue(st[0], out s) || s.Token == null || s.Token != st[1])
				{
					return Reply(null, ResultBadSession);
				}
				c.S = s;
				c.P = s.Player;
				rest = rest.Skip(1).ToArray();
				Tick(c.P);
			}
			c.Args = rest;
			string ebp = r.Form["ebp"];
			if (ebp != null)
			{
				try
				{
					c.Ebp = JsonDocument.Parse(Decrypt(ebp) ?? "").RootElement.Clone();
					c.HasEbp = true;
				}
				catch (JsonException)
				{
					return Reply(c, ResultError);
				}
			}
			return route.Run(c);
		}

		// ---- replies --------------------------------------------------------------------------

		Dictionary<string, object> Reply(Call c, int result, params object[] pairs)
		{
			Dictionary<string, object> d = J(pairs);
			d["RESULT"] = result;
			d["CURRENT_TIME"] = Now;
			d["ACCESS_TOKEN_REGEN"] = "";
			if (c != null && c.S != null && RegenerateTokenOnNextReply)
			{
				RegenerateTokenOnNextReply = false;
				c.S.Token = NewToken();
				d["ACCESS_TOKEN_REGEN"] = c.S.Token;
			}
			return d;
		}

		object Ok(Call c, params object[] pairs)
		{
			return Reply(c, ResultOk, pairs);
		}

		object Err(Call c, int code, params object[] pairs)
		{
			return Reply(c, code, pairs);
		}

		/// <summary>A JSON object from name/value pairs (or a copy of one such object given alone).</summary>
		static Dictionary<string, object> J(params object[] pairs)
		{
			if (pairs.Length == 1 && pairs[0] is Dictionary<string, object>)
			{
				return new Dictionary<string, object>((Dictionary<string, object>)pairs[0]);
			}
			Dictionary<string, object> d = new Dictionary<string, object>();
			for (int i = 0; i + 1 < pairs.Length; i += 2)
			{
				d[(string)pairs[i]] = pairs[i + 1];
			}
			return d;
		}

		static readonly object[] None = new object[0];

		// ---- sessions, crypto ------------------------------------------------------------------

		static string NewToken()
		{
			return Guid.NewGuid().ToString("N");
		}

		Session NewSession(Player p)
		{
			Session s = new Session { Id = "s" + Guid.NewGuid().ToString("N").Substring(0, 20), Player = p };
			m_sessions[s.Id] = s;
			return s;
		}

		/// <summary>Binds the account to the device uuid (taking it off any other device) and drops its sessions.</summary>
		void MoveToDevice(Player p, string uuid)
		{
			foreach (string old in m_devices.Where(x => x.Value == p).Select(x => x.Key).ToList())
			{
				m_devices.Remove(old);
			}
			foreach (string sid in m_sessions.Where(x => x.Value.Player == p).Select(x => x.Key).ToList())
			{
				m_sessions.Remove(sid);
			}
			m_devices[uuid] = p;
		}

		static Aes NewAes()
		{
			Aes aes = Aes.Create();
			aes.Mode = CipherMode.ECB;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = Encoding.UTF8.GetBytes(AesKey);
			return aes;
		}

		/// <summary>DCrypt.Decrypt's protocol encoding; null when the text is not a valid cipher text.</summary>
		static string Decrypt(string cipher)
		{
			if (string.IsNullOrEmpty(cipher))
			{
				return null;
			}
			try
			{
				byte[] data = Convert.FromBase64String(cipher.Replace(' ', '+'));
				using (Aes aes = NewAes())
				{
					return Encoding.UTF8.GetString(aes.DecryptEcb(data, PaddingMode.PKCS7));
				}
			}
			catch (Exception e) when (e is FormatException || e is CryptographicException)
			{
				return null;
			}
		}

		/// <summary>First n lowercase hex characters of MD5(UTF-8 text), as MD5Hash(text, n).</summary>
		static string Md5Hash(string text, int n)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
			return Convert.ToHexString(hash).ToLowerInvariant().Substring(0, n);
		}

		/// <summary>
		/// The cs2 check of a result body: MD5Hash(compactJSON(STAGE_SCORE.STAGE_SCORE) + time + md5Key, 5),
		/// the inner object taken as the client wrote it, with spaces and line breaks removed.
		/// </summary>
		static bool ChecksumOk(Call c)
		{
			JsonElement outer, cs2;
			if (!c.HasEbp || !c.Ebp.TryGetProperty("STAGE_SCORE", out outer) || !c.Ebp.TryGetProperty("cs2", out cs2) || cs2.ValueKind != JsonValueKind.String)
			{
				return false;
			}
			JsonElement inner;
			string raw = outer.ValueKind == JsonValueKind.Object && outer.TryGetProperty("STAGE_SCORE", out inner) ? inner.GetRawText() : outer.GetRawText();
			raw = raw.Replace(" ", "").Replace("\n", "").Replace("\r", "");
			return cs2.GetString() == Md5Hash(raw + (c.Request.Form["time"] ?? "") + Md5Key, 5);
		}

		/// <summary>The patch zip CONFIG names: two small text files.</summary>
		static byte[] BuildPatchZip()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				{
					foreach (string[] f in new[] { new[] { "patch/readme.txt", "patch 1" }, new[] { "patch/version.txt", "1" } })
					{
						using (StreamWriter w = new StreamWriter(zip.CreateEntry(f[0]).Open()))
						{
							w.Write(f[1]);
						}
					}
				}
				return ms.ToArray();
			}
		}
	}
}
