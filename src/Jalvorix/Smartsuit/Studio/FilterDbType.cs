/*
 * Row type that stores one filter of a recording: it passes the filter's title and the version to
 * the base type and keeps the actor, the active flag and the serialized settings bytes.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using NorreNix;
using System;

namespace Jalvorix.Smartsuit.Studio
{
    public class FilterDbType : DatabaseType
    {
        public Guid RecordingGuid { get; set; }
        public string Actor { get; set; }
        public bool Enabled { get; set; }
        public byte[] Settings { get; set; }


        public FilterDbType() { }

        public FilterDbType(Filter filter, byte[] filterSettings, Guid recordingGuid, int version = 0) :
            base(filter.Title, version)
        {
            RecordingGuid = recordingGuid;
            Actor = filter.actorName;
            Enabled = filter.active;
            Settings = filterSettings;
        }
    }
}
