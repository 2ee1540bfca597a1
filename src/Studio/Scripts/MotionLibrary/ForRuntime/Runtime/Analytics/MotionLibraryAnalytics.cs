/*
 * Collects Motion Library state for reporting. Each read-only property reaches into one serialized
 * asset, or into the shared search state, and returns a single value as a string, number or list.
 * The assets include search parameters, the cart, organization and clip sources, publisher and
 * clip variables, and the search and order function objects. Nothing is cached, so each read shows
 * those assets as they are at that moment. Publisher short names come from looking up a stored
 * publisher or organization value in the organizations source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalvorix.MotionLibrary;
using UnityEngine;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Jalvorix.Smartsuit.Studio;
using Object = System.Object;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Variables;
using Studio.Scripts.MotionLibrary.Functions;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Analytics
{
    [CreateAssetMenu(order = 100, fileName = "MotionLibraryAnalytics.Asset", menuName = "Studio/Motion Library/Analytics/Analytics")]
    public class MotionLibraryAnalytics : ScriptableObject
    {
        public string SearchQuery           { get => this._searchParameters.Value.Query; }
        /// <summary>
        /// Returns an empty string when no publisher is set in the variable, so reporting gets text
        /// rather than null. The ID getter below follows the same rule.
        /// </summary>
        public string SelectedPublisherName { get => this._selectedPublisher.Value?.Name ?? ""; }
        public string SelectedPublisherId   { get => this._selectedPublisher.Value?.ID ?? ""; }

        /// <summary>
        /// The search page comes from the shared search state and the library page from the order
        /// functions, so the two page counters are kept apart.
        /// </summary>
        public int CurrentSearchPage  { get => State.Page; }
        public int CurrentLibraryPage { get => this._orderFunctions.CurrentPage; }

        /// <summary>
        /// These pass on the last-selection records that the search functions asset keeps for each
        /// filter kind; this class only reads them.
        /// </summary>
        public LastFilterAction LastTimeSubcategory { get => this._searchFunctions.LastSubCategorySelection; }
        public LastFilterAction LastTimeCategory    { get => this._searchFunctions.LastCategorySelection; }
        public LastFilterAction LastTimeMale        { get => this._searchFunctions.LastMaleSelection; }
        public LastFilterAction LastTimeFemale      { get => this._searchFunctions.LastFemaleSelection; }
        public LastFilterAction LastTimeLoop        { get => this._searchFunctions.LastLoopSelection; }
        public LastFilterAction LastTimeSorting     { get => this._searchFunctions.LastSortingSelection; }

        /// <summary>
        /// Takes the final entry of the cart's data list, so it needs a cart with at least one item
        /// and reports whichever item is at the end of that list.
        /// </summary>
        public string LastClipToCartID {
            get => this._cart.DataList.Last().ID;
        }

        public string LastClipToCartName {
            get => this._cart.DataList.Last().Title;
        }

        public string LastClipToCartPublisher {
            // Looks up the cart item's Publisher value in the organizations source and returns its
            // short name. The removed-item variant below returns an empty string when no
            // organization matches.
            get => this._organizations.FindByStringValue(this._cart.DataList.Last().Publisher).ShortName;
        }

        public float TotalCartCost {
            get => this._cart.TotalPrice;
        }

        public int TotalItemsInCart {
            get => this._cart.Count;
        }

        public float CartBalance {
            get => this._cart.CurrentBalance;
        }

        public string LastClipRemovedFromCartID {
            // LastRemoved is set by the cart's RemoveValue only when a matching item was found, so
            // these getters describe the last removal that succeeded.
            get => this._cart.LastRemoved.ID;
        }

        public string LastClipRemovedFromCartName {
            get => this._cart.LastRemoved.Title;
        }

        public string LastClipRemovedFromCartPublisher {
            get => this._organizations.FindByStringValue(this._cart.LastRemoved.Publisher)?.ShortName ?? "";
        }

        /* Clips To Import */
        public string SingleClipToImportID {
            get => this._clipToImport.Value;
        }

        public string SingleClipToImportName {
            // Resolves the import ID through GetClip, which checks the loaded search clips before
            // the loaded library clips.
            get => this.GetClip(this._clipToImport.Value).Name;
        }

        public string SingleClipToImportPublisher {
            get => this._organizations.FindByStringValue(this.GetClip(this._clipToImport.Value).OrganizationId).ShortName;
        }

        public float TotalImportCost {
            get => 0;
        }

        public string LastSelectedPublisherID {
            // Reads _publisher, a separate variable from _selectedPublisher, and returns ShortName
            // where SelectedPublisherName returns Name, so the two getters can report different
            // values.
            get => this._publisher.Value.ID;
        }

        public string LastSelectedPublisherName {
            get => this._publisher.Value.ShortName;
        }

        public string LastSelectedCharacter {
            get => this._selectedCharacter.Value;
        }

        public string FullPreviewClipID {
            get => this._selectedClipFullPreview.Value.ID;
        }

        public string FullPreviewClipName {
            get => this._selectedClipFullPreview.Value.Name;
        }

        public string FullPreviewClipPublisher {
            get => this._organizations.FindByStringValue(this._selectedClipFullPreview.Value.OrganizationId).ShortName;
        }

        public IEnumerable<string> MultipleClipsToImport {
            // Builds a new list of IDs on every read, in the order of the import selection.
            // Callers get a snapshot that later selection changes do not alter.
            get {
                List<string> IDs = new List<string>();
                foreach (var clip in this._clipsToImport) {
                    IDs.Add(clip.ID);
                }

                return IDs;
            }
        }

        public IEnumerable<string> SelectedCategories {
            // Builds a new list of category names on every read, in the order the
            // selected-categories source holds them.
            get {
                List<string> selected = new List<string>();
                foreach (var selectedCategory in this._selectedCategories) {
                    selected.Add(selectedCategory.Name);
                }

                return selected;
            }
        }

        /// <summary>
        /// Fetched from the dependency container on each access. The null-conditional gives null
        /// when no state store is registered.
        /// </summary>
        private static SearchState State { get => DependencyInitializer.Get<MotionLibraryStateStore>()?.Data.SearchState; }

        /// <summary>
        /// Search results come first, so an ID held by both sources resolves to the search clip.
        /// Returns null when neither source contains the ID.
        /// </summary>
        private MotionLibraryClip GetClip(string id) {
            var found = this._loadedSearchClips.FindByStringValue(id);
            if (found != null) { return found; }

            found = this._loadedLibraryClips.FindByStringValue(id);
            return found;
        }

        /// <summary>
        /// Assets wired in the inspector; each property above reads one or more of them.
        /// </summary>
        [SerializeField]
        private SearchParametersVariable _searchParameters;
        
        [SerializeField]
        private MotionLibraryCartItemDataSource _cart;

        [SerializeField]
        private MotionLibrarySearchCategoryDataSource _selectedCategories;

        [SerializeField]
        private MotionLibrarySearchFilterValueDataSource _selectedSubcategories;

        [SerializeField]
        private MotionLibraryOrganizationDataSource _organizations;
        
        [SerializeField]
        private MotionLibraryClipDataSource _loadedSearchClips;
        
        [SerializeField]
        private MotionLibraryClipDataSource _loadedLibraryClips;

        [SerializeField]
        private PublisherVariable _selectedPublisher;

        [SerializeField]
        private OrderFunctions _orderFunctions;

        [SerializeField]
        private MotionLibrarySearchFunctions _searchFunctions;

        [SerializeField]
        private MotionLibraryClipIDVariable _clipToImport;

        [SerializeField]
        private MotionLibraryClipDataSource _clipsToImport;

        [SerializeField]
        private PublisherVariable _publisher;

        [SerializeField]
        private StringVariable _selectedCharacter;

        [SerializeField]
        private MotionLibraryClipVariable _selectedClipFullPreview;
    }
}
