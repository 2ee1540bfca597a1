/*
 * Stores and finds a solution's project file, a single ".ss" file in the top level of the solution
 * folder. The abstract base fixes the Save, Load and LookupProjectFile contract. The binary
 * variant writes through StudioSerializer_v1_0, and its Load and Save both use LookupProjectFile
 * to find the file already on disk. Load never returns null: on any failure it hands back a
 * default project named after the folder. The dummy variant touches no files.
 */
using System;
using System.IO;
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    public abstract class SourcePersistorProjectFile : ScriptableObject
    {
        public abstract bool Save(Solution solution, ProjectFile projectFile);
        public abstract ProjectFile Load(Solution solution);
        public abstract string LookupProjectFile(Solution solution);
    }

    [CreateAssetMenu(fileName = "PersistorProjectFileBinary.Asset", menuName = "Studio/Persistors/Project file binary", order = 2)]
    public class SourcePersistorProjectFileBinary : SourcePersistorProjectFile
    {
        public override bool Save(Solution solution, ProjectFile projectFile)
        {
            // The file name follows the project name, so renaming a project gives a new path; e.g.
            // projectName "Walk" in folder /S writes /S/Walk.ss.
            var location = CrossPlatform.Path(solution.path, projectFile.projectName + ".ss");
            var findExisting = LookupProjectFile(solution);
            if (!string.IsNullOrEmpty(findExisting))
            {
                // A ".ss" file under another name is deleted, so the folder keeps one project file
                // and Load keeps finding the current one.
                if (findExisting != location)
                {
                    File.Delete(findExisting);
                }
            }
            StudioSerializer_v1_0.WriteProjectFile(location, projectFile);
            return true;
        }

        public override string LookupProjectFile(Solution solution)
        {
            // Returns the first match of Directory.GetFiles, or "" when there is none; with
            // several ".ss" files, which one comes first is not fixed.
            var files = Directory.GetFiles(solution.path, "*.ss", SearchOption.TopDirectoryOnly);
            foreach (var f in files)
            {
                return f;
            }
            return "";
        }

        public override ProjectFile Load(Solution solution)
        {
            try
            {
                var findExisting = LookupProjectFile(solution);
                if (string.IsNullOrEmpty(findExisting))
                {
                    // With no ".ss" file found, falls back to a file named after the folder, e.g.
                    // /S/Take1 gives /S/Take1/Take1.ss.
                    findExisting = CrossPlatform.Path(solution.path, CrossPlatform.Filename(solution.path) + ".ss");
                }
                if (File.Exists(findExisting))
                {
                    return StudioSerializer_v1_0.ReadProjectFile(findExisting);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to load project file, returning default " + e.Message + "\n" + e.StackTrace);
            }
            // Reached when no file exists or reading threw; the export folder is stored as a
            // separator plus "Export", not a full path.
            return new ProjectFile() { projectName = CrossPlatform.Filename(solution.path), exportFolder = CrossPlatform.pathSeperator + "Export"};
        }
    }

    [CreateAssetMenu(fileName = "PersistorBodyModelDummy.Asset", menuName = "Studio/Persistors/Body model dummy", order = 2)]
    public class SourcePersistorProjectFileDummy : SourcePersistorProjectFile
    {
        public override ProjectFile Load(Solution solution)
        {
            return new ProjectFile()
            {
                projectName = CrossPlatform.Filename(solution.path),
                exportFolder = CrossPlatform.pathSeperator + "Export"
            };
        }

        public override string LookupProjectFile(Solution solution)
        {
            return "";
        }

        public override bool Save(Solution solution, ProjectFile projectFile)
        {
            return true;
        }
    }
}
