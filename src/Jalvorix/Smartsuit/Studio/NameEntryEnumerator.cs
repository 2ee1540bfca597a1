/*
 * Sorts entries in natural order by the name derived from each entry path, so embedded numbers
 * compare by value. Enumeration splits each name into alternating runs of digits and non-digits,
 * sorts the whole list, then yields the original entries. Length and the indexer each run a full
 * enumeration of a fresh instance on every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class NameEntryEnumerator<T> : IEnumerable<T>
    {
        private IEnumerable<T> original;
        protected abstract string GetEntryPath(T param);
        string numbers = "0123456789";

        public NameEntryEnumerator(IEnumerable<T> original)
        {
            this.original = original;
        }

        public int Length
        {
            get
            {
                // Creates a new instance of the runtime subclass through a constructor that takes
                // the source sequence. A subclass without such a constructor makes this throw, and
                // the indexer below depends on the same constructor.
                var c = (NameEntryEnumerator<T>) System.Activator.CreateInstance(this.GetType(), this.original);
                int val = 0;
                foreach (var o in c)
                {
                    val++;
                }

                return val;
            }
        }

        public T this[int index]
        {
            get
            {
                // Every access re-sorts the whole source, so looping over indices costs a full
                // sort per item. An index past the end throws UnityException.
                var c = (NameEntryEnumerator<T>) Activator.CreateInstance(this.GetType(), this.original);
                int val = 0;
                foreach (var o in c)
                {
                    if (val == index)
                        return o;
                    val++;
                }

                throw new UnityException("IndexOutOfRangeException, can't find entry with the specific index.");
            }
        }

        private struct NameElementInfo
        {
            public bool isNumber;
            public string value;
            public int startIndex;
            public int endIndex;

            public int NumericalValue
            {
                get
                {
                    if (!isNumber) return 0;
                    return int.Parse(value);
                }
            }
        }

        private struct NameInfo
        {
            public T original;
            public string pure;
            public List<NameElementInfo> elements;
        }


        public IEnumerator<T> GetEnumerator()
        {
            List<NameInfo> list = new List<NameInfo>();

            foreach (var fileinfo in original)
            {
                list.Add(BreakDownName(fileinfo));
            }

            // Elements are compared pairwise from the left: two digit runs compare by numeric
            // value, and any other pair uses string CompareTo, which is culture-sensitive. If all
            // shared elements tie, the name with fewer elements comes first. For example, "take2"
            // splits into "take", "2" and "take10" into "take", "10", so take2 sorts before
            // take10.
            list.Sort((NameInfo c1, NameInfo c2) =>
            {
                for (int i = 0; i < Mathf.Min(c1.elements.Count, c2.elements.Count); i++)
                {
                    int compare = 0;
                    if (c1.elements[i].isNumber && c2.elements[i].isNumber)
                    {
                        compare = CompareDigits(c1.elements[i].value, c2.elements[i].value);
                    }
                    else
                    {
                        compare = c1.elements[i].value.CompareTo(c2.elements[i].value);
                    }

                    if (compare != 0) return compare;
                }

                return c1.elements.Count.CompareTo(c2.elements.Count);
            });

            foreach (var l in list)
            {
                yield return l.original;
            }
        }

        NameInfo BreakDownName(T fileinfo)
        {
            NameInfo info = new NameInfo();

            info.original = fileinfo;
            info.pure = CrossPlatform.Purename(GetEntryPath(fileinfo));
            info.elements = new List<NameElementInfo>();


            int index = 0;
            // An empty name yields no elements and therefore sorts before any non-empty name.
            while (index < info.pure.Length)
            {
                // Each element ends at the last character of its run, so the next element starts
                // at the first character of the opposite kind. For example, "rec12b" gives "rec",
                // "12", "b".
                NameElementInfo element = GetElement(info, index);
                info.elements.Add(element);
                index = element.endIndex + 1;
            }

            return info;
        }

        NameElementInfo GetElement(NameInfo info, int startIndex)
        {
            NameElementInfo elem = new NameElementInfo();
            elem.startIndex = startIndex;
            elem.isNumber = numbers.IndexOf(info.pure[startIndex]) >= 0;
            elem.endIndex = -1;
            for (int i = startIndex; i < info.pure.Length; i++)
            {
                if (elem.isNumber)
                {
                    if (numbers.IndexOf(info.pure[i]) < 0)
                    {
                        break;
                    }

                    elem.value += info.pure[i].ToString();
                    elem.endIndex = i;
                }
                else
                {
                    if (numbers.IndexOf(info.pure[i]) != -1)
                    {
                        break;
                    }

                    elem.value += info.pure[i].ToString();
                    elem.endIndex = i;
                }
            }

            if (elem.endIndex == -1) elem.endIndex = info.pure.Length - 1;
            return elem;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static int CompareDigits(string a, string b)
        {
            // Leading zeros are dropped, so "007" equals "7". A longer remaining run is the larger
            // number, and runs of equal length compare digit by digit. For example, "9" versus
            // "10": length 1 is less than 2, so 9 comes first. Runs of any length work because no
            // integer parse is done.
            a = a.TrimStart('0');
            b = b.TrimStart('0');
            if (a.Length != b.Length) return a.Length.CompareTo(b.Length);
            return string.CompareOrdinal(a, b);
        }
    }
}
