/*
 * Asks the AppSync API to start a Pro plan trial for the team id held in _currentTeamId. The
 * callback's boolean result is logged, then decides whether onSuccess or onFailure is invoked.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.Events;
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio
{
    public class ForwardStartTrialRequest : SerializedMonoBehaviour {

        [SerializeField] AppSyncApi appSync = null;
        [SerializeField] Variable<string> _currentTeamId = null;
        [SerializeField] private UnityEvent onSuccess = null;
        [SerializeField] private UnityEvent onFailure = null;

        public void ForwardRequest()
        {
            appSync.StartProPlanTrial(_currentTeamId.Value, success =>
            {
                Debug.Log("Request to start Pro plan trial was:" + success);

                if (success)
                {
                    onSuccess.Invoke();
                }
                else
                {
                    onFailure.Invoke();
                }
            });
        }
    }
}
