using Newtonsoft.Json.Linq;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// A gateway reply as GraphQLClient hands it on: Data holds the "data" object (a JObject),
    /// Errors the "errors" array, or one client-side error when the request failed.
    /// </summary>
    class GraphQLResponse
    {
        public dynamic Data { get; set; }
        public GraphQLError[] Errors { get; set; }

        public T GetDataFieldAs<T>(string fieldName)
        {
            return ((JObject)Data).GetValue(fieldName).ToObject<T>();
        }
    }
}
