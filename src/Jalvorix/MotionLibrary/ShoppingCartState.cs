/*
 * Holds the cart's clips in order and saves their ID list through MotionLibraryPreferences after
 * Add and Remove, and after Clear unless told otherwise. AddRange saves only when asked.
 */
using System;
using System.Collections.Generic;

namespace Jalvorix.MotionLibrary
{
    internal class ShoppingCartState : IModel
    {
        private string userId;
        /// <summary>
        /// Write-only. The preferences object reads it through the lambda at save time, so a user
        /// ID set after construction is the one used for saving.
        /// </summary>
        public string UserId { set { userId = value; } }
        private List<MotionLibraryClip> orderItems;

        public List<string> LoadedItemIds;
        MotionLibraryPreferences prefs;

        public bool IsProcessingOrder { get; set; }

        public ShoppingCartState()
        {
            orderItems = new List<MotionLibraryClip>();
            prefs = new MotionLibraryPreferences(() => { return userId; });
            IsProcessingOrder = false;
        }

        public void Add(MotionLibraryClip item)
        {
            orderItems.Add(item);

            prefs.SaveCartItemIds(GetIds());
        }

        public void AddRange(List<MotionLibraryClip> items, bool save = false)
        {
            // Saves nothing unless save is true, unlike Add and Remove.
            orderItems.AddRange(items);

            if (save)
                prefs.SaveCartItemIds(GetIds());
        }

        public void Remove(MotionLibraryClip item)
        {
            // Removes only the first matching occurrence; the save still happens when nothing was
            // removed.
            orderItems.Remove(item);

            prefs.SaveCartItemIds(GetIds());
        }

        public void Clear(bool save = true)
        {
            orderItems.Clear();

            // Saving here writes an empty ID list; pass false to empty the in-memory list only.
            if (save)
                prefs.SaveCartItemIds(GetIds());
        }

        public bool Contains(MotionLibraryClip item) => orderItems.Contains(item);

        public int Count { get => orderItems.Count; }

        public List<string> GetIds()
        {
            // IDs follow cart order, and a clip added twice appears twice.
            List<string> ids = new List<string>();
            foreach (var clip in orderItems)
            {
                ids.Add(clip.ID);
            }

            return ids;
        }

        public IEnumerator<MotionLibraryClip> GetEnumerator()
        {
            // Yields straight from the live list, so changing the cart during a foreach over it
            // throws InvalidOperationException.
            foreach (var item in orderItems)
            {
                yield return item;
            }
        }
    }
}
