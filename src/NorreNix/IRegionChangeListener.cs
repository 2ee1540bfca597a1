/*
 * Receives the RecRegion when a region change happens.
 */
using UnityEngine;

namespace NorreNix
{
    public interface IRegionChangeListener
    {
        public void RegionChange(RecRegion region);
    }
}
