/*
 * Declares the persistence contract for projects, recordings, regions and filters, and
 * SQLiteHelper implements it over SQLite. Callers call Init before anything else and Close last,
 * and can wrap batches of calls between BeginTransaction and CommitTransaction. Parent Guids tie
 * the records together: a recording is stored under a project Guid, and regions and filters are
 * stored under a recording Guid.
 */
using System;
using System.Collections.Generic;
using NorreNix;
using Jalvorix.Smartsuit.Studio.Filters;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class DatabaseHelper : SourceStore
    {
        public abstract void Init(string fileName);
        public abstract void BeginTransaction();
        public abstract void CommitTransaction();

        public abstract void InsertProject(ProjectFile project, Solution solution);
        public abstract void InsertRecording(RecInfo recording, string projectFolder, Guid projectGuid, byte[] hash);
        public abstract void InsertRegion(RecRegion region, Guid recordingGuid);
        public abstract void InsertFilter(Filter filter, byte[] filterSettings, Guid recordingGuid);

        public abstract int UpdateProject(ProjectFile project, Solution solution);
        public abstract int UpdateRecordingVersion(Guid guid, int version);
        public abstract int UpdateRegion(RecRegion region, Guid recordingGuid);
        public abstract int UpdateFilter(Filter filter, byte[] filterSettings, Guid recordingGuid,
                                         bool updateKeys = true);

        public abstract Guid ReadProjectGuid(string projectPath);
        public abstract List<RecInfo> ReadRecordings(Guid projectGuid, string projectFolder = null);
        public abstract Guid ReadRecordingGuid(string filePath, byte[] hash = null);
        public abstract List<RecRegion> ReadRegions(Guid recordingGuid);
        public abstract RecRegion ReadRegion(Guid regionGuid);
        public abstract List<Filter> ReadFilters(Guid recordingGuid);

        /// <summary>
        /// T names the table. In SQLiteHelper the Guid is the primary key and the result is the
        /// number of rows removed.
        /// </summary>
        public abstract int Delete<T>(Guid guid) where T : DatabaseType;
        public abstract int DeleteAll<T>() where T : DatabaseType;
        public abstract int DeleteFilterKey(int id);
        public abstract int DeleteAllFilterKeys();

        public abstract void Close();
    }
}
