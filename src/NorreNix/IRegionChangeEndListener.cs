/*
 * Receives the RecRegion at the end of a region change.
 */
using UnityEngine;

namespace NorreNix
{
    public interface IRegionChangeEndListener
    {
        public void RegionChangeEnd(RecRegion region);
    }
}
