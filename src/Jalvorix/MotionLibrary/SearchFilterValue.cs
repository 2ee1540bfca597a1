/*
 * One value inside a SearchFilter: its name, whether it is selected, and its hit count. These are
 * serialized for inspection and exposed by name through AsValue.
 */
using System;
using Jalvorix.Smartsuit;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Jalvorix.MotionLibrary
{
    [Serializable]
    internal class SearchFilterValue : IModel, IValuable
    {
        [SerializeField][ReadOnly] private string _name;
        [SerializeField][ReadOnly] private bool _selected;
        [SerializeField][ReadOnly] private int _hits;
        public string Name { get => _name; set => _name = value; }
        public bool Selected { get => _selected; set => _selected = value; }
        public int Hits { get => _hits; set => _hits = value; }

        /// <summary>
        /// Starts unselected with zero hits, so RefreshTags neither suggests it nor lists it as
        /// selected until those fields change.
        /// </summary>
        public SearchFilterValue(string name)
        {
            Name = name;
            Selected = false;
            Hits = 0;
        }
        public string AsValue() => Name;
    }
}
