// Stand-in for the Algolia Unity search client (AlgoliaClientUnity, Index, Query): no search service on this machine, so a search or settings request fails as unreachable.
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace Jalvorix.MotionLibrary
{
    public class AlgoliaClientUnity
    {
        public AlgoliaClientUnity(string applicationId, string apiKey)
        {
        }

        public Index InitIndex(string indexName)
        {
            return new Index(indexName);
        }
    }

    public class Index
    {
        readonly string name;

        public Index(string name)
        {
            this.name = name;
        }

        public void SearchAsync(Query query, Action<JObject> callback)
        {
            throw Unreachable();
        }

        public void GetSettingsAsync(Action<JObject> callback)
        {
            throw Unreachable();
        }

        Exception Unreachable()
        {
            return new HttpRequestException("Algolia index " + name + " unreachable (stand-in, no search service on this machine)");
        }
    }

    public class Query
    {
        public Query(string query)
        {
        }

        /// <summary>
        /// In this stub, each setter returns the same Query without keeping its value, while
        /// Algolia's Query records it as a search parameter.
        /// </summary>
        public Query SetNbHitsPerPage(int nbHitsPerPage)
        {
            return this;
        }

        public Query SetPage(int page)
        {
            return this;
        }

        public Query SetFacets(IEnumerable<string> facets)
        {
            return this;
        }

        public Query SetMaxValuesPerFacets(int maxValuesPerFacets)
        {
            return this;
        }

        public Query SetFilters(string filters)
        {
            return this;
        }
    }
}
