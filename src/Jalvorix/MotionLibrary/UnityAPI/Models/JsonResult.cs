/*
 * Carries either a parsed JSON object or an error string for one API call. Parse keeps an object
 * as it is and wraps a top-level array as {"items": [...]}, so Result<T> treats it as a list. Any
 * other text sets error to "JsonReaderException".
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalvorix.MotionLibrary.UnityAPI.Models {
    internal class JsonResult {

        public string error;
        public JObject data;

        public static JsonResult Parse(string txt) {
            JsonResult res = new JsonResult();

            try {
                res.data = JObject.Parse(txt);
            }
            catch (JsonReaderException) {
                try {
                    res.data = new JObject {
                        {"items", JArray.Parse(txt)}
                    };
                }
                catch (JsonReaderException) {
                    res.error = "JsonReaderException";
                }
            }

            return res;
        }

        public static JsonResult FromError(String error) {
            return new JsonResult {
                error = error
            };
        }

    }
}
