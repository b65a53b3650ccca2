/*
 * Coroutine that downloads a URL with WWW, logs errors, passes successful results to callback,
 * then disposes the request.
 */
using System;
using System.Collections;
using UnityEngine;

public class WebImageLoader : MonoBehaviour
{

    public IEnumerator LoadImage(string url, Action<WWW> callback)
    {
        WWW www = new WWW(url);

        yield return www;

        if (www.error != null)
        {
            Debug.LogError("WWW Loader Error! " + www.error);
        }
        else if (callback != null)
        {
            callback(www);
        }

        www.Dispose();
    }
}
