/*
 * Unity component that exercises SQLiteHelper by hand. Inspector booleans act as one-shot commands
 * that Update picks up each frame and runs against test.db. Opening or closing the database and
 * the insert, update, delete and read tests go through RunTest, which can wrap them in one
 * transaction and logs the elapsed time. Vacuum, journal mode, the filter round trip and picking
 * up a hash run directly and clear their own flags. All output goes to the Unity error log.
 */
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using global::Studio.Scripts.Definitions;
using Filter = global::Jalvorix.Smartsuit.Studio.Filters.Filter;

namespace Jalvorix.Smartsuit.Studio
{
    public class SQLiteTester : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the inspector; every command calls through it.
        /// </summary>
        public SQLiteHelper dbHelper;
        /// <summary>
        /// When true, every RunTest command other than open or close runs inside one transaction,
        /// which batches the many inserts of TestInsert.
        /// </summary>
        public bool useBeginCommit = true;
        /// <summary>
        /// With the defaults, one insert run writes 10 projects, 10 × 10 = 100 recordings and 100 ×
        /// 5 = 500 regions.
        /// </summary>
        public int insertProjects = 10;
        public int insertRecordingsPerProject = 10;
        public int insertRegionsPerRecording = 5;
        public int insertFiltersPerRecording = 1;
        public int insertKeysPerFilter = 10;
        public int updateCount = 100;
        public int readCount = 100;
        /// <summary>
        /// A negative value deletes all rows of five tables. Zero or more deletes one fixed region
        /// instead.
        /// </summary>
        public int deleteCount = -1;

        /// <summary>
        /// Desired open state; RunTest opens or closes the database when this differs from isOpen.
        /// </summary>
        public bool open;
        public bool insert;
        public bool update;
        public bool read;
        public bool delete;
        public bool readRegion;
        public bool readRecording;
        public bool vacuum;
        public bool setJournalMode;
        public bool misc;

        public bool testFilter;

        /// <summary>
        /// Region Guid looked up by readRegion. It must parse as a Guid, or the Guid constructor
        /// throws.
        /// </summary>
        public string RegionGuid = "971aff84-4312-4c0f-84db-38fc1e8c3775";
        /// <summary>
        /// Overwritten with the database's current mode on open. setJournalMode applies the value
        /// typed here.
        /// </summary>
        public string journalMode = "DELETE";

        /// <summary>
        /// Hash used by readRecording. The misc command replaces it with a stored recording's hash.
        /// </summary>
        byte[] recordingSha1 = new byte[] { 35 };
        bool isOpen = false;
        bool operationRunning = false;
        Guid projectGuid;

        // Update is called once per frame
        void Update()
        {
            if (operationRunning)
            {
                return;
            }

            // should open database
            if (open != isOpen || insert || update || delete || read || readRegion || readRecording)
            {
                // Open or close and the table tests share RunTest. The other commands are checked
                // in order, so only the first one that is set runs this frame.
                RunTest();
            }
            else if (vacuum)
            {
                Vacuum();
            }
            else if (setJournalMode)
            {
                SetJournalMode();
            }
            else if (testFilter)
            {
                TestFilter();
            }
            else if (misc)
            {
                misc = false;
                // Picks a random recording of a fixed project. Random.Range with ints excludes the
                // upper bound, so the index stays within the list.
                List<RecInfo> recInfos = dbHelper.ReadRecordings(new Guid("76aad4ec-9cd6-4e53-9ba1-0b1ff114fb71"));
                if (recInfos.Count > 0)
                {
                    // Storing this hash lets a later readRecording find an existing row.
                    recordingSha1 = dbHelper.ReadRecordingHash(recInfos[UnityEngine.Random.Range(0, recInfos.Count)].Guid);
                    Debug.LogError("Hash assigned");
                }
            }
        }


        void RunTest()
        {
            operationRunning = true;

            Debug.LogError("Running Test..");

            float before = Time.realtimeSinceStartup;

            // A change in open state takes precedence: that frame runs no test, and the reset
            // below clears any test flags that were also set.
            if (open != isOpen)
            {
                
                isOpen = open;
                if (open)
                {
                    // Init creates the tables when test.db does not exist yet.
                    dbHelper.Init("test.db");
                    // Reading the mode back shows the live setting in the inspector field.
                    journalMode = dbHelper.ExecuteRawSql<string>("PRAGMA journal_mode").ToUpper();
                    dbHelper.SetTrace(true, TraceHandler);
                }
                else
                {
                    dbHelper.Close();
                }
                
            }
            else
            {
                if (useBeginCommit)
                {
                    dbHelper.BeginTransaction();
                }

                // Only the first test flag that is set runs; the others are cleared below without
                // running.
                if (insert)
                {
                    TestInsert();
                }
                // update
                else if (update)
                {
                    TestUpdate();
                }
                // Delete
                else if (delete)
                {
                    TestDelete();
                }
                // Read
                else if (read)
                {
                    TestRead();
                }
                // Read
                else if (readRegion)
                {
                    ReadRegion();
                }
                // Read
                else if (readRecording)
                {
                    ReadRecording();
                }

                if (useBeginCommit)
                {
                    dbHelper.CommitTransaction();
                }
            }
            
            Debug.LogError("Test took: " + (Time.realtimeSinceStartup - before).ToString("0.000000") + " sec");

            // Reset status
            insert = update = delete = read = readRegion = readRecording = false;

            operationRunning = false;
        }

        void TestInsert()
        {
            List<BezierFrame> frames = new List<BezierFrame>();
            for (int h = 0; h < insertKeysPerFilter; h++)
            {
                frames.Add(new BezierFrame() { value = 0.235f, time = 0.1235f });
            }

            List<global::StudioCurve> curves = new List<global::StudioCurve>();
            curves.Add(new global::StudioCurve() { keys = frames });

            for (int i = 0; i < insertProjects; i++)
            {
                // Create project
                ProjectFile proj = new ProjectFile
                {
                    numOfRecordings = insertRecordingsPerProject,
                    exportFolder = "Export",
                    openHierarchy = new List<string>()
                    {
                        "asidaois", "jisodajsd/asidjo", "okaspo/asdopd/asdp", "asdiojasdo"
                    },
                    defaultProfileNames = new List<string>()
                    {
                        "asidaois23v-43--34vt-3tv-3434t", "y7a8sdhasudhauid82-155"
                    }
                };

                Solution solution = new Solution
                {
                    path = @"C:\Users\jdoe\Documents\SmartsuitStudioProjects\TestProj",
                    creationDate = new DateTime()
                };

                // InsertProject sets proj.Guid, which the recording inserts below need as their
                // parent.
                dbHelper.InsertProject(proj, solution);

                // Create each recording
                for (int j = 0; j < insertRecordingsPerProject; j++)
                {
                    RecInfo recInfo = new RecInfo
                    {
                        basename = $"askpod{i}as{j}",
                        fullpath = solution.path + $"\\askpod{i}as{j}"
                    };

                    // A fresh random SHA1 hash is stored for each recording. InsertRecording sets
                    // recInfo.Guid, which the region rows use.
                    dbHelper.InsertRecording(recInfo, solution.path, proj.Guid, HashComputer.RandomSHA1());

                    // Regions
                    for (int h = 0; h < insertRegionsPerRecording; h++)
                    {
                        // Every region gets the same times and a name numbered within its
                        // recording, from region-0 to region-4 with the default count.
                        RecRegion recRegion = new global::NorreNix.RecRegion()
                        {
                            name = "region-" + h,
                            StartTime = 2.294f,
                            EndTime = 3.63f
                        };

                        dbHelper.InsertRegion(recRegion, recInfo.Guid);
                    }

                    // Filter
                    for (int h = 0; h < insertFiltersPerRecording; h++)
                    {
                    }
                }
            }
        }

        void TestUpdate()
        {
            // Updates a fixed region Guid. The logged count is 0 when no row has that Guid.
            int rows = dbHelper.UpdateRegion(new RecRegion()
            {
                Guid = new Guid("8d89b634-0df3-4973-a71f-36672cffbcd7"),
                name = "region-asd",
                StartTime = 4.294f,
                EndTime = 6.63f
            }, new Guid("db12941c-dceb-4562-b968-02570ecc3619"));
            Debug.LogError("Updated rows: " + rows);
        }

        void TestDelete()
        {
            // Deletion runs children first: filter keys, filters, regions, recordings, then
            // projects.
            if (deleteCount < 0)
            {
                Debug.LogError("Deleted: " + dbHelper.DeleteAllFilterKeys() + " filter keys");
                Debug.LogError("Deleted: " + dbHelper.DeleteAll<FilterDbType>() + " filters");
                Debug.LogError("Deleted: " + dbHelper.DeleteAll<RegionDbType>() + " regions");
                Debug.LogError("Deleted: " + dbHelper.DeleteAll<RecordingDbType>() + " recordings");
                Debug.LogError("Deleted: " + dbHelper.DeleteAll<ProjectDbType>() + " projects");
            }
            else
            {

                int rows = dbHelper.Delete<RegionDbType>(new Guid("026fb6d4-cd15-4308-a549-a5e25266aff0"));
                Debug.LogError("Deleted rows: " + rows);
            }
        }

        void TestRead()
        {
            // Looks up the project by the same path that TestInsert stored as its Name. Guid.Empty
            // is logged when none exists.
            projectGuid = dbHelper.ReadProjectGuid(@"C:\Users\jdoe\Documents\SmartsuitStudioProjects\TestProj");
            Debug.LogError("Guid: " + projectGuid);
        }

        void ReadRegion()
        {
            // ReadRegion returns null on any failure, so a missing row logs the not-found message.
            if (dbHelper.ReadRegion(new Guid(RegionGuid)) != null)
            {
                Debug.LogError("Found region");
            }
            else
            {
                Debug.LogError("Didn't find region");
            }
            
        }

        void ReadRecording()
        {
            // A null path with a hash skips file hashing.
            if (dbHelper.ReadRecordingGuid(null, recordingSha1) != Guid.Empty)
            {
                Debug.LogError("Found recording");
            }
            else
            {
                Debug.LogError("Didn't find recording");
            }

        }
        void Vacuum()
        {
            vacuum = false;
            // VACUUM rebuilds the database file and SQLite rejects it inside a transaction, so it
            // runs outside RunTest's optional transaction.
            dbHelper.ExecuteRawSql("vacuum");
        }

        void SetJournalMode()
        {
            setJournalMode = false;
            string mode = (journalMode ?? string.Empty).ToUpperInvariant();
            if (Array.IndexOf(new[] { "DELETE", "TRUNCATE", "PERSIST", "MEMORY", "WAL", "OFF" }, mode) < 0)
            {
                Debug.LogError("Invalid journal mode: " + journalMode);
                return;
            }
            Debug.LogError("Journal response: " + dbHelper.ExecuteRawSql<string>($"PRAGMA journal_mode={mode}"));
        }

        void TestFilter()
        {
            testFilter = false;

            // Uses the first filter of the currently loaded meta file. Without one, only a
            // not-found message is logged.
            if (RawPlayback.currentMetaFile != null && RawPlayback.currentMetaFile.filters.Count > 0)
            {
                string reflectionStr = StudioJsonUtility.ToAssemblyString(RawPlayback.currentMetaFile.filters[0]);
                Debug.LogError($"ReflectionString ({reflectionStr.Length}): {reflectionStr}");

                // Mirrors the storage path of ReadFilters: string to ASCII bytes and back, then
                // JSON deserialization, logging lengths so each step can be compared.
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(reflectionStr);
                Debug.LogError("ByteArray Length: " + bytes.Length);

                string restoredReflString = System.Text.Encoding.ASCII.GetString(bytes);
                Debug.LogError($"ReconstructedString ({restoredReflString.Length}): {restoredReflString}");

                Filter filter = StudioSerializerUtility.FromJSon<Filter>(restoredReflString);
                Debug.LogError("type: " + filter.GetType().Name);
                if (filter.curves == null)
                {
                    Debug.LogError("curves null");
                }
                else
                {
                    Debug.LogError("curves count: " + filter.curves.Count);
                }
                
                Debug.LogError("CurveCount: " + filter.CurveCount);
            }
            else
            {
                Debug.LogError("Didn't find filter to test.");
            }
        }

        void TraceHandler(String message)
        {
            // Receives each SQL statement that the connection traces once SetTrace has enabled
            // tracing.
            Debug.LogError("Trace: " + message);
        }

        private void OnApplicationQuit()
        {
            // Closes only when the database is open, since Close needs an initialized connection.
            if (isOpen)
            {
                dbHelper.Close();
            }
        }
    }
}
