// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through System.Net.Http. Host names
// that the code fixes are sent to local stand-ins through HostMap (name -> "127.0.0.1:port", and
// https becomes http). The frame loop waits for requests in flight before each frame, so a reply is
// there by the next frame whatever the real time it took.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		/// <summary>Host name to "127.0.0.1:port" of the stand-in that answers for it.</summary>
		public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly List<WWW> s_pending = new List<WWW>();

		readonly Task m_task;
		volatile bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;
		Dictionary<string, string> m_headers = new Dictionary<string, string>();

		public string url { get; private set; }

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, MapUrl(url));
			if (postData != null)
			{
				req.Content = new ByteArrayContent(postData);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && req.Content != null)
					{
						req.Content.Headers.Remove("Content-Type");
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					else
					{
						req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
			}
			lock (s_pending)
			{
				s_pending.Add(this);
			}
			m_task = Send(req);
		}

		static string MapUrl(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !HostMap.TryGetValue(uri.Host, out string target))
			{
				return url;
			}
			return "http://" + target + uri.PathAndQuery;
		}

		async Task Send(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage res = await s_client.SendAsync(req).ConfigureAwait(false))
				{
					m_bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					m_headers = res.Headers.Concat(res.Content.Headers).ToDictionary(h => h.Key.ToUpperInvariant(), h => string.Join(",", h.Value));
					m_headers["STATUS"] = "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase;
					if (!res.IsSuccessStatusCode)
					{
						m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				m_error = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
			}
			finally
			{
				m_done = true;
			}
		}

		/// <summary>Blocks until every request in flight has its reply (called before each frame).</summary>
		internal static void WaitPending()
		{
			WWW[] pending;
			lock (s_pending)
			{
				pending = s_pending.ToArray();
				s_pending.Clear();
			}
			foreach (WWW w in pending)
			{
				w.m_task.Wait(TimeSpan.FromSeconds(35));
			}
		}

		public override bool keepWaiting
		{
			get { return !m_done; }
		}

		public bool isDone
		{
			get { return m_done; }
		}

		public float progress
		{
			get { return m_done ? 1f : 0f; }
		}

		/// <summary>
		/// Only 0 or 1 in this stub, unlike Unity, which reports the fraction done while the
		/// request runs.
		/// </summary>
		public float uploadProgress
		{
			get { return m_done ? 1f : 0f; }
		}

		public string error
		{
			get { return m_done ? m_error : null; }
		}

		public byte[] bytes
		{
			get { return m_done ? m_bytes : new byte[0]; }
		}

		public string text
		{
			get { return m_done ? Encoding.UTF8.GetString(m_bytes) : ""; }
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return m_done ? m_headers : new Dictionary<string, string>(); }
		}

		/// <summary>
		/// Always a new empty texture in this stub, unlike Unity, which decodes the downloaded
		/// image.
		/// </summary>
		public Texture2D texture
		{
			get { return new Texture2D(); }
		}

		public void Dispose()
		{
		}

		public static string EscapeURL(string s)
		{
			return EscapeURL(s, Encoding.UTF8);
		}

		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if (c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || "-_.!*'()".IndexOf(c) >= 0)
				{
					sb.Append(c);
				}
				else if (c == ' ')
				{
					sb.Append('+');
				}
				else
				{
					sb.Append('%').Append(b.ToString("x2"));
				}
			}
			return sb.ToString();
		}

		public static string UnEscapeURL(string s)
		{
			return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
		}
	}
}
