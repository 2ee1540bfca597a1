/*
 * Lets Nancy route 404 and 500 responses here and replaces their bodies with the API's JSON
 * envelope. Each body is ASCII-encoded and written into the response stream when Nancy writes the
 * response. Only Contents is changed, so the HTTP status code Nancy chose stays as it is.
 */
using Nancy;
using UnityEngine;
using v1 = Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1;

public class RemoteControlStatusCodeHandler : Nancy.ErrorHandling.IStatusCodeHandler
{
    readonly IRootPathProvider _rootPathProvider;

    public RemoteControlStatusCodeHandler(IRootPathProvider rootPathProvider)
    {
        _rootPathProvider = rootPathProvider;
    }

    public bool HandlesStatusCode(HttpStatusCode statusCode, NancyContext context)
    {
        return statusCode == HttpStatusCode.NotFound || statusCode == HttpStatusCode.InternalServerError;
    }

    public void Handle(HttpStatusCode statusCode, NancyContext context)
    {
        switch (statusCode)
        {
            case HttpStatusCode.NotFound:
                // The lambda runs when the response is written, not during Handle, so the JSON is
                // built at that point.
                context.Response.Contents = stream =>
                {
                    var responseJson = System.Text.Encoding.ASCII.GetBytes(RespondJSon(HttpStatusCode.NotFound, v1.RestBaseClass<v1.JSonInputV1>.STATUS_INVALID_REQUEST, "The requested endpoint does not exist."));
                    stream.Write(responseJson, 0, responseJson.Length);
                };
                break;
            case HttpStatusCode.InternalServerError:
                context.Response.Contents = stream =>
                {
                    // RespondJSon does not read its first argument, so this body carries
                    // UNEXPECTED_ERROR and the message only.
                    var responseJson = System.Text.Encoding.ASCII.GetBytes(RespondJSon(HttpStatusCode.NotFound, v1.RestBaseClass<v1.JSonInputV1>.STATUS_UNEXPECTED, "Internal server error."));
                    stream.Write(responseJson, 0, responseJson.Length);
                };
                break;
        }
    }

    /// <summary>
    /// The httpCode parameter is not read; the result looks like
    /// {"description":"...","response_code":"INVALID_REQUEST"}.
    /// </summary>
    public static string RespondJSon(HttpStatusCode httpCode, string statusCode, string statusMessage)
    {
        return JsonUtility.ToJson(Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1.JSonResponseV1.Create(statusCode, statusMessage));
    }
}
