using System.Collections;
using System.IO;
using System.Text;
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class ProjectInitializer : MonoBehaviour
    {
        public DatabaseHelper databaseHelper;
        public SolutionReference solution;
        public ProjectFileReference project;

        /// <summary>
        /// Indexes the project and every recording inside one transaction, so the inserts are
        /// committed together at the end, or up to the first recording that throws.
        /// </summary>
        public IEnumerator Initialize()
        {
            float startTime = Time.realtimeSinceStartup;
            databaseHelper.BeginTransaction();

            databaseHelper.InsertProject(project.Value, solution.Value);

            DirectoryInfo d = new DirectoryInfo(solution.Value.recordingsPath);
            // Searches subfolders too, so recordings nested anywhere under the recordings path are
            // stored.
            var filesRec = d.GetFiles("*.srec", SearchOption.AllDirectories);
            try
            {
                foreach (var recFile in filesRec)
                {
                    StoreRecording(recFile, project.Value, solution.Value);
                }
            }
            finally
            {
                // Also commits what was stored before a recording that throws, so the transaction
                // never stays open.
                databaseHelper.CommitTransaction();
            }

            Debug.LogError("Time spent intialising: " + (Time.realtimeSinceStartup - startTime).ToString("0.00000 sec"));
            yield return null;
        }

        /// <summary>
        /// Stores one recording, then its regions and filters keyed by the recording's Guid, so the
        /// recording row is inserted first.
        /// </summary>
        void StoreRecording(FileInfo recFile, ProjectFile proj, Solution solution)
        {
            RecInfo recInfo = RecInfo.Load(recFile.FullName);

            //calculate checksum
            var checksum = HashComputer.ComputeSHA1(recFile);

            databaseHelper.InsertRecording(recInfo, solution.recordingsPath, proj.Guid, checksum);

            //store meta
            var meta = StoreWarehouse.Get<StoreRecMetaFile>().Load(recFile.FullName + ".meta");
            foreach (var region in meta.regions)
            {
                databaseHelper.InsertRegion(region, recInfo.Guid);

            }
            foreach (var filter in meta.filters)
            {
                // Filters are stored as the ASCII bytes of their assembly string.
                byte[] filterAssembly = Encoding.ASCII.GetBytes(StudioJsonUtility.ToAssemblyString(filter));
                databaseHelper.InsertFilter(filter, filterAssembly, recInfo.Guid);
            }
        }
    }
}
