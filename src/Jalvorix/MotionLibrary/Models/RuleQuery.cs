/*
 * Carries a rule search request that Json.NET writes with the keys query, anchoring, context, page
 * and hitsPerPage. Query and Context start as empty strings, so they are written as "" when left
 * unset.
 */
using Newtonsoft.Json;

namespace Jalvorix.MotionLibrary.Models {
    internal class RuleQuery
    {

        public RuleQuery() {}
        public RuleQuery(string query, string anchoring, string context) {
            this.Query = query;
            this.Anchoring = anchoring;
            this.Context = context;
        }
        public RuleQuery(string query, string anchoring, string context, int page, int hitsPerPage) {
            this.Query = query;
            this.Anchoring = anchoring;
            this.Context = context;
            this.Page = page;
            this.HitsPerPage = hitsPerPage;
        }

        [JsonProperty(PropertyName = "query")]
        public string Query { get; set; } = "";

        [JsonProperty(PropertyName = "anchoring", NullValueHandling = NullValueHandling.Ignore)]
        public string Anchoring { get; set; }

        [JsonProperty(PropertyName = "context")]
        public string Context { get; set; } = "";

        /// <summary>
        /// Nullable with NullValueHandling.Ignore, so the two shorter constructors leave page and
        /// hitsPerPage out of the JSON instead of sending 0; Anchoring is omitted the same way when
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "page", NullValueHandling = NullValueHandling.Ignore)]
        public int? Page { get; set; }

        [JsonProperty(PropertyName = "hitsPerPage", NullValueHandling = NullValueHandling.Ignore)]
        public int? HitsPerPage { get; set; }

    }
}
