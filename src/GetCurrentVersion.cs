/*
 * On start, asks the remote API for the latest published Studio version. When that version is
 * newer than SmartsuitStudioVersion.SimpleVersion, it raises the inspector-wired _newVersion
 * event; otherwise it only logs.
 */
#nullable enable
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;
using UnityEngine.Events;

public class GetCurrentVersion : MonoBehaviour
{
    [SerializeField] private UnityEvent _newVersion;
    void Start()
    {
        var api = new PublicAppSyncApi("appsync.example");
        api.GetCurrentStudioVersion(version =>
        {
            // A null result means the request gave no version, and no event is raised.
            if (version == null)
            {
                Debug.LogWarning("Error retrieving current Studio version");
                return;
            }

            
            // Major, minor and patch are narrowed to bytes and the first element of release
            // becomes the fourth part, so the comparison below uses HubVersion ordering.
            var smartsuitStudioVersion = new HubVersion((byte)version.major, (byte)version.minor, (byte)version.patch, version.release[0]);
            Debug.LogWarning($"Current version: {smartsuitStudioVersion} == {SmartsuitStudioVersion.SimpleVersion}");
            if (smartsuitStudioVersion > SmartsuitStudioVersion.SimpleVersion)
            {
                Debug.LogWarning($"New version: {version}");
                _newVersion.Invoke();
            }
            else
            {
                Debug.LogWarning($"Studio is up-to-date");
            }
        });
    }
}
