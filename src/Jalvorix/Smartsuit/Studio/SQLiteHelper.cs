/*
 * Implements the storage contract on one sqlite-net connection held in a field, so Init must run
 * before every other method and Close ends its use. Projects, recordings, regions and filters map
 * to row types, and the project and recording inserts copy the generated Guid back onto the
 * caller's object. Reads query by parent Guid and convert the rows back to studio objects. Filter
 * curves live in their own table, keyed by filter Guid and curve index, and ReadFilters rebuilds
 * each filter from its JSON settings plus those rows.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NorreNix;
using Jalvorix.Smartsuit.Studio.Filters;
using global::Studio.Scripts.Definitions;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "SQLiteHelper.Asset", menuName = "Studio/Database/SQLite Helper", order = 0)]
    public class SQLiteHelper : DatabaseHelper
    {

        private SQLiteConnection connection;

        public override void Init(string fileName)
        {
            // The database lives under Unity's persistent data folder, so "test.db" becomes
            // <persistentDataPath>/test.db.
            string dbPath = Application.persistentDataPath + "/" + fileName;
            // Existence is checked before the connection is opened, because opening creates the
            // file. Tables are only created for a file that did not exist beforehand.
            bool needTableCreation = !System.IO.File.Exists(dbPath);
            connection = new SQLiteConnection(dbPath, true);
            if (needTableCreation)
            {
                CreateTables();
            }
        }

        public override void InsertProject(ProjectFile project, Solution solution)
        {
            var projDb = new ProjectDbType(project, solution);
            connection.Insert(projDb); // assigns the GUID of the db object
            // Copying the Guid back lets callers pass project.Guid straight to InsertRecording.
            project.Guid = projDb.Guid;
        }

        public override void InsertRecording(RecInfo recording, string projectFolder, Guid projectGuid, byte[] hash)
        {
            var recDb = new RecordingDbType(recording, projectFolder, projectGuid, hash);
            connection.Insert(recDb); // assigns the GUID of the db object
            // The recording's Guid then serves as the parent key for its regions and filters.
            recording.Guid = recDb.Guid;
        }

        public override void InsertRegion(RecRegion region, Guid recordingGuid)
        {
            connection.Insert(new RegionDbType(region, recordingGuid));
        }

        public override void InsertFilter(Filter filter, byte[] filterSettings, Guid recordingGuid)
        {
            FilterDbType filterDbObj = new FilterDbType(filter, filterSettings, recordingGuid);
            // The filter row goes in first so that its Guid exists for the curve rows below.
            connection.Insert(filterDbObj);

            // Each curve row stores its list index, which ReadFilters sorts by to restore the
            // order. An empty curves list writes only the filter row.
            for (int i = 0; i < filter.curves.Count; i++)
            {
                // the curve is assinged the guid of the db object
                connection.Insert(new FilterCurveDbType(filterDbObj.Guid, i, filter.curves[i]));
            }
        }

        public override int UpdateProject(ProjectFile project, Solution solution)
        {
            return connection.Update(new ProjectDbType(project, solution));
        }

        public override int UpdateRecordingVersion(Guid guid, int version)
        {
            // Only the Version column is touched. The ? placeholders bind in order to version and
            // then guid, and the result is the number of affected rows.
            return connection.Execute("UPDATE RecordingTableType SET Version = ? WHERE Guid = ?",
                                      version, guid);
        }

        public override int UpdateRegion(RecRegion region, Guid recordingGuid)
        {
            var regionDb = new RegionDbType(region, recordingGuid);
            regionDb.Guid = region.Guid; // we need to assign the guid before being able to update
                                         // because it uses that to find the object. We don't
                                         // get that object somewhere else because it effects
                                         // performance too much.
            return connection.Update(regionDb);
        }

        public override int UpdateFilter(Filter filter, byte[] filterSettings, Guid recordingGuid,
                                         bool updateKeys = true)
        {
            return 0;
        }

        public override Guid ReadProjectGuid(string projectPath)
        {
            // A project's Name column holds its path. Only the first match is used.
            var proj = connection.Table<ProjectDbType>().Where(x => x.Name == projectPath).FirstOrDefault();
            if (proj == null)
            {
                return Guid.Empty;
            }
            return proj.Guid;
        }

        public override List<RecInfo> ReadRecordings(Guid projectGuid, string projectFolder = null)
        {
            if (projectFolder == null)
            {
                // Without a folder, the project's stored Name is used; Get throws if no project
                // has this Guid.
                projectFolder = connection.Get<ProjectDbType>(projectGuid).Name;
            }
            List<RecordingDbType> recordingsDb = connection.Table<RecordingDbType>()
                .Where(x => x.ProjectGuid == projectGuid)
                .ToList();
            List<RecInfo> result = new List<RecInfo>();
            foreach (RecordingDbType recordingDb in recordingsDb)
            {
                result.Add(recordingDb.ToRecInfo(projectFolder));
            }

            return result;
        }

        public override Guid ReadRecordingGuid(string filePath, byte[] hash = null)
        {
            if (hash == null)
            {
                // Hashing is skipped when a hash is supplied, so callers can pass a null path
                // together with a known hash.
                hash = HashComputer.ComputeSHA1(filePath);
            }
            // Recordings are matched by content hash and not by path. Guid.Empty means that no row
            // matched.
            var proj = connection.Table<RecordingDbType>()
                .Where(x => x.Hash == hash)
                .FirstOrDefault();
            if (proj == null)
            {
                return Guid.Empty;
            }
            return proj.Guid;
        }

        public override List<RecRegion> ReadRegions(Guid recordingGuid)
        {
            var regionsDb = connection.Table<RegionDbType>()
                .Where(x => x.RecordingGuid == recordingGuid)
                .ToList();

            List<RecRegion> regions = new List<RecRegion>();
            foreach (var regionDb in regionsDb)
            {
                regions.Add(regionDb.ToRecRegion());
            }
            return regions;
        }

        public override RecRegion ReadRegion(Guid regionGuid)
        {
            // Any exception, including the one Get throws when no row has the key, becomes a null
            // result.
            try
            {
                var regionDb = connection.Get<RegionDbType>(regionGuid);
                return regionDb.ToRecRegion();
            }
            catch
            {
                return null;
            }
        }

        public override List<Filter> ReadFilters(Guid recordingGuid)
        {
            var filtersDbObjects = connection.Table<FilterDbType>().
                                   Where(x => x.RecordingGuid == recordingGuid)
                                   .ToList();

            List<Filter> filters = new List<Filter>();

            foreach (var filterDbObject in filtersDbObjects)
            {
                // Rows without settings bytes are skipped, so the list can be shorter than the
                // number of filter rows.
                if (filterDbObject.Settings != null)
                {
                    // Settings hold ASCII-encoded JSON, which is deserialized into the filter
                    // object.
                    string settings = System.Text.Encoding.ASCII.GetString(filterDbObject.Settings);
                    var filter = StudioSerializerUtility.FromJSon<Filter>(settings);
                    // The row Guid replaces any Guid that came from the JSON, so the curve query
                    // below uses the stored key.
                    filter.Guid = filterDbObject.Guid;

                    // Each filter costs one extra query. Ordering by CurveIndex restores the order
                    // in which InsertFilter wrote the curves.
                    var filterCurveDbObjects = connection.Table<FilterCurveDbType>()
                        .Where(x => x.FilterGuid == filter.Guid)
                        .OrderBy(x => x.CurveIndex)
                        .ToList();

                    // Curves from the JSON are replaced by the curve rows, so a filter with no
                    // curve rows ends up with an empty list.
                    filter.curves = new List<StudioCurve>();
                    foreach (var filterCurveDbObject in filterCurveDbObjects)
                    {
                        filter.curves.Add(filterCurveDbObject.ToStudioCurve());
                    }

                    filters.Add(filter);
                }
            }
            return filters;
        }


        public override int Delete<T>(Guid guid)
        {
            // Deletes by primary key and returns the number of rows removed, which is 0 if none
            // matched.
            return connection.Delete<T>(guid);
        }

        public override int DeleteAll<T>()
        {
            return connection.DeleteAll<T>();
        }

        public override int DeleteFilterKey(int id)
        {
            return connection.Delete<FilterCurveDbType>(id);
        }

        public override int DeleteAllFilterKeys()
        {
            return connection.DeleteAll<FilterCurveDbType>();
        }


        public byte[] ReadRecordingHash(Guid guid)
        {
            return connection.Get<RecordingDbType>(guid).Hash;
        }

        public void ExecuteRawSql(string query, params object[] args)
        {
            // Runs a statement with ? placeholders bound from args. The affected row count is
            // discarded.
            connection.Execute(query, args);
        }

        /// <summary>
        /// Should be used when raw sql is used with a sql function like count().
        /// </summary>
        public T ExecuteRawSql<T>(string query, params object[] args)
        {
            return connection.ExecuteScalar<T>(query, args);
        }

        public void SetTrace(bool trace, Action<string> handler)
        {
            if (trace)
            {
                connection.Tracer += handler;
                connection.Trace = true;
            }
            else
            {
                connection.Tracer -= handler;
            }
        }

        public override void BeginTransaction()
        {
            // Rows written between BeginTransaction and CommitTransaction are committed together.
            connection.BeginTransaction();
        }

        public override void CommitTransaction()
        {
            connection.Commit();
        }

        public override void Close()
        {
            connection.Close();
        }


        private void CreateTables()
        {
            // Six tables are created, one per row type, including comments, which no other method
            // here touches.
            connection.CreateTable<ProjectDbType>();
            connection.CreateTable<RecordingDbType>();
            connection.CreateTable<RegionDbType>();
            connection.CreateTable<FilterDbType>();
            connection.CreateTable<FilterCurveDbType>();
            connection.CreateTable<CommentDbType>();
        }

    }
}
