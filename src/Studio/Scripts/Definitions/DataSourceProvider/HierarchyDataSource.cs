/*
 * Holds hierarchy elements wrapped in RowElementWrapper rows. Adding skips an element only when
 * that very object is already wrapped. Removal and lookup match by ElementUid instead. As a
 * result, two distinct objects sharing one uid can both be added but are removed together.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Valuables;

namespace Studio.Scripts.Definitions.DataSourceProvider
{
    public class HierarchyDataSource : StudioDataSource<RowElementWrapper>
    {
        public void AddAndWrapObjects<T>(IEnumerable<T> elements) where T : IHierarchyElement {
            foreach (var el in elements) {
                AddAndWrap(el);
            }
        }

        public void AddAndWrap<T>(T element) where T : IHierarchyElement
        {
            foreach (var el in this._data) {
                // Reference comparison, not uid or Equals, so only the identical instance counts
                // as a duplicate.
                if ((object)el.Element == (object)element)
                    return;
            }
            Add(new RowElementWrapper(element));
        }

        public void RemoveWrapped<T>(T element) where T : IHierarchyElement {
            // Matches are collected first, then removed, so _data is not changed while it is being
            // enumerated.
            var tempList = new List<RowElementWrapper>();
            foreach (var el in this._data) {
                if (el.Element.ElementUid == element.ElementUid) {
                    tempList.Add(el);
                }
            }
            tempList.ForeachAct(Remove);
        }
        
        public bool ContainsWrapped<T>(T element) where T : IHierarchyElement
        {
            foreach (var el in this._data) {
                if (el.Element.ElementUid == element.ElementUid) {
                    return true;
                }
            }
            return false;
        }
    }
}
