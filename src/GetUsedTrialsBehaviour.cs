/*
 * Keeps a shared string list of used trial ids in step with the backend. A change to the teams
 * source, the current team id or the license starts a fresh GetUsedTrials request, and its
 * callback replaces the list contents. Listeners are added on enable and removed on disable, so
 * only an enabled instance refreshes.
 */
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Sirenix.OdinInspector;
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;

public class GetUsedTrialsBehaviour : SerializedMonoBehaviour
{
    [SerializeField] private AppSyncApi appSync;
    [SerializeField] private StudioStringData _usedTrialsIds;
    [SerializeField] private DataSourceTeams _teamsSource;
    [SerializeField] private Variable<string> _currentTeamId;
    [SerializeField] private LicenseVariable _license;

    private void OnEnable()
    {
        _teamsSource.RegisterOnChange(OnChangeRaised);
        _currentTeamId.OnChange.AddListener(OnChangeRaised);
        _license.OnChange.AddListener(OnChangeRaised);
        // Fetches once on enable so the list is filled without waiting for a change event.
        OnChangeRaised();
    }

    private void OnDisable()
    {
        _teamsSource.UnregisterOnChange(OnChangeRaised);
        _currentTeamId.OnChange.RemoveListener(OnChangeRaised);
        _license.OnChange.RemoveListener(OnChangeRaised);
    }

    private void OnChangeRaised()
    {
        GetUsedTrialsIds();
    }

    /// <summary>
    /// These overloads only adapt the event signatures, and the payload is ignored.
    /// </summary>
    private void OnChangeRaised(string str)
    {
        OnChangeRaised();
    }

    private void OnChangeRaised(TeamLicense license)
    {
        OnChangeRaised();
    }


    private void GetUsedTrialsIds()
    {
        if (appSync != null)
        {
            appSync.GetUsedTrials(trialIds =>
            {
                // A null result empties the list rather than keeping stale ids.
                if (trialIds == null)
                {
                    _usedTrialsIds.Clear();
                    return;
                }
                _usedTrialsIds.SyncWith(trialIds);
            });
        }
    }
}
