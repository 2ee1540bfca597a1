/*
 * Copies a recording region's time span and loop settings into a database row linked to its
 * recording. ToRecRegion copies them back into a new RecRegion carrying the row's Guid, version
 * and name.
 */
using NorreNix;
using System;

namespace Jalvorix.Smartsuit.Studio
{
    public class RegionDbType : DatabaseType
    {
        /// <summary>
        /// Links the region row to the row of the recording it belongs to.
        /// </summary>
        public Guid RecordingGuid { get; set; }
        public float StartTime { get; set; }
        public float EndTime { get; set; }
        public bool Loop { get; set; }
        public float LoopOffsetStart { get; set; }
        public float LoopOffsetEnd { get; set; }
        public bool LoopStartFromZeroPosition { get; set; }
        public bool LoopSnapToAxis { get; set; }

        public RegionDbType() { }

        /// <summary>
        /// The Guid stays empty: Insert gives a new one, UpdateRegion sets the region's.
        /// </summary>
        public RegionDbType(RecRegion region, Guid recordingGuid) : base(region.name, region.Version)
        {
            // The region's name and version go to the base row; only the recording link and the
            // region's own fields are set here.
            RecordingGuid = recordingGuid;
            // Each field is copied one to one, and ToRecRegion reverses the same mapping, so a
            // field added to one should be added to both.
            StartTime = region.StartTime;
            EndTime = region.EndTime;
            Loop = region.loop;
            LoopOffsetStart = region.loopOffsetStart;
            LoopOffsetEnd = region.loopOffsetEnd;
            LoopStartFromZeroPosition = region.loopStartFromZeroPosition;
            LoopSnapToAxis = region.loopSnapToAxis;
        }

        public RecRegion ToRecRegion()
        {
            // The row's Guid is passed into the region, so a region read back keeps the identity
            // it was stored under.
            return new RecRegion
            {
                Guid = Guid,
                Version = Version,
                name = Name,
                StartTime = StartTime,
                EndTime = EndTime,
                loop = Loop,
                loopOffsetStart = LoopOffsetStart,
                loopOffsetEnd = LoopOffsetEnd,
                loopStartFromZeroPosition = LoopStartFromZeroPosition,
                loopSnapToAxis = LoopSnapToAxis
            };
        }
    }
}
