/*
 * Forwards Unity API log messages to subscribers through five events. Each method does nothing
 * when no handler is attached. Every method except Exception adds the "[Unity API]: " prefix;
 * Exception passes the exception through unchanged. LogWWWError splits a failed request into
 * several Error calls: the error flags, the error text, the response code, then one line per
 * response header.
 */
using System;
using UnityEngine.Networking;

namespace Jalvorix.MotionLibrary.UnityAPI {
    internal class Logger {

        private const string prefix = "[Unity API]: ";

        public event Action<string> OnVerbose;
        public event Action<string> OnLog;
        public event Action<string> OnWarning;
        public event Action<string> OnError;
        public event Action<Exception> OnException;

        public void Verbose(string str) {
            OnVerbose?.Invoke(prefix + str);
        }
        
        public void Log(string str) {
            OnLog?.Invoke(prefix + str);
        }

        public void Warn(string str) {
            OnWarning?.Invoke(prefix + str);
        }

        public void Error(string str) {
            OnError?.Invoke(prefix + str);
        }

        public void Exception(Exception exc) {
            OnException?.Invoke(exc);
        }


        public void LogWWWError(UnityWebRequest www) {
            Error($"www.isNetworkError: {www.isNetworkError}, www.isHttpError: {www.isHttpError}");
            Error(www.error);
            Error("www.responseCode: " + www.responseCode);

            var headers = www.GetResponseHeaders();
            // Headers are listed only when the request returned some; with a null or empty
            // collection, nothing past the response code is logged.
            if (headers != null && headers.Keys.Count > 0) {
                foreach (var header in headers) {
                    Error($"Header[{header.Key}]: {header.Value}");
                }
            }
        }
    }
}
