// Stands in for the Facebook SDK for Unity (namespace Facebook.Unity): FB, AccessToken, the result
// types, HttpMethod, OGActionType and FacebookDelegate<T>. A plain stand-in, not the real SDK: the
// sign-in service is not rebuilt. Nobody is logged in; a login answers "not logged in" with an error
// saying Facebook is not available, unless a test's own call to FB.TestLogIn has armed the next login.
// Graph API calls of the logged-in user answer its profile ("me?fields=...") and its friend lists
// ("/me/...friends...", empty); others answer with an error. App requests (the friend dialog) answer as
// cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public enum OGActionType
	{
		SEND,
		ASKFOR,
		TURN
	}

	public interface IResult
	{
		string Error { get; }

		string RawResult { get; }

		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	public class AccessToken
	{
		public AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}

		/// <summary>The user's name, as the profile answers it.</summary>
		internal string Name;

		/// <summary>The token of the logged-in user; null while nobody is logged in.</summary>
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		public string UserId { get; private set; }
	}

	internal class Result : ILoginResult, IGraphResult, IAppRequestResult
	{
		public Result(string error, string rawResult, bool cancelled, AccessToken token)
		{
			Error = error;
			RawResult = rawResult;
			Cancelled = cancelled;
			AccessToken = token;
		}

		public string Error { get; private set; }

		public string RawResult { get; private set; }

		public bool Cancelled { get; private set; }

		public AccessToken AccessToken { get; private set; }
	}

	public static class FB
	{
		private const string NotAvailable = "Facebook is not available here: login cancelled";

		/// <summary>Every call made to this stand-in, as "Name(args)", for tests to read.</summary>
		public static readonly List<string> Calls = new List<string>();

		public static string AppId { get; private set; } = "0";

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		static AccessToken testLogin;

		/// <summary>
		/// For tests: the user the next LogInWithReadPermissions logs in, as a completed Facebook
		/// login would (AccessToken.CurrentAccessToken is set then).
		/// </summary>
		public static void TestLogIn(string userId, string token, string name = "")
		{
			IsInitialized = true;
			testLogin = new AccessToken(token, userId) { Name = name };
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Calls.Add("Init()");
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Calls.Add("LogInWithReadPermissions(" + (permissions == null ? "" : string.Join(",", permissions)) + ")");
			Result result;
			if (!IsLoggedIn && testLogin != null)
			{
				AccessToken.CurrentAccessToken = testLogin;
				testLogin = null;
			}
			if (IsLoggedIn)
			{
				AccessToken token = AccessToken.CurrentAccessToken;
				result = new Result(null, "{\"user_id\":\"" + token.UserId + "\",\"access_token\":\"" + token.TokenString + "\"}", false, token);
			}
			else
			{
				result = new Result(NotAvailable, "{\"cancelled\":true}", true, null);
			}
			Debug.Log("FB.LogInWithReadPermissions: " + (IsLoggedIn ? "logged in" : NotAvailable));
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void LogOut()
		{
			Calls.Add("LogOut()");
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Calls.Add("API(" + query + "," + method + ")");
			Result result;
			AccessToken me = AccessToken.CurrentAccessToken;
			if (!IsLoggedIn)
			{
				result = new Result("not logged in", "", false, null);
			}
			else if (query.StartsWith("me?"))
			{
				result = new Result(null, "{\"id\":\"" + me.UserId + "\",\"name\":\"" + me.Name + "\",\"picture\":{\"data\":{\"is_silhouette\":true,\"url\":\"\"}}}", false, null);
			}
			else if (query.StartsWith("/me/") && query.Contains("friends"))
			{
				result = new Result(null, "{\"data\":[]}", false, null);
			}
			else
			{
				result = new Result("Graph API not available here", "", false, null);
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Calls.Add("AppRequest(" + message + "," + title + ")");
			AnswerAppRequest(callback);
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Calls.Add("AppRequest(" + message + "," + actionType + "," + title + ")");
			AnswerAppRequest(callback);
		}

		private static void AnswerAppRequest(FacebookDelegate<IAppRequestResult> callback)
		{
			if (callback != null)
			{
				callback(new Result(null, "{\"cancelled\":true}", true, null));
			}
		}
	}
}
