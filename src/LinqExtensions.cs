/*
 * Extension methods that mirror LINQ operators and run each call inside Performance.Measure under
 * its own label, so time spent in these queries can be measured. Most iterate by hand and return a
 * finished List, array or scalar, so filtering and projection happen during the call rather than
 * on later enumeration. The Slow variants delegate to System.Linq; DistinctSlow, OrderBySlow and
 * ReverseSlow hand back lazy LINQ queries, so most of their work happens when the caller
 * enumerates, outside the measured lambda. ToListSlow, ToArraySlow and MaxSlow consume the whole
 * source inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using Performance = Studio.Scripts.Definitions.Performance.Performance;

public static class LinqExtensions
{
    /// <summary>
    /// One pass that runs action on each element passing condition, all within a single measured
    /// span.
    /// </summary>
    public static void WhereAndAct<T>(this IEnumerable<T> enumerable, Func<T, bool> condition,
        Action<T> action)
    {
        Performance.Measure("linqextensions.whereandact",
            () =>
            {
                foreach (var entry in enumerable)
                {
                    if (condition(entry))
                    {
                        action(entry);
                    }
                }
            });
    }

    /// <summary>
    /// Zero-based position of the first match, or -1 when none matches; for [4,7,9] with x &gt; 5
    /// it returns 1 and never evaluates 9.
    /// </summary>
    public static int IndexOf<T>(this IEnumerable<T> enumerable, Func<T, bool> condition)
    {
        return Performance.Measure("linqextensions.IndexOf",
            () =>
            {
                var index = 0;
                foreach (var entry in enumerable)
                {
                    if (condition(entry))
                    {
                        return index;
                    }

                    index++;
                }

                return -1;
            });
    }

    /// <summary>
    /// Concatenation, not set union: duplicates stay and order is this list then other, so [1,2]
    /// with [2,3] gives [1,2,2,3]. The result is a new fixed-size array returned as IList.
    /// </summary>
    public static IList<T> Union<T>(this IList<T> enumerable, IList<T> other)
    {
        return Performance.Measure("linqextensions.union",
            () =>
            {
                T[] result = new T[enumerable.Count + other.Count];
                for (int i = 0; i < enumerable.Count; ++i)
                {
                    result[i] = enumerable[i];
                }

                for (int i = 0; i < other.Count; ++i)
                {
                    result[enumerable.Count + i] = other[i];
                }

                return result;
            });
    }

    /// <summary>
    /// Projects into a new List at call time, so the selector runs exactly once per element here,
    /// not on each later enumeration.
    /// </summary>
    public static IEnumerable<H> Select<T, H>(this IEnumerable<T> enumerable, Func<T, H> condition)
    {
        return Performance.Measure("linqextensions.select",
            () =>
            {
                List<H> list = new List<H>();
                foreach (var entry in enumerable)
                {
                    list.Add(condition(entry));
                }

                return list;
            });
    }

    /// <summary>
    /// Filters into a new List that keeps source order; the condition is evaluated during this
    /// call.
    /// </summary>
    public static IEnumerable<T> Where<T>(this IEnumerable<T> enumerable, Func<T, bool> condition)
    {
        return Performance.Measure("linqextensions.where",
            () =>
            {
                List<T> list = new List<T>();
                foreach (var entry in enumerable)
                {
                    if (!condition(entry))
                    {
                        continue;
                    }

                    list.Add(entry);
                }

                return list;
            });
    }

    /// <summary>
    /// Returns the lazy Enumerable.Distinct query, so duplicates are removed only as the caller
    /// enumerates.
    /// </summary>
    public static IEnumerable<T> DistinctSlow<T>(this IEnumerable<T> enumerable)
    {
        return Performance.Measure("linqextensions.distinctslow",
            () =>
            {
                return enumerable.Distinct();
            });
    }

    /// <summary>
    /// Uses Enumerable.Max with the selector; for a non-nullable value result it throws on an empty
    /// sequence.
    /// </summary>
    public static H MaxSlow<T, H>(this IEnumerable<T> enumerable, Func<T, H> condition)
    {
        return Performance.Measure("linqextensions.maxslow",
            () =>
            {
                return enumerable.Max(condition);
            });
    }

    public static void ForeachAct<T>(this IEnumerable<T> enumerable, Action<T> action)
    {
        Performance.Measure("linqextensions.ForeachAct",
            () =>
            {
                foreach (var entry in enumerable)
                {
                    action(entry);
                }
            });
    }

    /// <summary>
    /// Accumulates in a long starting at 0, so an empty sequence sums to 0.
    /// </summary>
    public static long Sum<T>(this IEnumerable<T> enumerable, Func<T, long> condition)
    {
        return Performance.Measure("linqextensions.Sum",
            () =>
            {
                long counter = 0L;
                foreach (var entry in enumerable)
                {
                    counter += condition(entry);
                }

                return counter;
            });
    }

    /// <summary>
    /// Accumulates in a float, so the total carries float precision; an empty sequence gives 0.
    /// </summary>
    public static float Sum<T>(this IEnumerable<T> enumerable, Func<T, float> condition)
    {
        return Performance.Measure("linqextensions.Sum",
            () =>
            {
                float counter = 0f;
                foreach (var entry in enumerable)
                {
                    counter += condition(entry);
                }

                return counter;
            });
    }

    public static long Max<T>(this IEnumerable<T> enumerable, Func<T, long> condition)
    {
        return Performance.Measure("linqextensions.maxlong",
            () =>
            {
                long current = 0L;

                foreach (var entry in enumerable)
                {
                    long val = condition(entry);
                    if (val > current)
                    {
                        current = val;
                    }
                }

                return current;
            });
    }

    public static float Max<T>(this IEnumerable<T> enumerable, Func<T, float> condition)
    {
        return Performance.Measure("linqextensions.maxlong",
            () =>
            {
                float current = 0f;

                foreach (var entry in enumerable)
                {
                    float val = condition(entry);
                    if (val > current)
                    {
                        current = val;
                    }
                }

                return current;
            });
    }

    /// <summary>
    /// Integer mean by truncating long division: values 1, 2, 2 give 5 / 3 = 1. An empty sequence
    /// returns 0 instead of dividing by zero.
    /// </summary>
    public static long Average<T>(this IEnumerable<T> enumerable, Func<T, long> condition)
    {
        return Performance.Measure("linqextensions.averagelong",
            () =>
            {
                long sum = 0L;
                int length = 0;
                foreach (var entry in enumerable)
                {
                    sum += condition(entry);
                    length++;
                }

                return length == 0 ? 0L : sum / length;
            });
    }

    /// <summary>
    /// The first flag seeds current with the first value, so [5, -2, 3] yields 5, then -2, and
    /// returns -2; an empty sequence returns 0.
    /// </summary>
    public static long Min<T>(this IEnumerable<T> enumerable, Func<T, long> condition)
    {
        return Performance.Measure("linqextensions.minlong",
            () =>
            {
                long current = 0L;
                bool first = true;

                foreach (var entry in enumerable)
                {
                    long val = condition(entry);
                    if (first || val < current)
                    {
                        current = val;
                        first = false;
                    }
                }

                return current;
            });
    }

    /// <summary>
    /// First element meeting condition, otherwise default(T), which is null for reference types and
    /// 0 for numbers.
    /// </summary>
    public static T FirstOrDefault<T>(this IEnumerable<T> enumerable, Func<T, bool> condition)
    {
        return Performance.Measure("linqextensions.firstordefaultcondition",
            () =>
            {
                foreach (var entry in enumerable)
                {
                    if (condition(entry))
                    {
                        return entry;
                    }
                }

                return default;
            });
    }

    /// <summary>
    /// Returns from inside the loop, so at most one element is read from the source.
    /// </summary>
    public static T FirstOrDefault<T>(this IEnumerable<T> enumerable)
    {
        return Performance.Measure("linqextensions.firstordefault",
            () =>
            {
                foreach (var entry in enumerable)
                {
                    return entry;
                }

                return default;
            });
    }

    /// <summary>
    /// Visits every element and counts those for which condition is true.
    /// </summary>
    public static int Count<T>(this IEnumerable<T> enumerable, Func<T, bool> condition)
    {
        return Performance.Measure("linqextensions.countcondition",
            () =>
            {
                var count = 0;
                foreach (var entry in enumerable)
                {
                    if (condition(entry))
                    {
                        count++;
                    }
                }

                return count;
            });
    }

    /// <summary>
    /// Always enumerates the whole source, even when it is a collection that already knows its
    /// size, so the cost is linear.
    /// </summary>
    public static int Count<T>(this IEnumerable<T> enumerable)
    {
        return Performance.Measure("linqextensions.count",
            () =>
            {
                var count = 0;
                foreach (var entry in enumerable)
                {
                    count++;
                }

                return count;
            });
    }

    /// <summary>
    /// Static object.Equals treats two nulls as equal and defers to the element's Equals otherwise;
    /// stops at the first hit.
    /// </summary>
    public static bool Contains<T>(this IEnumerable<T> enumerable, T item)
    {
        return Performance.Measure("linqextensions.contains",
            () =>
            {
                foreach (var entry in enumerable)
                {
                    if (Equals(entry, item))
                    {
                        return true;
                    }
                }

                return false;
            });
    }


    /// <summary>
    /// Returns the lazy Enumerable.OrderBy query, a stable sort run when the caller enumerates.
    /// </summary>
    public static IEnumerable<T> OrderBySlow<T, H>(this IEnumerable<T> enumerable, Func<T, H> condition)
    {
        return Performance.Measure("linqextensions.orderbyslow",
            () =>
            {
                return enumerable.OrderBy(condition);
            });
    }

    /// <summary>
    /// Copies every element into a new List inside the measured span.
    /// </summary>
    public static List<T> ToListSlow<T>(this IEnumerable<T> enumerable)
    {
        return Performance.Measure("linqextensions.tolistslow",
            () =>
            {
                return enumerable.ToList();
            });
    }

    /// <summary>
    /// Copies every element into a new array inside the measured span.
    /// </summary>
    public static T[] ToArraySlow<T>(this IEnumerable<T> enumerable)
    {
        return Performance.Measure("linqextensions.toarrayslow",
            () =>
            {
                return enumerable.ToArray();
            });
    }

    /// <summary>
    /// An empty source throws UnityException with a fixed message instead of LINQ's
    /// InvalidOperationException.
    /// </summary>
    public static T First<T>(this IEnumerable<T> enumerable)
    {
        return Performance.Measure("linqextensions.first",
            () =>
            {
                foreach (var entry in enumerable)
                {
                    return entry;
                }

                throw new UnityException("First requires at least one item");
            });
    }

    /// <summary>
    /// Stops at the first failing element; an empty source returns true.
    /// </summary>
    public static bool All<T>(this IEnumerable<T> enumerable, Func<T, bool> condition)
    {
        return Performance.Measure("linqextensions.all",
            () =>
            {
                foreach (var entry in enumerable)
                {
                    if (!condition(entry))
                    {
                        return false;
                    }
                }

                return true;
            });
    }

    /// <summary>
    /// Stops at the first matching element; an empty source returns false.
    /// </summary>
    public static bool Any<T>(this IEnumerable<T> enumerable, Func<T, bool> condition)
    {
        return Performance.Measure("linqextensions.any",
            () =>
            {
                foreach (var entry in enumerable)
                {
                    if (condition(entry))
                    {
                        return true;
                    }
                }

                return false;
            });
    }

    /// <summary>
    /// Reads the final slot by index without Performance.Measure; an empty list gives index -1 and
    /// the indexer throws.
    /// </summary>
    public static T Last<T>(this IReadOnlyList<T> enumerable)
    {
        return enumerable[enumerable.Count - 1];
    }


    /// <summary>
    /// Goes through Enumerable.Last over the string's characters, which throws on an empty string.
    /// </summary>
    public static char LastChar(this string enumerable)
    {
        return Performance.Measure("linqextensions.lastchar",
            () =>
            {
                return enumerable.Last();
            });
    }

    /// <summary>
    /// Returns the lazy Enumerable.Reverse query, which buffers the source once the caller starts
    /// enumerating.
    /// </summary>
    public static IEnumerable<T> ReverseSlow<T>(this IEnumerable<T> enumerable)
    {
        return Performance.Measure("linqextensions.reverseslow",
            () =>
            {
                return enumerable.Reverse();
            });
    }
}
