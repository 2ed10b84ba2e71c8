using System.Collections;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// One HTTP request run as a coroutine on its host: a GET, or a form POST once AddData was called.
/// OnDone gets the finished WWW, OnFail a WWW with an error, OnDisposed is called when no answer
/// came within Timeout seconds (0: no limit). Callers set them after Request(), so they are read
/// when the request ends.
/// </summary>
public class WWWClient {

	public delegate void FinishedDelegate(WWW www);
	public delegate void DisposedDelegate();

	public FinishedDelegate OnDone;
	public FinishedDelegate OnFail;
	public DisposedDelegate OnDisposed;
	public float Timeout;

	private MonoBehaviour mHost;
	private string mUrl;
	private WWWForm mForm;

	public WWWClient(MonoBehaviour host, string url) {
		mHost = host;
		mUrl = url;
	}

	public void AddData(string key, string value) {
		if (mForm == null)
			mForm = new WWWForm();
		mForm.AddField(key, value);
	}

	public void Request() {
		mHost.StartCoroutine(run());
	}

	private IEnumerator run() {
		WWW www = mForm == null ? new WWW(mUrl) : new WWW(mUrl, mForm);
		// The network's own time, not the engine clock, which may run faster.
		Stopwatch watch = Stopwatch.StartNew();
		while (!www.isDone) {
			if (Timeout > 0 && watch.Elapsed.TotalSeconds > Timeout) {
				if (OnDisposed != null)
					OnDisposed();
				yield break;
			}
			yield return null;
		}
		if (string.IsNullOrEmpty(www.error)) {
			if (OnDone != null)
				OnDone(www);
		} else if (OnFail != null) {
			OnFail(www);
		}
	}
}
