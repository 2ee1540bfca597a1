/*
 * Condition over the playback's filters. It needs at least one playback actor and a
 * SELECTED_PLAYBACK_SUIT memory setting for the first one. With findOnlyDirty off, it then passes
 * when the current meta file has any filter. With it on, it passes only when some filter of that
 * selected actor still needs processing.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions;
using UnityEngine.Scripting;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStateAnyFilters : CompareState
    {
        [SerializeField] private bool findOnlyDirty;
        [SerializeField] private DataSourcePlaybackActors playbacks;

        public override bool Pass()
        {
            try
            {
                // Checked first because Data[0] below would fail on an empty source.
                var hasPlaybackActors = playbacks.Count > 0;
                if (!hasPlaybackActors)
                {
                    return false;
                }

                var validBvhActor = MemoryBehavior.GetMemorySetting<SmartsuitStudioActorValuable>(
                    MemoryBehavior.StudioMemorySetting.SELECTED_PLAYBACK_SUIT, playbacks.Data[0]);

                if (validBvhActor == null)
                {
                    return false;
                }

                if (findOnlyDirty)
                {
                    if (RawPlayback.currentMetaFile == null)
                    {
                        return false;
                    }
                    
                    // A filter passes when its actor's HubID matches the selected suit's hubID and
                    // it is preprocessable, dirty and not removed; the first such filter ends the
                    // search with true.
                    foreach (var filter in RawPlayback.currentMetaFile?.filters)
                    {
                        // Any exception while inspecting one entry, including an entry that is not
                        // a Filter and so yields null, skips just that entry.
                        try
                        {
                            var filterData = filter as Filter;

                            var belongsToPlayingActor =
                                filterData.FilteredActor != null &&
                                filterData.FilteredActor.Actor.HubID == validBvhActor.hubID;

                            if (belongsToPlayingActor && filterData.IsPreprocessable)
                            {
                                if (filterData.Dirty && filterData.removed == false)
                                {
                                    return true;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    return false;
                }
                else
                {
                    return RawPlayback.currentMetaFile != null && RawPlayback.currentMetaFile?.filters.Count > 0;
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }
    }
}
