/*
 * Defines a ScriptableObject variable asset that holds SearchParameters, a serializable reference
 * type for that asset, and SearchParameters itself. SearchParameters is a set of search fields,
 * each exposed through a plain get/set property: query, hits per page, page, facets, filters,
 * sort, and gender and looping flags. The fields carry Odin's ReadOnly attribute, so the inspector
 * shows them but they are changed only through the properties from code.
 */
using System;
using System.Collections.Generic;
using Jalvorix.MotionLibrary;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.Functions
{
    [CreateAssetMenu(
        order = 100,
        fileName = "SearchParameters.asset",
        menuName = "Studio/Motion Library/Search parameters")]
    public class SearchParametersVariable : Variable<SearchParameters>
    {
    }
    
    [Serializable]
    public class SearchParametersReference : VariableReference<SearchParameters, SearchParametersVariable>
    {
    }

    [Serializable]
    public class SearchParameters
    {
        /// <summary>
        /// MotionLibrarySearchFunctions sends this text to the search and treats null or empty as
        /// no search string.
        /// </summary>
        [ReadOnly, SerializeField] private string query;
        [ReadOnly, SerializeField] private int hitsPerPage;
        [ReadOnly, SerializeField] private int page;
        [ReadOnly, SerializeField] private List<string> facets;
        [ReadOnly, SerializeField] private int maxValuesPerFacet;
        [ReadOnly, SerializeField] private string filters;
        /// <summary>
        /// Its Sort property is internal, so unlike the other properties it can only be set from
        /// within this assembly.
        /// </summary>
        [ReadOnly, SerializeField] private SearchState.Sorting sort;
        [ReadOnly, SerializeField] private bool male;
        [ReadOnly, SerializeField] private bool female;
        [ReadOnly, SerializeField] private bool loop;

        public string Query
        {
            get => query;
            set => query = value;
        }

        public int HitsPerPage
        {
            get => hitsPerPage;
            set => hitsPerPage = value;
        }

        public int Page
        {
            get => page;
            set => page = value;
        }

        public List<string> Facets
        {
            get => facets;
            set => facets = value;
        }

        public int MaxValuesPerFacet
        {
            get => maxValuesPerFacet;
            set => maxValuesPerFacet = value;
        }

        public string Filters
        {
            get => filters;
            set => filters = value;
        }

        internal SearchState.Sorting Sort
        {
            get => sort;
            set => sort = value;
        }

        public bool Male
        {
            get => male;
            set => male = value;
        }

        public bool Female
        {
            get => female;
            set => female = value;
        }

        public bool Loop
        {
            get => loop;
            set => loop = value;
        }
    }
}
