/*
 * Central search model covering the filters for the current results, the category list, query
 * text, sorting, paging, and per-filter lists of suggested and selected values. Selection calls
 * flip Selected flags on SearchFilterValue entries in Filters. RefreshTags then rebuilds the
 * suggestion and selection data sources from those flags, and events tell listeners what changed.
 * Sort and Page setters fire QueryChanged, while ResetPage fires only PageReset, so changing a
 * selection resets paging without itself requesting a query. FilterKey maps enum members to filter
 * names, and every dictionary here is keyed by those names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using UnityEngine;

namespace Jalvorix.MotionLibrary
{
    internal class SearchState : IModel
    {
        internal enum Sorting {None, CreatedAsc, CreatedDesc, TitleAsc, TitleDesc, PriceAsc, PriceDesc}

        public enum Filter { Category, SubCategory, Motion, Gender, Looping, Organization }

        /// <summary>
        /// Both maps are keyed by FilterKey strings. When RefreshTags finds a stored data source
        /// that tests true, it clears and refills it in place, so a reference taken earlier through
        /// SuggestedTags or SelectedCategories sees the new content.
        /// </summary>
        private Dictionary<string, MotionLibrarySearchFilterValueDataSource> suggestions;
        private Dictionary<string, MotionLibrarySearchFilterValueDataSource> selections;
        /// <summary>
        /// Filled by RefreshCategoryColors: each name maps to one colour for every category that
        /// is, or owns, that name.
        /// </summary>
        private Dictionary<string, Color[]> categoryColors;

        public Action QueryChanged;
        public Action PageReset;
        public Action TagsRefreshed;
        public Action<Filter> SelectionChanged;

        public bool Initializing { get; set; }
        public bool Ready { get; set; }

        public string Query { get; set; }

        private SearchState.Sorting sort;
        public Sorting Sort
        {
            get
            {
                return sort;
            }

            set
            {
                // Resets the page before raising QueryChanged, so listeners see page 0 with the
                // new order. Assigning the same sort still fires both events.
                sort = value;
                ResetPage();
                QueryChanged?.Invoke();
            }
        }

        public List<SearchFilter> Filters { get; set; }
        public MotionLibrarySearchCategoryDataSource Categories { get; set; }

        public StudioStringData Motions { get; set; }

        public MotionLibrarySearchFilterValueDataSource SuggestedTags => GetSuggestions(Filter.Motion);
        public MotionLibrarySearchFilterValueDataSource SuggestedCategories => GetSuggestions(Filter.Category);
        public MotionLibrarySearchFilterValueDataSource SuggestedSubCategories => GetSuggestions(Filter.SubCategory);

        public MotionLibrarySearchFilterValueDataSource SelectedTags => GetSelections(Filter.Motion);
        public MotionLibrarySearchFilterValueDataSource SelectedCategories => GetSelections(Filter.Category);
        public MotionLibrarySearchFilterValueDataSource SelectedSubCategories => GetSelections(Filter.SubCategory);
        public MotionLibrarySearchFilterValueDataSource SelectedGenders => GetSelections(Filter.Gender);
        public MotionLibrarySearchFilterValueDataSource SelectedLooping => GetSelections(Filter.Looping);

        private MotionLibrarySearchFilterValueDataSource GetSuggestions(Filter filter)
        {
            // Creates an empty data source for a key on first use, so the suggestion properties
            // never return null, even before RefreshTags has run.
            var key = FilterKey(filter);

            if (suggestions == null)
                suggestions = new();

            if (!suggestions.ContainsKey(key))
                suggestions.Add(key, new MotionLibrarySearchFilterValueDataSource());

            return suggestions[key];
        }
        private MotionLibrarySearchFilterValueDataSource GetSelections(Filter filter)
        {
            var key = FilterKey(filter);

            if (selections == null)
                selections = new();

            if (!selections.ContainsKey(key))
                selections.Add(key, new MotionLibrarySearchFilterValueDataSource());

            return selections[key];
        }

        /// <summary>
        /// Decides whether Category or SubCategory narrows the other in RefreshTags. At Motion
        /// neither narrows the other, and DeSelectAll resets it to Motion.
        /// </summary>
        public Filter BaseFilter = Filter.Motion;

        public bool FilterConjunction { get; set; } = true;
        public bool TagFilterEnabled { get; set; }
        public bool TitleFilterEnabled { get; set; }
        public bool PublisherFilterEnabled { get; set; }
        public bool FilterValueConjunction { get; set; } = false;

        public bool NewResults { get; set; } = false;

        public bool Searching { get; set; }

        public int HitsPerPage { get; set; } = 12;

        private int page;
        public int Page
        {
            get
            {
                return page;
            }
            set
            {
                // Unlike ResetPage, assigning Page raises QueryChanged, even for the same value.
                page = value;
                QueryChanged?.Invoke();
            }
        }
        public int Pages { get; set; }

        public int Hits { get; set; }

        public bool SearchFieldExpanded { get; set; }
        public bool SearchFieldExecuted { get; set; }

        public SearchState()
        {
            Initializing = false;
            Ready = false;
            // Assigned to the field, so construction fires no QueryChanged or PageReset.
            sort = Sorting.CreatedDesc;
            Filters = new List<SearchFilter>();
            Categories = new MotionLibrarySearchCategoryDataSource();
            Motions = new StudioStringData();
            selections = new Dictionary<string, MotionLibrarySearchFilterValueDataSource>();
            suggestions = new Dictionary<string, MotionLibrarySearchFilterValueDataSource>();
            categoryColors = new Dictionary<string, Color[]>();
        }

        public void ResetPage()
        {
            // Writes the field directly, so only PageReset is raised, not QueryChanged.
            page = 0;
            PageReset?.Invoke();
        }

        public void RefreshTags()
        {
            // Caps each suggestion list: with 300 unselected values that have hits, only the 200
            // with the most hits are kept.
            int maxNumberOfTags = 200;

            // Only members with a matching SearchFilter are processed. Category is processed
            // before SubCategory in this loop. SubCategory suggestions that call
            // IsSelected(Category) therefore read selections rebuilt earlier in this same pass.
            // Category suggestions read SubCategory selections from the previous refresh.
            foreach (Filter filter in Enum.GetValues(typeof(Filter)))
            {
                string key = FilterKey(filter);
                SearchFilter searchFilter = Filters?.FirstOrDefault(x => x.Name == key);

                if (searchFilter != null)
                {
                    if (ShowSuggestions(filter))
                    {
                        if (!suggestions.ContainsKey(key) || !suggestions[key])
                            suggestions[key] = new MotionLibrarySearchFilterValueDataSource();

                        suggestions[key].Clear();
                        // Only unselected values with at least one hit can be suggested; a value
                        // with Hits 0 never appears.
                        var hits = searchFilter?.Values?.Where(t => !t.Value.Selected && t.Value.Hits > 0);
                        if (hits != null)
                        {
                            HashSet<string> includedList = new();
                            if (filter == Filter.Category || filter == Filter.SubCategory)
                            {
                                // With BaseFilter Category, only sub-categories of selected
                                // categories are offered; otherwise every sub-category of every
                                // known category is offered.
                                if (filter == Filter.SubCategory)
                                {
                                    foreach (var x in Categories)
                                    {
                                        if (BaseFilter == Filter.Category)
                                        {
                                            if (IsSelected(Filter.Category, x.Name))
                                            {
                                                foreach (string subCategory in x.SubCategories)
                                                    includedList.Add(subCategory);
                                            }
                                        }
                                        else
                                        {
                                            foreach (string subCategory in x.SubCategories)
                                                includedList.Add(subCategory);
                                        }
                                    }
                                }
                                else if(filter == Filter.Category)
                                {
                                    foreach (var x in Categories)
                                    {
                                        // With BaseFilter SubCategory, a category is offered only
                                        // if at least one of its sub-categories is selected;
                                        // otherwise all known categories are offered. Names
                                        // outside Categories are dropped in either case.
                                        if(BaseFilter == Filter.SubCategory)
                                        {
                                            foreach (var subCategory in x.SubCategories)
                                            {
                                                if (IsSelected(Filter.SubCategory, subCategory))
                                                {
                                                    includedList.Add(x.Name);
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                            includedList.Add(x.Name);
                                    }
                                }

                                hits = hits?.Where(t => includedList.Contains(t.Value.Name));
                            }
                            // Sorted by hit count, highest first: hits 5, 9 and 2 give the order
                            // 9, 5, 2.
                            hits = hits.OrderByDescending(t => t.Value.Hits);
                            for (int i = 0; i < Math.Min(maxNumberOfTags, hits.Count()); i++)
                            {
                                suggestions[key].Add(hits.ElementAt(i).Value);
                            }
                        }
                    }

                    // Selections are rebuilt for every filter that exists, including Gender,
                    // Looping and Organization, with no cap and no hit requirement.
                    if (!selections.ContainsKey(key) || !selections[key])
                        selections[key] = new MotionLibrarySearchFilterValueDataSource();

                    selections[key].Clear();
                    var tempSelections = searchFilter?.Values?.Where(t => t.Value.Selected);
                    if (tempSelections != null)
                    {
                        for (int i = 0; i < tempSelections.Count(); i++)
                        {
                            selections[key].Add(tempSelections.ElementAt(i).Value);
                        }
                    }
                }
            }
            // Raised once per call, after every list has been rebuilt.
            TagsRefreshed?.Invoke();
        }

        public void DeSelectAll()
        {
            // Clears only the Category, Motion and SubCategory selections; Gender, Looping and
            // Organization values stay selected. Tags are refreshed before the SelectionChanged
            // events so handlers read the new lists.
            BaseFilter = Filter.Motion;
            foreach (var value in new[] { Filter.Category, Filter.Motion, Filter.SubCategory })
            {
                string key = FilterKey(value);
                DeSelectAllForFilterKey(key);
            }
            RefreshTags();
            SelectionChanged?.Invoke(Filter.Category);
            SelectionChanged?.Invoke(Filter.SubCategory);
            SelectionChanged?.Invoke(Filter.Motion);
            ResetPage();
        }

        public void DeSelectAll(Filter type)
        {
            string key = FilterKey(type);
            // Unlike the overload without parameters, this leaves BaseFilter unchanged.
            DeSelectAllForFilterKey(key);

            RefreshTags();
            SelectionChanged?.Invoke(type);
            ResetPage();
        }

        private void DeSelectAllForFilterKey(string key)
        {
            // A null Filters list and a missing filter are both skipped.
            SearchFilter searchFilter = Filters?.FirstOrDefault(x => x.Name == key);
            if (searchFilter != null)
            {
                foreach (var value in searchFilter.Values)
                {
                    value.Value.Selected = false;
                }
            }
        }

        public void DeselectOrganizations()
        {

            // Removes the whole organization filter object, and only the first one found.
            SearchFilter filter = Filters.FirstOrDefault(f => f.Name == "organization");
            if (filter != null)
                Filters.Remove(filter);

        }

        public void SelectOrganization(string organizationId)
        {
            // Appends a new filter that holds just this ID, already selected. An existing
            // organization filter is neither searched for nor replaced, and no events are raised
            // or tags refreshed.
            var searchFilter = new SearchFilter("organization");
            var filterValue = new SearchFilterValue(organizationId);
            filterValue.Selected= true;
            searchFilter.Values.Add(organizationId, filterValue);
            Filters.Add(searchFilter);
        }

        public void DeSelectFilter(Filter type, string name, bool blockSelectionChangedEvent = false, bool blockRefreshTagsEvent = false)
        {
            // Forwards to SelectFilter with deSelect true, so tags are refreshed and the page is
            // reset on every call.
            SelectFilter(type, name, true, blockSelectionChangedEvent);
        }

        public void SelectFilter(Filter type, string name, bool deSelect = false, bool blockSelectionChangedEvent = false, bool blockRefreshTagsEvent = false)
        {
            string key = FilterKey(type);

            SearchFilter searchFilter = Filters?.FirstOrDefault(x => x.Name == key);

            // A name present in the filter has its flag set. A missing name is added only for
            // SubCategory. For any other type the call changes no flag but still refreshes, raises
            // events and resets the page.
            if(searchFilter?.Values.ContainsKey(name) == true)
                searchFilter.Values[name].Selected = !deSelect;
            else if (type == Filter.SubCategory && searchFilter is not null)  // This is probably needed when selecting a category from the category view.
            {
                searchFilter.Values.Add(name, new SearchFilterValue(name));
                searchFilter.Values[name].Selected = !deSelect;
            }
            if (!blockRefreshTagsEvent)
                RefreshTags();
            if (!blockSelectionChangedEvent)
                SelectionChanged?.Invoke(type);
            ResetPage();
        }

        public bool IsSelected(Filter type, string name)
        {
            // Reads the selection lists from the last RefreshTags rather than Filters, so a flag
            // changed without a refresh is not seen. Names compare case-insensitively, so "Walk"
            // matches "walk". Gender, Looping and Organization always return false.
            if (type == Filter.Category)
            {
                foreach (var tag in SelectedCategories)
                {
                    if (tag.Name.ToLower() == name.ToLower())
                        return true;
                }
            }
            else if (type == Filter.SubCategory)
            {
                foreach (var tag in SelectedSubCategories)
                {
                    if (tag.Name.ToLower() == name.ToLower())
                        return true;
                }
            }
            else if (type == Filter.Motion)
            {
                foreach (var tag in SelectedTags)
                {
                    if (tag.Name.ToLower() == name.ToLower())
                        return true;
                }
            }
            return false;
        }

        private static string FilterKey(Filter type)
        {
            // Maps each member to the SearchFilter name it is stored under; an unmapped value
            // gives an empty key.
            switch (type)
            {
                case Filter.Category:
                    return "categories";
                case Filter.Motion:
                    return "basic_motions";
                case Filter.SubCategory:
                    return "sub_categories";
                case Filter.Gender:
                    return "actor_gender";
                case Filter.Looping:
                    return "is_looping";
                case Filter.Organization:
                    return "organization";
                default:
                    return "";
            }
        }
        private bool ShowSuggestions(Filter type)
        {
            // Only these three types get suggestion lists; the others get selections only.
            switch (type)
            {
                case Filter.Category:
                case Filter.Motion:
                case Filter.SubCategory:
                    return true;
                default:
                    return false;
            }
        }

        public void RefreshCategoryColors()
        {
            Dictionary<string, List<Color>> colorDictionary = new();
            foreach (var category in Categories)
            {
                // A category's own name gets a new single-colour list, replacing any list built
                // earlier under that name. A sub-category shared by several categories collects
                // one colour from each, in Categories order. For example, Run under a red and a
                // blue category maps to red then blue.
                colorDictionary[category.Name] = new() { category.Color };
                foreach (var subCategory in category.SubCategories)
                {
                    if (!colorDictionary.ContainsKey(subCategory))
                        colorDictionary[subCategory] = new() { category.Color };
                    else
                        colorDictionary[subCategory].Add(category.Color);
                }
            }

            // Cleared and refilled, so names that have left Categories lose their colours.
            categoryColors.Clear();
            foreach (var entry in colorDictionary)
            {
                categoryColors[entry.Key] = entry.Value.ToArray();
            }
        }

        public void RefreshCategoryValues()
        {
            var key = FilterKey(Filter.SubCategory);
            // The null check below covers both a null Filters list and a missing filter.
            SearchFilter filter = Filters?.FirstOrDefault(x => x.Name == key);
            // Leaves the categories untouched when the sub_categories filter is missing or empty,
            // since pruning against no keys would empty every list.
            if (filter is null || filter.Values.Count() == 0)
            {
                MLDebug.LogError("Filters not ready in RefreshCategoryValues()");
                return;
            }

            MLDebug.LogWarning($"Sub categories in assets: {filter.Values.Keys.Count}");

            foreach (SearchCategory cat in Categories)
            {
                // Drops sub-category names with no exact key in the filter, changing the
                // SearchCategory objects in Categories in place.
                cat.SubCategories.RemoveAll(x => !filter.Values.Keys.Contains(x));
            }
        }

        public Color[] CategoryColors(string category, Color defaultColor)
        {
            if (categoryColors.ContainsKey(category))
                return categoryColors[category];

            // An unknown name gets a new one-element array holding defaultColor.
            return new Color[] { defaultColor };
        }
    }
}
