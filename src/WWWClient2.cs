/*
 * Sends an HTTP GET through UnityWebRequest as a coroutine on the MonoBehaviour given to the
 * constructor, then reports the body or the error through callbacks. Set OnDone, OnFail and
 * Timeout before Request; the callbacks are read only when the request ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// simple client for sending GET requests
/// </summary>
public class WWWClient2
{
    private MonoBehaviour mMonoBehaviour;
    private string mUrl;
	private UnityWebRequest unityWebRequest;

    public delegate void FinishedDelegate( string result );

    private FinishedDelegate mOnDone;
	private FinishedDelegate mOnFail;

    private float mTimeout = 8;
	private bool mDisposed = false;

    public WWWClient2( MonoBehaviour monoBehaviour, string url )
    {
        mMonoBehaviour = monoBehaviour;
        mUrl = url;
		mDisposed = false;

	}

	public float Timeout
    {
        get
        {
            return mTimeout;
        }
        set
        {
            mTimeout = value;
        }
    }

    public FinishedDelegate OnDone
    {
        set { mOnDone = value; }
    }

	public FinishedDelegate OnFail
	{
		set { mOnFail = value; }
	}

    public void Request()
    {
        // Unity's overloaded null check also catches a destroyed MonoBehaviour.
        if (mMonoBehaviour == null)
        {
			if (mOnFail != null)
				mOnFail("MonoBehaviour is null");
			return;
        }

        mMonoBehaviour.StartCoroutine( RequestCoroutine() );

    }

    private IEnumerator RequestCoroutine()
    {
		// The callbacks run inside using, so the response text is read before the request is
		// disposed.
		using (unityWebRequest = UnityWebRequest.Get(mUrl))
		{
			// timeout takes whole seconds, so 2.9 becomes 2.
			unityWebRequest.timeout = (int)mTimeout;
			yield return unityWebRequest.SendWebRequest();

			if ((unityWebRequest.isNetworkError || unityWebRequest.isHttpError))
			{
				if (mOnFail != null)
					mOnFail(unityWebRequest.error);
			} else
			{
				if (mOnDone != null)
					mOnDone(unityWebRequest.downloadHandler.text);
			}

		}
    }
}
