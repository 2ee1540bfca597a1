/*
 * Keeps one integer per hub and live-or-not pair, used as a port number. GetEntryFromActor with a
 * desired value adds a missing pair and then renumbers every entry from that value: consecutively
 * when UniquePorts is set, and all the same otherwise. The two-argument overload and HasEntry only
 * look up, and Init clears all entries.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit;
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "ActorInt.Asset", menuName = "Studio/Sources/Actors Int data", order = 2)]
    public class DataSourceActorPort : StudioDataSource<HubInt>
    {
        /// <summary>
        /// When true, entries get consecutive values counted from the start value; when false, they
        /// all share it.
        /// </summary>
        public bool UniquePorts { get; set; }

        protected override bool RequireInitialize
        {
            get
            {
                return true;
            }
        }

        public override void Init()
        {
            Clear();
        }

        /// <summary>
        /// Returns the existing entry for the pair, or adds one and renumbers the whole list from
        /// desired. For example, with UniquePorts set and desired 9000, three entries become 9000,
        /// 9001 and 9002, whatever their earlier values.
        /// </summary>
        public HubInt GetEntryFromActor(string hubId, bool live, int desired)
        {
            foreach (var entry in Data)
            {
                if (entry.hubId == hubId && entry.isLive == live)
                    return entry;
            }

            HubInt hubInt = new HubInt
            {
                hubId = hubId,
                isLive = live,
                value = desired
            };

            if (UniquePorts)
                hubInt.value = desired + Count;

            // HubInt is a struct, so the list holds its own copy; the value returned is the one
            // built above, not the renumbered element.
            base.Add(hubInt);

            ReOrder(desired);
            return hubInt;
        }

        /// <summary>
        /// Lookup only: a missing pair returns a new entry with value 0 that is not added to the
        /// list.
        /// </summary>
        public HubInt GetEntryFromActor(string hubId, bool live)
        {
            foreach (var entry in Data)
            {
                if (entry.hubId == hubId && entry.isLive == live)
                    return entry;
            }

            return new HubInt
            {
                hubId = hubId,
                isLive = live,
                value = 0
            };
        }

        public bool HasEntry(string hubId, bool live)
        {
            foreach (var entry in Data)
            {
                if (entry.hubId == hubId && entry.isLive == live)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Entries are structs, so each is replaced by a new HubInt that keeps hubId and isLive;
        /// under UniquePorts the index i is the offset from startValue.
        /// </summary>
        public void ReOrder(int startValue)
        {
            for (int i = 0; i < Count; i++)
            {
                _data[i] = new HubInt
                {
                    hubId = _data[i].hubId,
                    isLive = _data[i].isLive,
                    value = (UniquePorts ? startValue + i : startValue)
                };
            }
        }

        /// <summary>
        /// Removes only the first matching entry and leaves the other values unchanged; nothing
        /// happens when nothing matches.
        /// </summary>
        public void RemoveEntryIfExists(string hubId, bool live)
        {
            int index = -1;
            int it = -1;
            foreach (var entry in Data)
            {
                it++;
                if (entry.hubId == hubId && entry.isLive == live)
                {
                    index = it;
                    break;
                }
            }

            if (index != -1)
            {
                RemoveAt(index);
            }
        }
    }

    [Serializable]
    public struct HubInt : IValuable
    {
        public string hubId;
        public bool isLive;
        public int value;

        /// <summary>
        /// Key made of the hub id plus L for live or P otherwise, so the live and non-live entries
        /// of one hub stay distinct.
        /// </summary>
        public string AsValue()
        {
            return hubId + (isLive ? "L" : "P");
        }
    }
}
