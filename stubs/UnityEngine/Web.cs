// Stands in for UnityEngine.WWW, WWWForm and UnityEngine.Networking.UnityWebRequest: real HTTP over HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	/// A GET, or a form POST when a form is given; isDone once the answer (or the failure) is in.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		internal static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		byte[] body = new byte[0];
		string failure;
		Texture2D tex;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			task = Run(() => form == null ? http.GetAsync(url) : http.PostAsync(url, new FormUrlEncodedContent(form.fields)));
		}

		internal Task Run(Func<Task<HttpResponseMessage>> send)
		{
			Task t = Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage r = await send();
					body = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { failure = e.InnerException != null ? e.InnerException.Message : e.Message; }
			});
			lock (Engine.webTasks) Engine.webTasks.Add(t);
			return t;
		}

		public string url { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? body : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(body) : ""; } }
		/// <summary>
		/// This stub never decodes the downloaded bytes and always gives a blank 8×8 texture named
		/// after the url. Unity builds the texture from the image data.
		/// </summary>
		public Texture2D texture { get { return tex ?? (tex = new Texture2D(8, 8) { name = url }); } }
		/// <summary>
		/// Disposing does nothing here, and the request keeps running. Unity's Dispose aborts the
		/// request and frees it.
		/// </summary>
		public void Dispose() { }
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal WWW www;
		public string text { get { return www.text; } }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation { }

	public class UnityWebRequest : IDisposable
	{
		string url;
		WWW www;
		bool timedOut;
		public DownloadHandler downloadHandler { get; private set; }
		/// Seconds until the request gives up with a network error (0: no limit).
		public int timeout;
		public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri }; }
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			www = new WWW(url);
			downloadHandler = new DownloadHandler { www = www };
			DateTime due = DateTime.UtcNow.AddSeconds(timeout);
			return new UnityWebRequestAsyncOperation { done = () => www.isDone || (timedOut = timeout > 0 && DateTime.UtcNow > due) };
		}
		public AsyncOperation Send() { return SendWebRequest(); }
		public bool isNetworkError { get { return timedOut || www != null && www.error != null && !char.IsDigit(www.error[0]); } }
		public bool isHttpError { get { return !timedOut && www != null && www.error != null && char.IsDigit(www.error[0]); } }
		public string error { get { return timedOut ? "Request timeout" : www == null ? null : www.error; } }
		public void Dispose() { }
	}
}
