using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// A single static instance is kept; constructing another one replaces it.
    /// </summary>
    [SingletonControllerInjectable]
    internal class AlgoliaConnection : Controller, IDisposable
    {
        static AlgoliaConnection instance;
        public static AlgoliaConnection Instance { get { return instance; } }

        [MotionLibraryInject]
        private Env Env { get; set; }

        private AlgoliaClientUnity algolia;
        private Index primaryIndex;
        private Index createdAscIndex;
        private Index createdDescIndex;
        private Index titleAscIndex;
        private Index titleDescIndex;
        private Index priceAscIndex;
        private Index priceDescIndex;
        private Index categoryIndex;

        public AlgoliaConnection()
        {
            // Instance is set before Init runs, so if Init fails, Dispose clears it again and
            // Instance reads null.
            instance = this;

            if (!Init())
            {
                Dispose();
            }
        }


        /// <summary>
        /// Configures the Algolia indexes.
        /// </summary>
        /// <returns>True if successful, false otherwise.</returns>
        public bool Init()
        {
            // Any failure while creating the client or an index returns false, leaving later index
            // fields null.
            try
            {
                algolia = new AlgoliaClientUnity(Env.AlgoliaAppId, Env.AlgoliaApiKey);
                primaryIndex = algolia.InitIndex(Env.AlgoliaPrimaryIndex);
                createdAscIndex = algolia.InitIndex(Env.AlgoliaCreatedAscIndex);
                createdDescIndex = algolia.InitIndex(Env.AlgoliaCreatedDescIndex);
                titleAscIndex = algolia.InitIndex(Env.AlgoliaTitleAscIndex);
                titleDescIndex = algolia.InitIndex(Env.AlgoliaTitleDescIndex);
                priceAscIndex = algolia.InitIndex(Env.AlgoliaPriceAscIndex);
                priceDescIndex = algolia.InitIndex(Env.AlgoliaPriceDescIndex);
                categoryIndex = algolia.InitIndex(Env.AlgoliaCategoryIndex);
            }
            catch (Exception e)
            {
                MLDebug.LogException(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the index facets from algolia's Remote Motion Library project.
        /// </summary>
        /// <param name="callback"></param>
        public void GetIndexFacets(Action<string []> callback)
        {
            try
            {
                // On an error response the callback is never invoked, so callers waiting on it get
                // no answer.
                primaryIndex.GetSettingsAsync(json =>
                {
                    if (json["error"] != null)
                    {
                        MLDebug.LogError(json["error"].ToObject<string>());
                        return;
                    }

                    var arr = json["attributesForFaceting"].ToObject<string[]>();

                    callback(arr);
                });
            }
            catch (Exception e)
            {
                MLDebug.LogException(e);
                callback(null);
            }
        }

        /// <summary>
        /// Handles execution of a search query on Algolia based on the settings configured in Search State.
        /// </summary>
        /// <param name="str">Search Term</param>
        /// <param name="hitsPerPage">Number of search results displayed per page.</param>
        /// <param name="page">Current Page</param>
        /// <param name="facets">List of facets that are to be selected</param>
        /// <param name="maxValuesPerFacet">Maximum number of values to be considered per facet.</param>
        /// <param name="filters">A string representing all the filters populated from the search state.</param>
        /// <param name="sort">Selected sorting option.</param>
        /// <param name="callback">Callback execute on query completion successful or otherwise.</param>
        public void Search(string str, int hitsPerPage, int page, List<string> facets, int maxValuesPerFacet, string filters, SearchState.Sorting sort, Action<JObject> callback)
        {
            try
            {
                // Facets and their per-facet limit are only sent together, and only when at least
                // one facet is given.
                var query = new Query(str);
                query.SetNbHitsPerPage(hitsPerPage);
                query.SetPage(page);
                if (facets != null && facets.Count > 0)
                {
                    query.SetFacets(facets);
                    query.SetMaxValuesPerFacets(maxValuesPerFacet);
                }

                if(filters != null)
                {
                    query.SetFilters(filters);
                }

                // Each sort option has its own index; a Sorting value not listed here issues no
                // search and never calls back.
                switch (sort)
                {
                    case SearchState.Sorting.None:
                        primaryIndex.SearchAsync(query, callback);
                        break;
                    case SearchState.Sorting.CreatedAsc:
                        createdAscIndex.SearchAsync(query, callback);
                        break;
                    case SearchState.Sorting.CreatedDesc:
                        createdDescIndex.SearchAsync(query, callback);
                        break;
                    case SearchState.Sorting.PriceAsc:
                        priceAscIndex.SearchAsync(query, callback);
                        break;
                    case SearchState.Sorting.PriceDesc:
                        priceDescIndex.SearchAsync(query, callback);
                        break;
                    case SearchState.Sorting.TitleAsc:
                        titleAscIndex.SearchAsync(query, callback);
                        break;
                    case SearchState.Sorting.TitleDesc:
                        titleDescIndex.SearchAsync(query, callback);
                        break;
                }
            }
            catch (Exception e)
            {
                MLDebug.LogException(e);
                callback(null);
            }
      
        }

        /// <summary>
        /// Executes a search query on the category index.
        /// </summary>
        /// <param name="str">Search Term</param>
        /// <param name="callback">Callback execute on query completion successful or otherwise.</param>
        public void SearchCategories(string str, Action<JObject> callback)
        {
            try
            {
                var query = new Query(str);
                // Categories are fetched in one page of up to 100 hits.
                query.SetNbHitsPerPage(100);
                categoryIndex.SearchAsync(query, callback);
            }
            catch (Exception e)
            {
                MLDebug.LogException(e);
                callback(null);
            }
        }

        public void Dispose()
        {
            instance = null;
        }
    }
}
