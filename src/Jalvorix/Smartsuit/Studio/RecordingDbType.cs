/*
 * Maps a recording to a row of the table RecordingTableType and back. The file path is stored
 * relative to the project folder, and ToRecInfo rejoins it to whichever folder it is given.
 */
using SQLite;
using System;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Recording row: the path relative to the project folder and the SHA1 of the file.
    /// </summary>
    [Table("RecordingTableType")]
    public class RecordingDbType : DatabaseType
    {
        public Guid ProjectGuid { get; set; }
        public string RelativePath { get; set; }
        public byte[] Hash { get; set; }

        public RecordingDbType() { }

        public RecordingDbType(RecInfo recording, string projectFolder, Guid projectGuid, byte[] hash) :
            base(recording.filename, recording.Version)
        {
            ProjectGuid = projectGuid;
            // Example: folder /p and file /p/rec/a.rec store rec/a.rec. A file outside the folder
            // is stored with .. segments.
            RelativePath = System.IO.Path.GetRelativePath(projectFolder, recording.fullpath);
            Hash = hash;
        }

        public RecInfo ToRecInfo(string projectFolder)
        {
            // GetFullPath normalises the joined path, so stored .. segments resolve against the
            // given folder.
            return new RecInfo
            {
                Guid = Guid,
                Version = Version,
                Hash = Hash,
                fullpath = System.IO.Path.GetFullPath(System.IO.Path.Combine(projectFolder, RelativePath))
            };
        }
    }
}
