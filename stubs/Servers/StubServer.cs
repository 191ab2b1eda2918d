// Shared base of the server stand-ins (plain stand-ins, not rebuilds of any server): a small HTTP
// listener on 127.0.0.1 that hands each request to the subclass and answers with its JSON, and
// keeps the subclass's state in a JSON file when it is given one (read at Start, written at Stop).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Web;

namespace Servers
{
	/// <summary>
	/// One request as a handler sees it and as the log keeps it.
	/// </summary>
	public sealed class StubRequest
	{
		public string Method;
		public string Path;
		public NameValueCollection Query;
		public NameValueCollection Form;
		public string Body;

		/// <summary>
		/// A parameter from the query string, else from the form; null when absent.
		/// </summary>
		public string this[string name]
		{
			get { return Query[name] ?? Form[name]; }
		}
	}

	public abstract class StubServer : IDisposable
	{
		const int LogLimit = 500;
		static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		// The state file: public fields too, and a read-only collection field filled in place.
		static readonly JsonSerializerOptions StateOptions = new JsonSerializerOptions
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			IncludeFields = true,
			PreferredObjectCreationHandling = JsonObjectCreationHandling.Populate,
		};

		readonly int m_wantedPort;
		readonly List<StubRequest> m_log = new List<StubRequest>();
		HttpListener m_listener;
		Thread m_thread;

		/// <summary>
		/// Held while a request is handled; public members of a subclass that touch its state take it too.
		/// </summary>
		protected readonly object Sync = new object();

		/// <param name="port">Port on 127.0.0.1; 0 picks a free one at Start.</param>
		protected StubServer(int port)
		{
			m_wantedPort = port;
			Port = port;
		}

		public int Port { get; private set; }

		/// <summary>
		/// The file the server keeps its state in: read at Start when it exists, written at Stop. Null
		/// (the default): the server starts empty and forgets its state.
		/// </summary>
		public string StateFile { get; set; }

		public string BaseUrl
		{
			get { return "http://127.0.0.1:" + Port; }
		}

		/// <summary>
		/// The last requests received, oldest first (a copy).
		/// </summary>
		public IReadOnlyList<StubRequest> Requests
		{
			get { lock (m_log) { return m_log.ToArray(); } }
		}

		/// <summary>
		/// Answers one request: an object serialized as the JSON reply, a byte[] sent as it is, or null for an unknown path (404).
		/// Called under Sync, one request at a time.
		/// </summary>
		protected abstract object Handle(StubRequest request);

		/// <summary>The state the file keeps, as one object that JSON writes (public fields included).</summary>
		protected abstract object SavedState();

		/// <summary>Takes back the state of the file (the JSON that SavedState wrote); called under Sync.</summary>
		protected abstract void Restore(string json);

		/// <summary>The saved state read as the subclass's type.</summary>
		protected static T Read<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json, StateOptions);
		}

		public void Start()
		{
			if (m_listener != null)
			{
				return;
			}
			if (StateFile != null && File.Exists(StateFile))
			{
				lock (Sync)
				{
					Restore(File.ReadAllText(StateFile));
				}
			}
			for (int attempt = 0; ; attempt++)
			{
				int port = m_wantedPort != 0 ? m_wantedPort : FreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (Exception) when (m_wantedPort == 0 && attempt < 5)
				{
					listener.Close();
					continue;
				}
				m_listener = listener;
				Port = port;
				break;
			}
			HttpListener running = m_listener;
			m_thread = new Thread(() => Loop(running)) { IsBackground = true, Name = GetType().Name };
			m_thread.Start();
		}

		public void Stop()
		{
			HttpListener listener = m_listener;
			if (listener == null)
			{
				return;
			}
			m_listener = null;
			listener.Close();
			m_thread.Join(2000);
			if (StateFile != null)
			{
				lock (Sync)
				{
					File.WriteAllText(StateFile, JsonSerializer.Serialize(SavedState(), StateOptions));
				}
			}
		}

		public void Dispose()
		{
			Stop();
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Loop(HttpListener listener)
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return; // Stop closed the listener
				}
				try
				{
					Serve(context);
				}
				catch (Exception e)
				{
					try
					{
						Reply(context.Response, 500, JsonSerializer.Serialize(new { error = e.Message }, JsonOptions));
					}
					catch (Exception)
					{
					}
				}
			}
		}

		void Serve(HttpListenerContext context)
		{
			HttpListenerRequest r = context.Request;
			string body;
			using (StreamReader reader = new StreamReader(r.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			StubRequest request = new StubRequest
			{
				Method = r.HttpMethod,
				Path = r.Url.AbsolutePath,
				Query = HttpUtility.ParseQueryString(r.Url.Query),
				Form = ParseForm(r.ContentType, body),
				Body = body,
			};
			lock (m_log)
			{
				m_log.Add(request);
				if (m_log.Count > LogLimit)
				{
					m_log.RemoveAt(0);
				}
			}
			string json;
			byte[] raw;
			lock (Sync)
			{
				// Serialized under the lock too, since a reply may enumerate the state lazily.
				object reply = Handle(request);
				raw = reply as byte[];
				json = reply == null || raw != null ? null : JsonSerializer.Serialize(reply, JsonOptions);
			}
			if (raw != null)
			{
				Reply(context.Response, 200, raw, "application/octet-stream");
				return;
			}
			Reply(context.Response, json == null ? 404 : 200, json ?? "{\"error\":\"not found\"}");
		}

		static void Reply(HttpListenerResponse response, int status, string json)
		{
			Reply(response, status, Encoding.UTF8.GetBytes(json), "application/json; charset=utf-8");
		}

		/// <summary>Writes the body; a byte[] returned by Handle is sent as it is (application/octet-stream).</summary>
		static void Reply(HttpListenerResponse response, int status, byte[] bytes, string contentType)
		{
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		/// <summary>
		/// Form fields of a url-encoded or multipart body (text fields only); a JSON or empty body gives none.
		/// </summary>
		static NameValueCollection ParseForm(string contentType, string body)
		{
			int at = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (at < 0)
			{
				return HttpUtility.ParseQueryString(body.TrimStart().StartsWith("{") ? "" : body);
			}
			NameValueCollection form = new NameValueCollection();
			string boundary = "--" + contentType.Substring(at + 9).Split(';')[0].Trim('"', ' ');
			foreach (string part in body.Split(boundary))
			{
				int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				int name = part.IndexOf(" name=", StringComparison.Ordinal);
				if (head < 0 || name < 0 || name > head)
				{
					continue;
				}
				string value = part.Substring(head + 4);
				form.Add(part.Substring(name + 6).Split(';', '\r')[0].Trim('"'), value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value);
			}
			return form;
		}
	}
}
