using System.Collections.Generic;
using UnityEngine;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;

namespace Studio.Scripts.Bin
{
    /// <summary>
    /// Manages the bins in the project.
    /// </summary>
    public class ProjectBinManager : MonoBehaviour
    {
        [SerializeField] private DataSourceBin _bins;
        [SerializeField] private SolutionVariable _currentSolution;

        [SerializeField] private DataSourceBodyProfiles _profiles;

        /// <summary>
        /// Starts with no bins; bins come from the selected solution.
        /// </summary>
        void Start()
        {
            _bins.Clear();
            _currentSolution.OnChange.AddListener(OnSolutionChanged);
        }

        /// <summary>
        /// Unhooks the listener so a destroyed manager is not called on later solution changes.
        /// </summary>
        private void OnDestroy()
        {
            _currentSolution.OnChange.RemoveListener(OnSolutionChanged);
        }

        private void OnSolutionChanged(Solution solution)
        {
            // add bins for the default profiles of the project
            var projectModel = StoreWarehouse.Get<StoreSolutionProject>().Load(solution);

            // if there are bins with no actors/gloves/props children when switching to a solution, delete these. It means the person hasn't put anything in it
            var emptyBins = new List<Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin>();
            // Matches are collected first and removed afterwards, so the list is not changed while
            // it is being walked.
            _bins.DataList.WhereAndAct(b => b.Children.Count == 0, emptyBins.Add);
            emptyBins.ForeachAct(_bins.Remove);
            
            // add bin for every actor that doesn't have a bin
            projectModel.defaultProfileNames.WhereAndAct(n => !_bins.HasProfile(n) && _profiles.Exists(n),
                n =>
                {
                    // Bins made here are live, unlike the generated playback bins; a profile is
                    // skipped if it already has a bin or is not in the profile source, so repeated
                    // changes add no duplicates.
                    var bin = new Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin(_profiles.GetByUUID(n));
                    bin.IsLive = true;
                    _bins.Add(bin);
                });
        }
    }
}
