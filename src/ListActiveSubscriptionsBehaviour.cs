/*
 * Keeps a shared collection of the current team's active subscriptions in step with the backend.
 * It refetches whenever the teams, the current team id, the used trial ids or the license change,
 * and once on enable. Listeners are removed on disable. StartTrial asks the backend to start a pro
 * plan trial for the current team and, on success, refreshes subscriptions, teams and license.
 */
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Sirenix.OdinInspector;
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;

[CreateAssetMenu(menuName = "Studio/Functions/Active Subscriptions backend", fileName = "ActiveSubscriptions.asset")]
public class ListActiveSubscriptionsBehaviour : SerializedMonoBehaviour
{
    [SerializeField] private AppSyncApi appSync;
    [SerializeField] private StudioDataSource<RmpSubscription> _activeSubscriptions;
    [SerializeField] private StudioStringData _usedTrialsIds;
    [SerializeField] private DataSourceTeams _teamsSource;
    [SerializeField] private Variable<string> _currentTeamId;
    [SerializeField] private LicenseVariable _license;

    private void OnEnable()
    {
        _teamsSource.RegisterOnChange(OnChangeRaised);
        _currentTeamId.OnChange.AddListener(OnChangeRaised);
        _usedTrialsIds.RegisterOnChange(OnChangeRaised);
        _license.OnChange.AddListener(OnChangeRaised);
        OnChangeRaised();
    }

    private void OnDisable()
    {
        _teamsSource.UnregisterOnChange(OnChangeRaised);
        _currentTeamId.OnChange.RemoveListener(OnChangeRaised);
        _usedTrialsIds.UnregisterOnChange(OnChangeRaised);
        _license.OnChange.RemoveListener(OnChangeRaised);
    }

    private void OnChangeRaised()
    {
        ListActiveSubscriptions();
    }

    private void OnChangeRaised(string str)
    {
        OnChangeRaised();
    }

    private void OnChangeRaised(TeamLicense license)
    {
        OnChangeRaised();
    }

    public void StartTrial()
    {
        // The trial is started for the team id read at call time, and nothing further happens when
        // success is false.
        appSync.StartProPlanTrial(_currentTeamId.Value, (success) => {
            if(success)
            {
                ListActiveSubscriptions();
                // Both managers are looked up in the scene on each successful trial start, so one
                // of each must be present at that moment.
                FindObjectOfType<UserSessionManager>().RefreshTeams();
                FindObjectOfType<LicenseManager>().RefreshLicense();
            }
        });
    }

    private void ListActiveSubscriptions()
    {
        if (appSync != null)
        {
            // The request is scoped to the current team id, so a team switch triggers a new fetch
            // through the listeners.
            appSync.GetActiveSubscriptions(_currentTeamId.Value, subscriptions =>
            {
                // A null result from the backend empties the collection rather than leaving stale
                // subscriptions; otherwise SyncWith aligns it with the returned list.
                if (subscriptions == null)
                {
                    _activeSubscriptions.Clear();
                    return;
                }
                _activeSubscriptions.SyncWith(subscriptions);
            });
        }
    }
}
