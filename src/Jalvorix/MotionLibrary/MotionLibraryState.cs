/*
 * Holds the UI state of the motion library: which overlay views are shown, the clip and
 * organization data sources, the current selections, and the search and API state objects.
 * Toggling the organization or category view runs UpdateFilters. UpdateFilters rewrites the
 * Selected flags in SearchState.Filters to match SelectedOrganization or SelectedCategory, then
 * fires SearchState.QueryChanged so listeners can run the query again. SearchState must exist
 * before either view flag is assigned, and the constructor creates it. Organizations carries a
 * version counter so readers can notice when the data source object has been replaced.
 */
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using UnityEngine;

namespace Jalvorix.MotionLibrary
{
    internal class MotionLibraryState : IModel
    {
        public bool SplashScreen { get; set; }
        public bool SplashScreenProgressBar { get; set; }

        public StudioDataSource<MotionLibraryClip> Clips { get; set; }

        /// <summary>
        /// Counts assignments to Organizations, not changes made inside the data source. The
        /// constructor's assignment already brings it to 1, and each later replacement adds one.
        /// </summary>
        private int currentOrganizationsVersion = 0;
        public int CurrentOrganizationsVersion { get { return currentOrganizationsVersion; } }
        private MotionLibraryOrganizationDataSource organizations;
        public MotionLibraryOrganizationDataSource Organizations
        {
            get
            {
                return organizations;
            }
            set
            {
                organizations = value;

                currentOrganizationsVersion++;
            }
        }

        /// <summary>
        /// SelectedOrganization and SelectedCategory are read only by UpdateFilters when their view
        /// is on. Setting either field alone changes no filter until the matching view flag is
        /// assigned again.
        /// </summary>
        public MotionLibraryOrganization SelectedOrganization;
        public SearchCategory SelectedCategory;

        public MotionLibraryClip SelectedClip { get; set; }

        public bool DisplayOrderOverview { get; set; }
        public bool DisplayAccountView { get; set; }
        public bool DisplayBadFileView { get; set; }
        public bool DisplayUpgradeToCheckoutView { get; set; }
        public bool DisplayUpgradePluginView { get; set; }
        public bool MinorPatchUpdateAvailable { get; set; }
        public bool DisplayingOverlayPopupView { get { return false; } }
        public bool DisplayFailedToAuthenticateView { get; set; }
        public bool DisplayCheckoutMessageView { get; set; }
        private bool displayOrganizationView;
        public bool DisplayOrganizationView
        {
            get { return displayOrganizationView; }
            // Runs UpdateFilters on every assignment, even when the value is unchanged, so each
            // set also fires QueryChanged.
            set
            {
                displayOrganizationView = value;
                UpdateFilters();
            }
        }
        private bool displayCategoryView;

        public bool DisplayCategoryView
        {
            get { return displayCategoryView; }
            set
            {
                // Works like DisplayOrganizationView: each assignment, including a repeated value,
                // runs UpdateFilters again.
                displayCategoryView = value;
                UpdateFilters();
            }
        }

        public bool DisplayGetSubscriptionView { get; set; }


        public bool LeavePreviewQueued { get; set; }

        public SearchState SearchState { get; set; }

        public ApiState ApiState { get; set; }

        public MotionLibraryState()
        {
            Clips = new MotionLibraryClipDataSource();
            Organizations = new MotionLibraryOrganizationDataSource();
            SearchState = new SearchState();
            ApiState = new ApiState();
        }


        /// <summary>
        /// Updates filters when changing between view modes. Called from the property setters DisplayOrganizationView and DisplayCategoryView
        /// </summary>
        private void UpdateFilters()
        {
            // These flags let the loop stop early once both the organization and the categories
            // filters have been seen. A filter list that lacks either one is scanned to its end.
            var HandledOrganizationView = false;
            var HandledCategoryView = false;
            foreach (var filter in SearchState.Filters)
            {
                if (filter.Name == "organization")
                {
                    if (!displayOrganizationView)
                    {
                        //deselect all org filters if not in org view
                        foreach (var entry in filter.Values)
                              entry.Value.Selected = false;
                    }
                    // select current filter only (if exists)
                    else if (SelectedOrganization != null && filter.Values.ContainsKey(SelectedOrganization.ID))
                        filter.Values[SelectedOrganization.ID].Selected = true;

                    HandledOrganizationView = true;
                    if (HandledCategoryView && HandledOrganizationView)
                        break;
                    continue;
                }

                if (filter.Name == "categories")
                {
                    if (!displayCategoryView)
                    {
                        // reset all sorting categories, no need to reset the main categories, since they only get selected when changing filter
                        foreach (var entry in filter.Values)
                            SearchState.DeSelectFilter(SearchState.Filter.Category, entry.Value.Name, blockSelectionChangedEvent: false, blockRefreshTagsEvent: false);
                    }
                    // select current filter only (if exists)
                    else if (SelectedCategory != null && filter.Values.ContainsKey(SelectedCategory.Name))
                    {
                        // Walks every known category rather than the filter values. With
                        // categories A, B and C and SelectedCategory B, B is selected and A and C
                        // are deselected, each through its own SelectFilter or DeSelectFilter
                        // call.
                        foreach (var cat in SearchState.Categories)
                        {
                            if (cat.Name == SelectedCategory.Name)
                                SearchState.SelectFilter(SearchState.Filter.Category, SelectedCategory.Name, deSelect: false, blockSelectionChangedEvent: false, blockRefreshTagsEvent: false);
                            else
                                SearchState.DeSelectFilter(SearchState.Filter.Category, cat.Name, blockSelectionChangedEvent: false, blockRefreshTagsEvent: false);
                        }
                    }

                    HandledCategoryView = true;
                    if (HandledCategoryView && HandledOrganizationView)
                        break;
                }
            }
            // Raised even when no organization or categories filter was found, so every view
            // toggle leads to a new query.
            SearchState.QueryChanged?.Invoke();
        }

        /// <summary>
        /// Hides only these four views; the other display flags and all selections keep their
        /// values.
        /// </summary>
        public void Reset()
        {
            DisplayOrderOverview = false;
            DisplayAccountView = false;
            DisplayGetSubscriptionView = false;
            DisplayFailedToAuthenticateView = false;
        }
    }
}
