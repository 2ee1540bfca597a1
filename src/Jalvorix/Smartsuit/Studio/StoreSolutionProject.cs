/*
 * Scriptable store that saves and loads a solution's project file through a persistor, raising
 * OnStoreProjectFile only after a successful save.
 */
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "StoreBodyModel.Asset", menuName = "Studio/Stores/Project File", order = 2)]
    public class StoreSolutionProject : SourceStore
    {
        public SourcePersistorProjectFile persistor;
        public StudioEventSolutionProject OnStoreProjectFile;

        public bool Store(Solution solution, ProjectFile projectFile)
        {
            if (persistor && persistor.Save(solution, projectFile))
            {
                if (OnStoreProjectFile)
                {
                    OnStoreProjectFile.Raise(solution, projectFile);
                }

                return true;
            }

            return false;
        }

        public string LookupProjectFile(Solution solution)
        {
            if (persistor)
            {
                return persistor.LookupProjectFile(solution);
            }

            // With no persistor there is nothing to look up, so an empty path is returned.
            return "";
        }

        public ProjectFile Load(Solution solution)
        {
            if (persistor)
            {
                return persistor.Load(solution);
            }

            // The fallback project is named from CrossPlatform.Filename of the solution path and
            // exports to the separator followed by "Export", for example "/Export" when the
            // separator is "/".
            return new ProjectFile
            {
                projectName = CrossPlatform.Filename(solution.path),
                exportFolder = CrossPlatform.pathSeperator + "Export"
            };
        }
    }
}
