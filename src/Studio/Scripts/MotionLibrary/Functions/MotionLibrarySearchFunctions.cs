/*
 * Drives the motion library search panel as a ScriptableObject asset. UI bindings change gender,
 * looping, category, subcategory, tag and sorting filters on the shared SearchState, and most of
 * these changes rerun Search. Search resets the organization filter to the current publisher and
 * queries through SearchController with the text from the search parameters asset. It then
 * rewrites the pagination data source as a window of 1-based page numbers around the current page.
 * State, API and controller are looked up through DependencyInitializer on every access, and Init
 * must run before any filter setter, because it creates the LastFilterAction records those setters
 * write to.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Studio.Scripts.MotionLibrary.Functions
{
    [CreateAssetMenu(
        order = 100,
        fileName = "MotionLibrarySearch.asset",
        menuName = "Studio/Motion Library/Functions/Search")]
    public class MotionLibrarySearchFunctions : SerializedScriptableObject, IInit
    {
        /// <summary>
        /// Holds the search text. Search sends its Query, and ClearSearch empties it.
        /// </summary>
        [SerializeField] private SearchParametersVariable _parameters;

        /// <summary>
        /// When it holds a valid publisher, every search is limited to that publisher's
        /// organization ID.
        /// </summary>
        [SerializeField] private ForRuntime.Runtime.Variables.PublisherVariable publisher;

        /// <summary>
        /// Entries for the pagination bar. UpdatePaginationBar reuses them in place and stores
        /// 1-based page numbers in them.
        /// </summary>
        [SerializeField] private IntValuableDataSource _pages;

        /// <summary>
        /// Filled once in Init from the API's list of organizations.
        /// </summary>
        [SerializeField] private MotionLibraryOrganizationDataSource _organizations;

        /// <summary>
        /// True while the search text field is selected; IsSearchStringActive reads it.
        /// </summary>
        [SerializeField] private BoolVariable _isSearchTextSelected;

        /// <summary>
        /// How many page buttons the pagination bar shows at once. SetPageDiameter can override it
        /// at runtime without changing the serialized value.
        /// </summary>
        [SerializeField] private int _pagesDiameter = 10;
        /// <summary>
        /// Null means no override, so PagesDiameter falls back to _pagesDiameter.
        /// </summary>
        private int? _cachedPageDiameter = null;

        /// <summary>
        /// Each of these records the last change made through one filter control: its enabled flag
        /// and a filter name. They are created in Init and are null before it runs.
        /// </summary>
        public LastFilterAction LastCategorySelection { get; private set; }
        public LastFilterAction LastSubCategorySelection { get; private set; }
        public LastFilterAction LastMaleSelection { get; private set; }
        public LastFilterAction LastFemaleSelection { get; private set; }
        public LastFilterAction LastLoopSelection { get; private set; }
        public LastFilterAction LastSortingSelection { get; private set; }

        public int PagesDiameter
        {
            get
            {
                if (_cachedPageDiameter is not {} cachedPageDiameter)
                {
                    return _pagesDiameter;
                }
                return cachedPageDiameter;
            }
        }

        /// <summary>
        /// Reads true when MALE is among the selected gender values. The setter records the change,
        /// passes the negated value to SelectFilter as its third argument, and reruns the search.
        /// </summary>
        public bool MaleGender
        {
            get => State.SelectedGenders.ContainsValue("MALE");
            set
            {
                LastMaleSelection.Enabled = value;
                LastMaleSelection.FilterName = "gender_male";
                State.SelectFilter(SearchState.Filter.Gender, "MALE", !value);
                Search();
            }
        }

        public bool FemaleGender
        {
            get => State.SelectedGenders.ContainsValue("FEMALE");
            set
            {
                LastFemaleSelection.Enabled = value;
                LastFemaleSelection.FilterName = "gender_female";
                State.SelectFilter(SearchState.Filter.Gender, "FEMALE", !value);
                Search();
            }
        }

        /// <summary>
        /// Reads true when any looping value is selected, not only "true".
        /// </summary>
        public bool Looping
        {
            get => State.SelectedLooping.Count > 0;
            set
            {
                LastLoopSelection.Enabled = value;
                LastLoopSelection.FilterName = "loop";
                State.SelectFilter(SearchState.Filter.Looping, "true", !value);
                Search();
            }
        }

        public bool IsNotFirstPage => State.Page > 0;
        /// <summary>
        /// Page is 0-based and Pages is a count. With Page 4 and Pages 5, 5 &lt; 5 is false, so
        /// this is the last page.
        /// </summary>
        public bool IsNotLastPage => State.Page + 1 < State.Pages;
        /// <summary>
        /// True once the current page lies past the first block of PagesDiameter pages. With a
        /// diameter of 10, index 10 (shown as page 11) is the first where 11 &gt; 10.
        /// </summary>
        public bool IsNotFirstPageFlip => State.Page + 1 > PagesDiameter;
        /// <summary>
        /// The division is already integer division, so FloorToInt only converts; the product is
        /// the start index of the last block. With 25 pages and a diameter of 10: 24/10 = 2, which
        /// gives 20, so this is true while Page &lt; 20.
        /// </summary>
        public bool IsNotLastPageFlip => State.Page < (Mathf.FloorToInt((State.Pages - 1)/PagesDiameter)) * PagesDiameter;
        public bool IsSortingOnCreatonDate => State.Sort == SearchState.Sorting.CreatedAsc || State.Sort == SearchState.Sorting.CreatedDesc;
        public bool IsSortingOnName => State.Sort == SearchState.Sorting.TitleAsc || State.Sort == SearchState.Sorting.TitleDesc;
        public bool IsSortingOnPrice => State.Sort == SearchState.Sorting.PriceAsc || State.Sort == SearchState.Sorting.PriceDesc;
        public bool IsFilteringOnCategories => State.SelectedCategories.Count > 0;
        public bool IsFilteringOnSubCategories => State.SelectedSubCategories.Count > 0;
        /// <summary>
        /// Counts gender, looping, category and subcategory filters only; sorting and motion tags
        /// do not make a search count as filtered.
        /// </summary>
        public bool IsSearchFiltered => Looping || MaleGender || FemaleGender || IsFilteringOnCategories || IsFilteringOnSubCategories;
        public bool IsSearchStringEmpty => _parameters.Value.Query == null || _parameters.Value.Query.Length == 0;
        public bool IsSearchStringActive => _isSearchTextSelected.Value || !IsSearchStringEmpty;

        /// <summary>
        /// Callers cannot await this async void method. The organization filter is cleared and set
        /// again on every run, so a change of publisher is picked up by the next search. A failed
        /// search is logged and leaves the pagination bar as it was.
        /// </summary>
        public async void Search()
        {
            Debug.Log("Searching : " + _parameters.Value.Query);
            
            State.DeselectOrganizations();
            if (publisher.ValidPublisher)
            {
                State.SelectOrganization(publisher.Value.ID);
            }

            SearchState searchResult;
            
            try
            {
                searchResult = await SearchController.Search(_parameters.Value.Query);
            }
            catch (Exception e)
            {
                Debug.Log("Search resulted in an error.");
                Debug.LogError(e.Message);
                return;
            }
            
            // The bar is built from the page and page count in the returned state, not from the
            // state before the search.
            UpdatePaginationBar(searchResult.Page, searchResult.Pages);
        }

        public void RefreshPaginationBar()
        {
            UpdatePaginationBar(State.Page, State.Pages);
        }
        
        private void UpdatePaginationBar(int currentPage, int totalPages)
        {
            // currentPage / PagesDiameter is integer division before the float cast, so this gives
            // the start of the block holding the current page. Current page 23 with a diameter of
            // 10 gives 20.
            var firstPageToUse = Mathf.FloorToInt((float) (currentPage / PagesDiameter)) * PagesDiameter;

            // If the block would run past the end, it is shifted back so it ends at totalPages.
            // With 25 pages and first = 20, 25 < 30 holds, so first becomes 15 and the bar shows
            // pages 16 to 25.
            if (totalPages < firstPageToUse + PagesDiameter)
            {
                firstPageToUse = totalPages - PagesDiameter;
            }

            // lastPageToUse is taken before the negative value is clamped. With 4 pages and a
            // diameter of 10, first = -6 and last = 4, then first becomes 0, so the bar shows
            // pages 1 to 4 and not 1 to 10.
            var lastPageToUse = firstPageToUse + PagesDiameter;

            if (firstPageToUse < 0)
            {
                firstPageToUse = 0;
            }

            // Existing entries are overwritten by position, missing ones are appended, and extras
            // are removed afterwards, so the data source keeps its entry objects where it can.
            int index = 0;
            for (int i = firstPageToUse; i < lastPageToUse; i++)
            {
                if (_pages.Count > index)
                {
                    (_pages[index] as IntValuable).Value = ConvertFrom0IndexTo1Index(i);
                }
                else
                {
                    _pages.Add(new IntValuable
                    {
                        Value = ConvertFrom0IndexTo1Index(i)
                    });
                }

                index++;
            }
            // Trims from the end until the count equals lastPageToUse - firstPageToUse. With zero
            // pages, last is 0 and first is clamped to 0, so every entry is removed.
            while (index < _pages.Count) 
            {
                _pages.RemoveAt(_pages.Count-1);
            }
        }
        
        /// <summary>
        /// Resolved on each access, so it always reflects the store registered at that moment. It
        /// yields null when no store is registered.
        /// </summary>
        private static SearchState State =>
            DependencyInitializer.Get<MotionLibraryStateStore>()?.Data.SearchState;
        
        private static JalvorixApi Api =>
            DependencyInitializer.Get<MotionLibraryStateStore>()?.Data.ApiState.JalvorixApi;

        private static SearchController SearchController => DependencyInitializer.Get<SearchController>();

        /// <summary>
        /// The 0-based page is stored as given, and the search then runs with it.
        /// </summary>
        [Button]
        public async void SetPageAndSearch(int page)
        {
            State.Page = page;
            Search();
        }

        public async void ClearSearch()
        {
            _parameters.Value.Query = "";
            State.Page = 0;
            Search();
        }

        /// <summary>
        /// Each of the three setters runs its own search before DeSelectAll, so one call starts
        /// four searches in total. The current page is left unchanged.
        /// </summary>
        public async void ClearFilters()
        {
            MaleGender = false;
            FemaleGender = false;
            Looping = false;
            State.DeSelectAll();
            Search();
        }

        public async void ClearAllSelectedCategories()
        {
            State.DeSelectAll(SearchState.Filter.Category);
            Search();
        }
        
        public async void ClearAllSelectedSubCategories()
        {
            State.DeSelectAll(SearchState.Filter.SubCategory);
            Search();
        }

        /// <summary>
        /// Takes the 1-based number from the page button's data entry, converts it to 0-based and
        /// searches. It does nothing when no entry is found above the target.
        /// </summary>
        [Button]
        public async void SetPage(GameObject target)
        {
            var page = target.GetComponentInParentPerformance<IDataViewEntry<IntValuable>>()?.Value?.Value;
            if (page == null) return;
            var actualPage = ConvertFrom1IndexTo0Index((int)page);
            SetPageAndSearch(actualPage);
        }

        [Button]
        public async void SetFirstPage()
        {
            SetPageAndSearch(0);
        }

        [Button]
        public async void SetLastPage()
        {
            SetPageAndSearch(State.Pages - 1);
        }

        [Button]
        public async void SetNextPage()
        {
            SetPageAndSearch(State.Page + 1);
        }

        [Button]
        public async void SetPreviousPage()
        {
            SetPageAndSearch(State.Page - 1);
        }

        /// <summary>
        /// Maps the sort order to 0 (not sorted by title), 1 (ascending) or 2 (descending); the
        /// getter returns 0 when there is no state. The setter treats 0 the same as 1 and ignores
        /// values outside 0–2. It updates LastSortingSelection after starting the search.
        /// </summary>
        public int TitleSorting
        {
            get
            {
                switch (State?.Sort)
                {
                    case SearchState.Sorting.TitleAsc:
                        return 1;
                    case SearchState.Sorting.TitleDesc:
                        return 2;
                    default:
                        return 0;
                }
            }
            set
            {
                switch (value)
                {
                    case 0:
                    case 1:
                        State.Sort = SearchState.Sorting.TitleAsc;
                        Search();
                        LastSortingSelection.Enabled = true;
                        LastSortingSelection.FilterName = "title_asc";
                        return;
                    case 2:
                        State.Sort = SearchState.Sorting.TitleDesc;
                        Search();
                        LastSortingSelection.Enabled = true;
                        LastSortingSelection.FilterName = "title_desc";
                        return;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Same 0/1/2 mapping as TitleSorting, applied to price.
        /// </summary>
        public int PriceSorting
        {
            get
            {
                switch (State?.Sort)
                {
                    case SearchState.Sorting.PriceAsc:
                        return 1;
                    case SearchState.Sorting.PriceDesc:
                        return 2;
                    default:
                        return 0;
                }
            }
            set
            {
                switch (value)
                {
                    case 0:
                    case 1:
                        State.Sort = SearchState.Sorting.PriceAsc;
                        Search();
                        LastSortingSelection.Enabled = true;
                        LastSortingSelection.FilterName = "price_asc";
                        return;
                    case 2:
                        State.Sort = SearchState.Sorting.PriceDesc;
                        Search();
                        LastSortingSelection.Enabled = true;
                        LastSortingSelection.FilterName = "price_desc";
                        return;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Same 0/1/2 mapping as TitleSorting, applied to creation date.
        /// </summary>
        public int DateSorting
        {
            get
            {
                switch (State?.Sort)
                {
                    case SearchState.Sorting.CreatedAsc:
                        return 1;
                    case SearchState.Sorting.CreatedDesc:
                        return 2;
                    default:
                        return 0;
                }
            }
            set
            {
                switch (value)
                {
                    case 0:
                    case 1:
                        State.Sort = SearchState.Sorting.CreatedAsc;
                        Search();
                        LastSortingSelection.Enabled = true;
                        LastSortingSelection.FilterName = "date_asc";
                        return;
                    case 2:
                        State.Sort = SearchState.Sorting.CreatedDesc;
                        Search();
                        LastSortingSelection.Enabled = true;
                        LastSortingSelection.FilterName = "date_desc";
                        return;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Leaves exactly this category selected by clearing all category and subcategory
        /// selections first. It neither runs a search nor updates LastCategorySelection.
        /// </summary>
        public void SelectCategory(GameObject suggestion)
        {
            var item = suggestion.GetComponentInParentPerformance<IDataViewEntry<SearchCategory>>()?.Value;
            if (item != null)
            {    
                State.DeSelectAll(SearchState.Filter.Category);
                State.DeSelectAll(SearchState.Filter.SubCategory);
                State.SelectFilter(SearchState.Filter.Category, item.Name);
            }
        }
        
        /// <summary>
        /// The clicked object is checked for each entry kind separately, so more than one branch
        /// can apply. Toggling a category clears subcategories and toggling a subcategory clears
        /// categories, which keeps the two exclusive. Motion tags toggle without clearing anything.
        /// The search runs even when nothing matched.
        /// </summary>
        public void ToggleSelection(GameObject suggestion)
        {
            var item = suggestion.GetComponentInParentPerformance<IDataViewEntry<SearchCategory>>()?.Value;
            if (item != null)
            {    
                State.DeSelectAll(SearchState.Filter.SubCategory);
                if (State.SelectedCategories.IsSelected(item.Name))
                {
                    State.DeSelectFilter(SearchState.Filter.Category, item.Name);
                    LastCategorySelection.Enabled = false;
                }
                else
                {
                    State.SelectFilter(SearchState.Filter.Category, item.Name);
                    LastCategorySelection.Enabled = true;
                }
                // The name is recorded whether the category was selected or deselected.
                LastCategorySelection.FilterName = item.Name;
            }
            
            var subItem = suggestion.GetComponentInParentPerformance<MotionLibrarySubCategoriesPopupEntry>()?.Value;
            if (subItem != null)
            {
                State.DeSelectAll(SearchState.Filter.Category);
                if (State.SelectedSubCategories.IsSelected(subItem.value))
                {
                    State.DeSelectFilter(SearchState.Filter.SubCategory, subItem.value);
                    LastSubCategorySelection.Enabled = false;
                }
                else
                {
                    State.SelectFilter(SearchState.Filter.SubCategory, subItem.value);
                    LastSubCategorySelection.Enabled = true;
                }
                LastSubCategorySelection.FilterName = subItem.value;
            }
            
            var motionItem = suggestion.GetComponentInParentPerformance<MotionLibraryMotionsPopupEntry>()?.Value;
            if (motionItem != null)
            {
                if (State.SelectedTags.IsSelected(motionItem.value))
                {
                    State.DeSelectFilter(SearchState.Filter.Motion, motionItem.value);
                }
                else
                {
                    State.SelectFilter(SearchState.Filter.Motion, motionItem.value);
                }
            }
            
            Search();
        }

        /// <summary>
        /// The UI shows 1-based page numbers while SearchState keeps 0-based pages.
        /// </summary>
        private int ConvertFrom0IndexTo1Index(int value)
        {
            return value + 1;
        }

        private int ConvertFrom1IndexTo0Index(int value)
        {
            return value - 1;
        }

        /// <summary>
        /// Order matters. The LastFilterAction records come first so the filter setters have
        /// somewhere to write. Organizations are then listed through the API before AuthCognito is
        /// called, and the initial search starts last.
        /// </summary>
        public async Task Init()
        {
            LastCategorySelection = new LastFilterAction();
            LastSubCategorySelection = new LastFilterAction();
            LastMaleSelection = new LastFilterAction();
            LastFemaleSelection = new LastFilterAction();
            LastLoopSelection = new LastFilterAction();
            LastSortingSelection = new LastFilterAction();
            
            _organizations.SyncWith(await Api.ListOrganizations());
            
            IMotionLibraryEnvironment productionEnv = new ProductionEnvironment();
            Api.AuthCognito(GenesisUtilities.Session, productionEnv);
            SearchController.InitialSearch();
        }

        /// <summary>
        /// Overrides the number of page buttons until ResetPageDiameter. The bar itself changes
        /// only when it is rebuilt, for example by RefreshPaginationBar or the next search.
        /// </summary>
        public void SetPageDiameter(int diameter)
        {
            _cachedPageDiameter = diameter;
        }
        
        public void ResetPageDiameter()
        {
            _cachedPageDiameter = null;
        }
    }
}
