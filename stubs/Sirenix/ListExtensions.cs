// Stand-in for Odin's collection helpers (Sirenix.Utilities): the one extension the parts call.
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static class ListExtensions
    {
        public static bool IsNullOrEmpty<T>(this IList<T> list)
        {
            return list == null || list.Count == 0;
        }
    }
}
