/*
 * Runs catalogue searches against Algolia and writes the results into the shared state store:
 * filters from the index facets, hit and page counts, per-value facet counts, the clip list and
 * categories. The constructor loads facet names once per store. Search sends its request through
 * AsyncQueue, so only one search runs at a time and the latest waiting request wins.
 * SearchCategories loads categories separately, and InitialSearch starts both, with whichever
 * finishes last refreshing the category values.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace Jalvorix.MotionLibrary
{
    [ControllerInjectable(true)]
    internal class SearchController : Controller, System.IDisposable
    {
        private bool currentlySearching;

        [MotionLibraryInject]
        MotionLibraryStateStore StateStore { get; set; }
        [MotionLibraryInject]
        MotionLibraryCache Cache { get; set; }
        
        public SearchController()
        {
            MLDebug.Log("SearchController()");

            // The base constructor has already injected StateStore. Facets are loaded only once:
            // the load is skipped while one is pending or once filters exist.
            if (StateStore.Data.SearchState.Initializing ||
                StateStore.Data.SearchState.Filters.Count > 0)
            {
                return;
            }

            StateStore.Data.SearchState.Initializing = true;

            AlgoliaConnection.Instance.GetIndexFacets((string[] facets) => {

                    // Cleared first, so a failed load (null facets) can be retried by the next
                    // controller instance.
                    StateStore.Data.SearchState.Initializing = false;

                    if (facets == null)
                    {
                        MLDebug.LogError("Missing Facets");
                        return;
                    }

                    for (int i = 0; i < facets.Length; i++)
                    {
                        // Each facet name becomes a filter, whose values are filled in by later
                        // search results.
                        var newFilter = new SearchFilter(facets[i]);
                        StateStore.Data.SearchState.Filters.Add(newFilter);
                    }
                }
            );
        }

        /// <summary>
        /// Category loading and the first search run at the same time. Both completion paths call
        /// RefreshCategoryValues, so the values are set whichever one finishes first.
        /// </summary>
        public void InitialSearch()
        {
            Search("", true);
            SearchCategories();
        }

        /// <summary>
        /// Entry point for Execute, which needs both arguments because optional parameters still
        /// count. The returned task completes with the shared SearchState once the results are
        /// applied, fails on a null result, and stays pending if the queue drops this request for a
        /// newer one.
        /// </summary>
        [ControllerHandler]
        public Task<SearchState> Search(string query, bool initial = false)
        {
            var readyTask = new TaskCompletionSource<SearchState>();

            AsyncQueue q = AsyncQueue.Instance;
            q.AddToQueue( new AsyncQueueItem(
                readyTask.Task,
                () => {

                    // Paging, filters and sort are read when the queued job runs, not when Search
                    // was called, so changes made while the request was waiting are included.
                    int hitsPerPage = StateStore.Data.SearchState.HitsPerPage;
                    int page = StateStore.Data.SearchState.Page;
                    string filterString = AlgoliaUtilities.BuildFilterString(StateStore.Data.SearchState);

                    if (filterString != null && filterString != "")
                    {
                        MLDebug.LogWarning($"Search Filters: {filterString}");
                    }

                    // Every known filter name is requested as a facet, so the result carries
                    // counts for all of them.
                    List<string> attributeName = new List<string>(StateStore.Data.SearchState.Filters.Select(x => x.Name));

                    SearchState.Sorting sort = StateStore.Data.SearchState.Sort;
                    int maxValuesPerFacet = 200;


                    currentlySearching = true;

                    AlgoliaConnection.Instance.Search(query, hitsPerPage, page, attributeName /*=facets*/, maxValuesPerFacet, filterString, sort, (JObject result) =>
                    {
                        if (result == null)
                        {
                            readyTask.SetException(new System.NullReferenceException("Search result is unexpectedly null"));
                            return;
                        }

                        StateStore.Data.SearchState.Hits = result?["nbHits"]?.ToObject<int>() ?? 0;
                        StateStore.Data.SearchState.Pages = result?["nbPages"]?.ToObject<int>() ?? 0;
                        
                        // Clamps a page that is past the end: Page 5 with Pages 3 becomes 2. With
                        // zero pages, the page is left as it is.
                        if (StateStore.Data.SearchState.Page >= StateStore.Data.SearchState.Pages && StateStore.Data.SearchState.Pages > 0)
                        {
                            MLDebug.LogWarning("Warning: Current page out of range in new results");
                            MLDebug.LogWarning("StateStore.Data.SearchState.Page: " + StateStore.Data.SearchState.Page);
                            MLDebug.LogWarning("StateStore.Data.SearchState.Pages: " + StateStore.Data.SearchState.Pages);
                            StateStore.Data.SearchState.Page = Mathf.Max(StateStore.Data.SearchState.Pages - 1, 0);
                        }

                        MLDebug.LogWarning("Total Hits: " + StateStore.Data.SearchState.Hits);
                        MLDebug.Log("Total Pages: " + StateStore.Data.SearchState.Pages);

                        if (result?["facets"] != null)
                        {
                            
                            foreach (var filter in StateStore.Data.SearchState.Filters)
                            {
                                // Counts are zeroed first, so values missing from this result show
                                // 0 instead of the previous search's count.
                                foreach (var filterValue in filter.Values)
                                {
                                    filterValue.Value.Hits = 0;
                                }

                                var hitsFilter = result["facets"][filter.Name];
                                if (hitsFilter != null)
                                {
                                    foreach (var token in ((JObject)hitsFilter).Properties())
                                    {
                                        // Only the initial search records basic_motions values
                                        // into Motions; the filter name is compared in lower case.
                                        if (initial && filter.Name.ToLower() == "basic_motions")
                                        {
                                            StateStore.Data.SearchState.Motions.Add(
                                                new Smartsuit.Studio.StringValuable()
                                                {
                                                    value = token.Name
                                                }
                                            );
                                        }

                                        // Values seen for the first time are added, so the set of
                                        // values only grows across searches.
                                        if (!filter.Values.ContainsKey(token.Name))
                                        {
                                            filter.Values[token.Name] = new SearchFilterValue(token.Name);
                                        }
                                        filter.Values[token.Name].Hits = token.Value.ToObject<int>();
                                    }
                                }
                            }

                            StateStore.Data.SearchState.RefreshTags();
                        }

                        if (result?["hits"] != null)
                        {
                            // The clip list is rebuilt in result order on every search.
                            StateStore.Data.Clips.Clear();
                            JArray hits = result["hits"].ToObject<JArray>();
                            MLDebug.Log("Search hits: " + hits.Count);
                            for (int i = 0; i < hits.Count; i++)
                            {
                                JObject hit = hits[i].ToObject<JObject>();
                                string ID = hit["objectID"].ToObject<string>();

                                MotionLibraryClip clip;
                                // A cached clip is reused as it is, keyed by objectID, so the same
                                // object is shared across searches. Only unseen IDs are built from
                                // the hit and then added to the cache.
                                if (Cache.HasKey(ID))
                                {
                                    clip = Cache.Get<MotionLibraryClip>(ID);
                                }
                                else
                                {
                                    clip = new MotionLibraryClip(hit, true);
                                    Cache.AddToCache(clip);
                                }

                                StateStore.Data.Clips.Add(clip);
                            }

                        }

                        // If categories are already loaded, their values are refreshed now;
                        // otherwise SearchCategories does it once it sees Ready.
                        if (initial)
                        {
                            if (StateStore.Data.SearchState.Categories?.Count > 0)
                            {
                                StateStore.Data.SearchState.RefreshCategoryValues();
                            }
                        }

                        StateStore.Data.SearchState.Ready = true;
                        StateStore.Data.SearchState.NewResults = true;
                        UnityEngine.Debug.Log("Search done!");
                        // Resolving the task also lets AsyncQueue stop waiting on this item.
                        readyTask.SetResult(StateStore.Data.SearchState);
                    });
                }
            ));
            q.EvaluateQueue();

            return readyTask.Task;
        }

        /// <summary>
        /// Not queued: this runs directly and can overlap a search. It replaces the category list,
        /// recolours it, and fills in values only once a search has made results ready.
        /// </summary>
        public void SearchCategories(string query = "")
        {
            AlgoliaConnection.Instance.SearchCategories(query, (JObject result) =>
            {
                if (result?["hits"] != null)
                {
                    StateStore.Data.SearchState.Categories.Clear();
                    JArray hits = result["hits"].ToObject<JArray>();
                    MLDebug.Log("Search hits: " + hits.Count);
                    for (int i = 0; i < hits.Count; i++)
                    {
                        JObject hit = hits[i].ToObject<JObject>();
                        StateStore.Data.SearchState.Categories.Add(new SearchCategory(hit));
                    }

                    StateStore.Data.SearchState.RefreshCategoryColors();

                    if (StateStore.Data.SearchState.Ready)
                    {
                        StateStore.Data.SearchState.RefreshCategoryValues();
                    }

                    MLDebug.LogWarning($"Algolia: Read {StateStore.Data.SearchState.Categories.Count} categories");
                }
            });
        }

        public void OnViewDestroy()
        {
            MLDebug.Log("Disposing search controller");
            // Disposes the shared AlgoliaConnection instance that the facet load and the searches
            // use.
            AlgoliaConnection.Instance?.Dispose();
        }

        void System.IDisposable.Dispose()
        {
            OnViewDestroy();
        }
    }
}
