/*
 * Scriptable store for the solutions held in the settings variable, persisted to projects.ssproj
 * in the persistent data folder. Each operation needs the persistor. Without it, Store returns
 * false, Load returns fresh StudioSettings and leaves the variable alone, and CreateSolution
 * returns null without raising its event.
 */
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using NorreNix;
using System.IO;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "StoreSolution.Asset", menuName = "Studio/Stores/Solution", order = 2)]
    public class StoreSolution : SourceStore
    {
        public StudioEventSolution OnSolutionCreated;
        public StudioEventSolution OnSolutionDeleted;
        public SourcePersistorSolution persistor;
        public StudioSettingsVariable settings;

        public string SettingsPath
        {
            get { return CrossPlatform.PathPersistentData("projects.ssproj"); }
        }

        public bool Store()
        {
            if (persistor && persistor.Save(SettingsPath, settings.Value))
            {
                return true;
            }

            return false;
        }

        public StudioSettings Load()
        {
            if (persistor)
            {
                // Load replaces the shared settings value, so every reader of the variable sees
                // the loaded solutions.
                settings.Value = persistor.Load(SettingsPath);
                return settings.Value;
            }

            return new StudioSettings();
        }


        public Solution CreateSolution(string fullpath)
        {
            if (persistor)
            {
                Solution solution = persistor.CreateSolution(SettingsPath, fullpath, settings.Value);
                if (OnSolutionCreated)
                {
                    OnSolutionCreated.Raise(solution);
                }

                return solution;
            }

            return null;
        }

        public void DeleteSolution(Solution solution)
        {
            // The solution is flagged as deleted before its folder is removed and it leaves the
            // list. The shortened list is then written back through Store before OnSolutionDeleted
            // is raised.
            solution.deleted = true;
            if (Directory.Exists(solution.path))
            {
                CrossPlatform.DeleteFolder(solution.path);
            }
            
            settings.Value.solutions.Remove(solution);
            Store();
            OnSolutionDeleted.Raise(solution);
        }
    }
}
