// Stand-in for the Facebook SDK for Unity: no Facebook here, so Init completes, a log-in comes back cancelled
// and a Graph call comes back with an error.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET
	}

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
		IDictionary<string, object> ResultDictionary { get; }
	}

	public class AccessToken
	{
		// Nobody is logged in here.
		public static AccessToken CurrentAccessToken;
		public string TokenString;
	}

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
	}

	public static class FB
	{
		/// <summary>
		/// This stub never calls onHideUnity, which the Facebook SDK calls when its own dialogs
		/// hide or show the game; onInitComplete runs right away inside Init.
		/// </summary>
		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
		{
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (callback != null)
				callback(new Result { Error = string.Empty, RawResult = string.Empty, Cancelled = true });
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			if (callback != null)
				callback(new Result { Error = "Facebook is not available", RawResult = string.Empty });
		}
	}
}
