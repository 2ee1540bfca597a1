/*
 * Runs a raw HttpListener on localhost port 8080. It answers each request by closing the response
 * with no body, then starts the next asynchronous accept. After a failure it logs the error and
 * tries to re-arm the accept. The listener is stopped when the object is destroyed.
 */
using UnityEngine;
using System;
using System.Net;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.API;
using Nancy;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1;

public class StudioHTTPListener : MonoBehaviour
{
    HttpListener listener;

	void Start ()
    {
        listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:8080/");
        listener.Start();

        listener.Start();
        listener.BeginGetContext(new AsyncCallback(GotCallback), null);
    }

    void GotCallback(IAsyncResult ar)
    {
        try
        {
            Debug.LogError("Handling stuff here...");
            // Closing without setting anything sends the listener's default 200 response with an
            // empty body.
            HttpListenerContext context = listener.EndGetContext(ar);
            context.Response.Close();

            // The accept has to be re-armed after each request, or only one request would ever be
            // served.
            listener.BeginGetContext(new AsyncCallback(GotCallback), null);
        }
        catch(Exception e)
        {
            Debug.LogError("Fail to got callback " + e.Message + "\n" + e.StackTrace);

            try
            {
                // Re-arming after an error keeps the listener serving; if this also throws, no
                // further requests are accepted.
                listener.BeginGetContext(new AsyncCallback(GotCallback), null);
            }
            catch
            {
                Debug.LogError("Failed to fail begin get context");
            }
        }
    }

    void OnDestroy()
    {
        listener.Stop();
    }
}
