using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UserDropdown : MonoBehaviour
{
    public string upgradePlanUrl = "https://www.vendor.example/en/studio-subscription-plans/";
    public CognitoHelper cognito;
    public BoolVariable isRecording;

    public StringAlwaysRaiseVariable deviceIdToRevoke;

    public UnityEvent onChangeTeam;

    public static UserDropdown I;

    private void Awake()
    {
        I = this;
    }

    public void SignOut()
    {
        if (isRecording.Value)
        {
            this.GetComponentPerformance<ShowDialog>().Show(() =>
            {
                // Both sign-out paths set deviceIdToRevoke before calling cognito.SignOut.
                deviceIdToRevoke.Value = "this_device";
                cognito.SignOut();
            }, null);
        }
        else
        {
            deviceIdToRevoke.Value = "this_device";
            cognito.SignOut();
        }
    }

    public void ChangeTeam()
    {
        if (isRecording.Value)
        {
            this.GetComponentPerformance<ShowDialog>().Show(() =>
            {
                // Capture is stopped before the onChangeTeam listeners run.
                SuitDataRecorder.I.StopCapture();
                onChangeTeam.Invoke();
            }, null);
        }
        else
        {
            onChangeTeam.Invoke();
        }
    }

    public void GotoPlansWebpage()
    {
        // A null or empty URL opens nothing.
        if (!string.IsNullOrEmpty(upgradePlanUrl))
        {
            Application.OpenURL(upgradePlanUrl);
        }
    }

    private void OnDestroy()
    {
        if (I == this)
        {
            I = null;
        }
    }
}
