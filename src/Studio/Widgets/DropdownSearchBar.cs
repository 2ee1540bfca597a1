/*
 * Keeps a list of registered dropdown items and shows or hides them by search text. A null or
 * empty query shows every item; otherwise only items whose lowercased Query contains the
 * lowercased query stay active.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Studio.Widgets
{
	public class DropdownSearchBar : MonoBehaviour
	{
		// Public Methods

		public void Register( DropdownSearchItem item ) {

			_items.Add( item );
		}

		public void Unregister( DropdownSearchItem item ) {

			_items.Remove( item );
		}

		public void Search( string query ) {

            if (string.IsNullOrEmpty(query))
            {
                _items.ForeachAct(i => { i.SetActive(true); });
            }
            else
            {
                _items.ForeachAct(i => { i.SetActive(i.Query.Contains(query.ToLowerInvariant())); });
            }
		}



        // Fields

        readonly List<DropdownSearchItem> _items = new List<DropdownSearchItem>();
    }
}
