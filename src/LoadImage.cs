/*
 * Image that downloads a picture from a URL through WWWClient and, once done, shows it as its
 * sprite.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadImage : Image
{

    public LoadImage()
    {
    }

    public void load(String url)
    {
        WWWClient client = new WWWClient(this, url);
        client.OnDone = onLoadComplete;
        client.Request();
        client.Timeout = 8;
    }

    void onLoadComplete(WWW www)
    {
        // The rect spans the whole texture and the pivot sits at its centre.
        sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
    }
}
