/*
 * Adds, removes, toggles and clears body-model profiles for the open project, starting from a UI
 * GameObject whose parents supply the model. Each change keeps three things in step, in this
 * order: the project's defaultProfileNames list of uuids, the project stored through
 * StoreSolutionProject for the current solution, and the DataSourceBin collection. Membership of
 * the uuid list decides everything, so adding a present profile or removing an absent one returns
 * without storing or touching the bins.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
using UnityEngine;
using Bin = Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin;
using Debug = UnityEngine.Debug;

namespace Studio.Scripts.Backend
{
    [CreateAssetMenu(order = 100, fileName = "BinFunctions.asset", menuName = "Studio/Backend/Bin Functions")]
    public class BinFunctions : ScriptableObject
    {
        [SerializeField] private ProjectFileReference _currentProject;
        [SerializeField] private SolutionReference _currentSolution;
        [SerializeField] private DataSourceBin _bins;

        public void AddProfileToProject(GameObject caller)
        {
            Debug.Log("Adding profile to project");
            var model = caller.GetComponentInParentPerformance<IDataViewEntry<BodyModel>>().Value;

            // The uuid check stops duplicates in the list and a second bin for the same model.
            if (_currentProject.Value.defaultProfileNames.Contains(model.uuid))
                return;

            _currentProject.Value.defaultProfileNames.Add(model.uuid);
            global::Jalvorix.Smartsuit.Studio.StoreWarehouse.Get<global::Jalvorix.Smartsuit.Studio.StoreSolutionProject>().
                Store(_currentSolution, _currentProject.Value);
            _bins.Add(new global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin(model) {IsLive = true});
        }
        
        public void RemoveProfileFromProject(GameObject caller)
        {
            RemoveProfileFromProject(caller.GetComponentInParentPerformance<IHaveBodyModel>().Profile);
        }

        public void RemoveProfileFromProject(BodyModel model)
        {
            
            if (!_currentProject.Value.defaultProfileNames.Contains(model.uuid))
                return;
            
            _currentProject.Value.defaultProfileNames.Remove(model.uuid);
            global::Jalvorix.Smartsuit.Studio.StoreWarehouse.Get<global::Jalvorix.Smartsuit.Studio.StoreSolutionProject>().
                Store(_currentSolution, _currentProject.Value);
            _bins.RemoveWrapped(model);
        }

        public void ToggleProfileToProject(GameObject caller)
        {
            var model = caller.GetComponentInParentPerformance<IDataViewEntry<BodyModel>>().Value;
            Debug.Log($"Toggle profile: {_currentProject.Value.defaultProfileNames.Contains(model.uuid)}");
            if (_currentProject.Value.defaultProfileNames.Contains(model.uuid))
            {
                // The removal branch resolves the model again through IHaveBodyModel rather than
                // IDataViewEntry, so the caller's parents need to supply both for a toggle to
                // work.
                RemoveProfileFromProject(caller);
            }
            else
            {
                AddProfileToProject(caller);
            }
        }

        public void ClearAllChildren(GameObject caller)
        {
            // A caller without IHaveBodyModel, a null profile, or a model with no wrapping bin
            // leaves everything unchanged.
            var model = caller.GetComponentInParentPerformance<IHaveBodyModel>()?.Profile;

            if (model is { } m)
            {
                if (_bins.FindWrapped(m) is { } bin)
                    bin.ClearChildren();
            }
        }
    }
}
