/*
 * Loads, cleans and saves the list of known solutions, and creates new ones on disk. The binary
 * variant reads and writes settings at solutionsPath through StudioSerializer_v1_1, drops broken
 * or duplicate entries on load, and saves again if any were dropped. The directory variant ignores
 * solutionsPath and builds the list from the subfolders of a default project path, so its Save
 * writes nothing. Creating a solution in either variant adds it to settings, makes its folder,
 * writes missing recording meta files, creates a project file if none exists, makes an Export
 * folder and then calls Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    public abstract class SourcePersistorSolution : ScriptableObject
    {
        public abstract bool Save(string solutionsPath, StudioSettings settings);
        public abstract StudioSettings Load(string solutionsPath);
        public abstract Solution CreateSolution(string solutionsPath, string fullpath, StudioSettings settings);
    }

    [CreateAssetMenu(fileName = "PersistorSolutionBinary.Asset", menuName = "Studio/Persistors/Solution binary", order = 2)]
    public class SourcePersistorSolutionBinary : SourcePersistorSolution
    {
        /// <summary>
        /// Writes the empty meta files that ImportSolution creates next to recordings that have
        /// none.
        /// </summary>
        public StoreRecMetaFile metaFileStore;

        public override bool Save(string solutionsPath, StudioSettings settings)
        {
            Debug.Log("<color=green>Saving studio settings" + solutionsPath + "</color>");
            StudioSerializer_v1_1.WriteSettings(solutionsPath, settings);
            return true;
        }

        public override StudioSettings Load(string solutionsPath)
        {
            StudioSettings settings = StudioSerializer_v1_1.ReadSettings(solutionsPath);
            Debug.Log("Read settings : " + settings.qualityLevel);
            // Cleaning runs first, so InitSolution only sees entries whose folder already exists.
            CleanSolutions(solutionsPath, settings);
            foreach (var solution in settings.solutions)
            {
                InitSolution(solution);
            }
            return settings;
        }

        /// <summary>
        /// Removes entries with an empty path, a folder that no longer exists, or the same path as
        /// a later entry, and saves the settings back to solutionsPath when anything was removed.
        /// </summary>
        public void CleanSolutions(string solutionsPath, StudioSettings settings)
        {
            List<Solution> toRemove = new List<Solution>();

            foreach (var s in settings.solutions)
            {
                // With an empty character array, TrimEnd strips trailing white space, so "/S/A "
                // and "/S/A" count as the same path in the duplicate check below.
                s.path = s.path.TrimEnd(new char[] { });
            }
            
            foreach (var s in settings.solutions)
            {
                if (string.IsNullOrEmpty(s.path))
                {
                    toRemove.Add(s);
                }
                else if (!Directory.Exists(s.path))
                {
                    toRemove.Add(s);
                }
            }

            //remove duplicate entries
            for (int i = 0; i < settings.solutions.Count - 1; i++)
            {
                // Of each matching pair the earlier entry is marked, so the last occurrence
                // survives; paths [A, B, A] drop index 0 and keep B and the second A.
                var right = settings.solutions[i];
                for (int j = (i + 1); j < settings.solutions.Count; j++)
                {
                    var left = settings.solutions[j];
                    if (!object.ReferenceEquals(right, left))
                    {
                        if (right.path == left.path)
                        {
                            // An entry already marked for a missing folder is not added a second
                            // time.
                            if (toRemove.Contains(right)) continue;
                            toRemove.Add(right);
                            break;
                        }
                    }
                }
            }

            foreach (var remove in toRemove)
            {
                settings.solutions.Remove(remove);
            }

            // Saving only when something changed writes the cleaned list back, so later loads
            // start without the removed entries.
            if (toRemove.Count > 0)
            {
                Save(solutionsPath, settings);
            }
        }

        /// <summary>
        /// Creates the solution folder when it is missing; existing folders are left as they are.
        /// </summary>
        public void InitSolution(Solution solution)
        {
            if (!Directory.Exists(solution.path))
            {
                Directory.CreateDirectory(solution.path);
            }
        }

        public override Solution CreateSolution(string solutionsPath, string fullpath, StudioSettings settings)
        {
            return FinalizeSolution(solutionsPath, fullpath, settings);
        }

        /// <summary>
        /// Returns null and changes nothing when file is null or empty. Otherwise the new solution
        /// is appended to settings before any disk work, so an exception later leaves it in the
        /// in-memory list unsaved.
        /// </summary>
        private Solution FinalizeSolution(string solutionsPath, string file, StudioSettings settings)
        {
            if (!string.IsNullOrEmpty(file))
            {
                var solution = new Solution()
                {
                    path = file,
                    creationDate = DateTime.Now,
                    editDate = DateTime.Now
                };
                settings.solutions.Add(solution);
                InitSolution(solution);
                ImportSolution(solution);
                // An existing project file is kept as it is; only a folder without one gets a
                // fresh project with zero recordings and empty profile and hierarchy lists.
                if (string.IsNullOrEmpty(StoreWarehouse.Get<StoreSolutionProject>().LookupProjectFile(solution)))
                {
                    Debug.LogWarning("Will set export folder to : " + Jalvorix.CrossPlatform.Path(solution.path, "Export"));
                    var projectFile = new ProjectFile()
                    {
                        projectName = Jalvorix.CrossPlatform.Filename(solution.path),
                        defaultProfileNames = new List<string>(),
                        exportFolder = Jalvorix.CrossPlatform.pathSeperator + "Export",
                        numOfRecordings = 0,
                        openHierarchy = new List<string>(),
                    };
                    StoreWarehouse.Get<StoreSolutionProject>().Store(solution, projectFile);
                }
                else {
                    Debug.Log("Project already exists... just opening...");
                }
                //create export folder
                if (!Directory.Exists(Jalvorix.CrossPlatform.Path(solution.path, "Export")))
                {
                    // The Export folder sits directly in the solution folder, matching the
                    // separator plus "Export" stored in the project file.
                    Directory.CreateDirectory(Jalvorix.CrossPlatform.Path(solution.path, "Export"));
                }
                // Persists the settings, which now include the new entry.
                Save(solutionsPath, settings);
                return solution;
            }
            return null;
        }

        /// <summary>
        /// Walks every subfolder of recordingsPath and gives each ".srec" without a matching meta
        /// file an empty RecMetaFile; existing meta files are not touched. Directory.GetFiles
        /// throws if recordingsPath does not exist.
        /// </summary>
        public void ImportSolution(Solution solution)
        {
            var recFiles = Directory.GetFiles(solution.recordingsPath, "*.srec", SearchOption.AllDirectories);
            foreach (var recFile in recFiles)
            {
                // The meta path is the recording path with ".meta" appended, e.g. take.srec gives
                // take.srec.meta.
                var r = new FileInfo(recFile + ".meta");
                if (r.Exists)
                {
                    continue;
                }
                metaFileStore.Save(r.FullName, new RecMetaFile());
            }
        }
    }

    [CreateAssetMenu(fileName = "PersistorSolutionDirectory.Asset", menuName = "Studio/Persistors/Solution directory", order = 2)]
    public class SourcePersistorSolutionDirectory : SourcePersistorSolution
    {
        public StoreRecMetaFile metaFileStore;

        /// <summary>
        /// Solutions are found from folders on each Load, so there is nothing to write.
        /// </summary>
        public override bool Save(string solutionsPath, StudioSettings settings)
        {
            return true;
        }

        public override StudioSettings Load(string solutionsPath)
        {
            // The solutionsPath argument is not used; the list always comes from this default
            // path.
            string persistedDataPath = global::SolutionUtils.defaultProjectPath;
            if (!Directory.Exists(persistedDataPath)) Directory.CreateDirectory(persistedDataPath);

            List<string> folders = Directory.GetDirectories(persistedDataPath).ToList();

            StudioSettings list = new StudioSettings();

            foreach (var folder in folders)
            {
                Debug.Log("<color=yellow>Found project " + folder + "</color>");
                list.solutions.Add(new Solution()
                {
                    path = folder,
                    deleted = false,
                    creationDate = Directory.GetCreationTime(folder), 
                    editDate = Directory.GetLastWriteTime(folder),
                });
            }
            // Orders by folder creation time, oldest first.
            list.solutions = list.solutions.OrderBy((Solution x) => { return x.creationDate; }).ToList();

            foreach (var solution in list.solutions)
            {
                InitSolution(solution);
            }

            return list;
        }

        private static void InitSolution(Solution solution)
        {
            if (!Directory.Exists(solution.path))
            {
                Directory.CreateDirectory(solution.path);
            }
        }

        public override Solution CreateSolution(string solutionsPath, string fullpath, StudioSettings settings)
        {
            return FinalizeSolution(solutionsPath, fullpath, settings);
        }

        /// <summary>
        /// Same steps as the binary variant, but the final Save here writes nothing, so the new
        /// entry reappears on the next Load only if its folder lies directly under the default
        /// project path.
        /// </summary>
        private Solution FinalizeSolution(string solutionsPath, string file, StudioSettings settings)
        {
            if (!string.IsNullOrEmpty(file))
            {
                var solution = new Solution()
                {
                    path = file,
                    creationDate = DateTime.Now,
                    editDate = DateTime.Now
                };
                settings.solutions.Add(solution);
                InitSolution(solution);
                ImportSolution(solution);
                if (string.IsNullOrEmpty(StoreWarehouse.Get<StoreSolutionProject>().LookupProjectFile(solution)))
                {
                    Debug.LogWarning("Will set export folder to : " + Jalvorix.CrossPlatform.Path(solution.path, "Export"));
                    var projectFile = new ProjectFile()
                    {
                        projectName = Jalvorix.CrossPlatform.Filename(solution.path),
                        defaultProfileNames = new List<string>(),
                        exportFolder = Jalvorix.CrossPlatform.pathSeperator + "Export",
                        numOfRecordings = 0,
                        openHierarchy = new List<string>(),
                    };
                    StoreWarehouse.Get<StoreSolutionProject>().Store(solution, projectFile);
                } else {
                    Debug.Log("Project already exists... just opening...");
                }
                //create export folder
                if (!Directory.Exists(Jalvorix.CrossPlatform.Path(solution.path, "Export")))
                {
                    Directory.CreateDirectory(Jalvorix.CrossPlatform.Path(solution.path, "Export"));
                }
                Save(solutionsPath, settings);
                return solution;
            }
            return null;
        }

        public void ImportSolution(Solution solution)
        {
            var recFiles = Directory.GetFiles(solution.recordingsPath, "*.srec", SearchOption.AllDirectories);
            foreach (var recFile in recFiles)
            {
                var r = new FileInfo(recFile + ".meta");
                if (r.Exists)
                {
                    continue;
                }
                metaFileStore.Save(r.FullName, new RecMetaFile());
            }
        }
    }

    [CreateAssetMenu(fileName = "PersistorSolutionDummy.Asset", menuName = "Studio/Persistors/Solution dummy", order = 2)]
    public class SourcePersistorSolutionDummy : SourcePersistorSolution
    {
        /// <summary>
        /// Touches no disk; the returned Solution is empty and is not added to settings.
        /// </summary>
        public override Solution CreateSolution(string solutionsPath, string fullpath, StudioSettings settings)
        {
            return new Solution();
        }

        public override StudioSettings Load(string solutionsPath)
        {
            return new StudioSettings();
        }

        public override bool Save(string solutionsPath, StudioSettings settings)
        {
            return true;
        }
    }
}
