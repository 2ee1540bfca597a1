/*
 * A named filter whose values are keyed by value name. SearchState finds it by comparing Name with
 * keys such as categories or basic_motions.
 */
using System.Collections.Generic;

namespace Jalvorix.MotionLibrary
{
    internal class SearchFilter : IModel
    {
        public string Name { get; set; }
        public Dictionary<string, SearchFilterValue> Values { get; set; }

        public SearchFilter(string name)
        {
            Name = name;
            Values = new Dictionary<string, SearchFilterValue>();
        }
    }
}
