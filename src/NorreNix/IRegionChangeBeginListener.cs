/*
 * Receives the RecRegion at the start of a region change.
 */
using UnityEngine;

namespace NorreNix
{
    public interface IRegionChangeBeginListener
    {
        public void RegionChangeBegin(RecRegion region);
    }
}
