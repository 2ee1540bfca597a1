/*
 * Response envelopes that JsonUtility serializes with the keys description and response_code. The
 * body-model variant adds a body field, and each Create fills every field in one call.
 */
using System;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1
{
    [Serializable]
    public class JSonResponseV1
    {
        public string description;
        public string response_code;

        public static JSonResponseV1 Create(string code, string message)
        {
            return new JSonResponseV1 {response_code = code, description = message};
        }
    }

    [Serializable]
    public class JSonResponseBodyModelV1 : JSonResponseV1
    {
        public JsonBody body;

        public static JSonResponseBodyModelV1 Create(string code, string message, JsonBody body)
        {
            return new JSonResponseBodyModelV1 { response_code = code, description = message, body = body };
        }
    }
}
