/*
 * Tracks whether this machine holds one of the user's device slots in the selected non-personal
 * team, and claims, releases or reports the loss of that slot. Start settles a device identifier
 * and attaches listeners to shared variables. Session and team changes then start device-list
 * fetches, the device-change subscription and ProcessDeviceAccess. Fetched and pushed lists are
 * cached in userDevicesData. ProcessDeviceAccess reads that cache and either invokes access for
 * this device or calls HandleNoDeviceAccess, which stops capture and shows team selection. Update
 * drives the refetch, retry and error-clearing timers, all measured in Time.realtimeSinceStartup,
 * with -1 meaning unset.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;
using Environment = System.Environment;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit3.dev.scripts.Shared;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace NorreNix
{
    /// <summary>
    /// Derives from Threadable for AddTaskToMainThread, which the subscription callback uses to
    /// move its work onto the main thread.
    /// </summary>
    public class UserDevicesManager : Threadable
    {
        /// <summary>
        /// Seconds an error stays in deviceAccessError before Update clears it; with the default of
        /// 10, an error set at realtime 100 is cleared on the first frame after 110.
        /// </summary>
        public float showErrorsSeconds = 10f;
        public UserSessionVariable session;

        public Jalvorix.Smartsuit.Studio.AppSyncApi appSync;
        public StringAlwaysRaiseVariable currentTeamId;

        public DataSourceUserDevices userDevicesData;
        public DataSourceTeams teamsData;

        public BoolVariable showTeamSelectionPanel;
        
        //However, we may have some UI for the user in the studio that could invoke and revoke the device:
        public BoolVariable invokeDeviceVariable;
        /// <summary>
        /// Writing a device id revokes that device in the current team; the literal "this_device"
        /// is mapped to this machine's id.
        /// </summary>
        public StringAlwaysRaiseVariable deviceIdToRevoke;
        /// <summary>
        /// Writing a device id asks the server to send a revoke request for it in the current team;
        /// deviceIdRevokeRequestSent receives the device id from the returned request.
        /// </summary>
        public StringAlwaysRaiseVariable deviceIdToRequestRevoke; 
        public StringAlwaysRaiseVariable deviceIdRevokeRequestSent;

        /// <summary>
        /// Writing a team id here releases this machine's slot in that team rather than in the
        /// current one.
        /// </summary>
        public StringVariable teamIdToRevoke;
        /// <summary>
        /// Empty means no error; failed revoke calls set it and Update clears it.
        /// </summary>
        public StringVariable deviceAccessError;  
        
        [SerializeField]
        private UnityEvent _onNoDeviceAccess;
        [SerializeField]
        private UnityEvent _onRevokeRequest;

        /// <summary>
        /// Created in Start, so Update and the fetch paths depend on Start having run; Update polls
        /// ShouldRetry to re-run the fetch after a failure called Schedule.
        /// </summary>
        private Jalvorix.Smartsuit.Studio.RetryScheduler retryScheduler;
        /// <summary>
        /// Identifier under which this machine claims slots; set once in Start and compared against
        /// device_id in every access check.
        /// </summary>
        private string thisDeviceId;

        //------------------------------------------------------------------
        //fetching devices
        private float timeNextDeviceFetch = -1f;
        /// <summary>
        /// A successful fetch at realtime 50 arms the next periodic fetch at 50 + 10 * 60 = 650.
        /// </summary>
        private const int fetchDeviceIntervalMinutes = 10;

        //------------------------------------------------------------------
        //subscription updates
        private string deviceSubscription; 
        
        //------------------------------------------------------------------
        private float timeIgnoreNoAccess = -1f;
        /// <summary>
        /// Set together with deviceAccessError so Update knows when to clear the message.
        /// </summary>
        private float timeToClearErrors = -1f;

        //------------------------------------------------------------------
        // startup

        private void Start()
        {
            // Clears any error left in the shared variable before listeners are attached.
            deviceAccessError.Value = "";

            retryScheduler = new Jalvorix.Smartsuit.Studio.RetryScheduler(typeof(UserDevicesManager).Name);
            // Prefers the MAC address, then a stored id, then a new GUID. The GUID is saved so
            // later runs reuse it; if the StoreUserSession lookup is null, nothing is saved.
            thisDeviceId = MacAddressUtils.GetMostReliableMAC();

            if (string.IsNullOrEmpty(thisDeviceId))
            {
                thisDeviceId = StoreWarehouse.Get<StoreUserSession>()?.LoadDeviceId();
                if (string.IsNullOrEmpty(thisDeviceId))
                {
                    thisDeviceId = Guid.NewGuid().ToString();
                    StoreWarehouse.Get<StoreUserSession>()?.SaveDeviceId(thisDeviceId);
                }
            }

            // Listeners are attached only after thisDeviceId is settled, since every handler uses
            // it.
            session.OnChange.AddListener(OnUserSessionChange);
            currentTeamId.OnChange.AddListener(OnTeamChange);
            invokeDeviceVariable.OnChange.AddListener(OnInvokeDevice);
            deviceIdToRevoke.OnChange.AddListener(OnDeviceIdToRevoke);
            deviceIdToRequestRevoke.OnChange.AddListener(OnDeviceIdToRequestRevoke);
            
            teamIdToRevoke.OnChange.AddListener(OnTeamIdToRevoke);
        }

        /// <summary>
        /// Returns true only when the override or current team id is found in teamsData with a type
        /// other than "PERSONAL". An unknown id gives false, and so does an empty current id with
        /// no override.
        /// </summary>
        private bool CurrentTeamIsNotPersonal(string overrideTeamId = null)
        {
            if (string.IsNullOrEmpty(currentTeamId.Value) && overrideTeamId == null)
            {
                return false;
            }

            var teamId = overrideTeamId ?? currentTeamId.Value;

            foreach (var team in teamsData)
            {
                if (team.team_id == teamId)
                {
                    return team.type != "PERSONAL";
                }
            }

            return false;
        }
        
        //------------------------------------------------------------------
        // events

        private void OnUserSessionChange(UserSession newSession)
        {
            Debug.Log("UserDevicesManager -> OnUserSessionChange");
            // Drops retries left over from the previous session before fetching for the new one.
            retryScheduler.Reset();
            FetchUserDevices();

            // Personal teams need no device subscription, so an existing one is stopped; otherwise
            // SubscribeToDeviceEvents replaces any existing one.
            if (teamsData.IsPersonal(currentTeamId.Value))
            {
                if (deviceSubscription != null)
                {
                    StopDeviceSubscription();
                }
            }
            else
            {
                SubscribeToDeviceEvents();
            }
        }
        
        private void OnTeamChange(string teamId)
        {
            Debug.Log("UserDevicesManager -> OnTeamChange");
            // Subscribes only when appSync reports no subscription, so switching teams keeps a
            // live one. It then re-checks access against the cached list for the new team.
            if (appSync.HasSubscription() == false && teamsData.IsPersonal(currentTeamId.Value) == false)
            {
                SubscribeToDeviceEvents();
            }
            
            ProcessDeviceAccess();
        }
        
        private void OnInvokeDevice(bool invoke)
        {
            if (invoke)
            {
                // Reset to false first so that setting it to true again raises another change.
                invokeDeviceVariable.Value = false;
                InvokeDeviceAccess(true);
            }
        }

        private void OnDeviceIdToRevoke(string deviceId)
        {
            RevokeDeviceAccess(deviceId);
        }

        private void OnDeviceIdToRequestRevoke(string deviceId)
        {
            Debug.LogWarning("OnDeviceIdToRequestRevoke: device: " + deviceId);
            // Requests are sent only for a non-empty, non-personal current team; a null request in
            // the callback means the call failed and shows an error for showErrorsSeconds.
            if (string.IsNullOrEmpty(currentTeamId.Value))
            {
                Debug.LogError("currentTeamId null in OnDeviceIdToRequestRevoke");
                return;
            }

            if (teamsData.IsPersonal(currentTeamId.Value))
            {
                return;
            }
            
            appSync.RevokeDeviceRequest(currentTeamId.Value, deviceId, request =>
            {
                if (request == null)
                {
                    Debug.LogWarning("Returned request from RevokeDeviceRequest is null. Timeout / error occured?");
                    deviceAccessError.Value = "Failed to send revoke request. Please check your internet connection";
                    timeToClearErrors = Time.realtimeSinceStartup + showErrorsSeconds;
                    return;
                }

                deviceIdRevokeRequestSent.Value = request.device_id;
            });
        }
        
        private void OnTeamIdToRevoke(string teamId)
        {
            // Releases this machine, not a chosen device, from the given team.
            RevokeDeviceAccess(thisDeviceId, teamId);
        }

        //------------------------------------------------------------------
        // logic

        private void FetchUserDevices()
        {
            // Both userId and accessToken are needed; without them no fetch is made and no timer
            // is changed.
            if (string.IsNullOrEmpty(session.Value?.userId) || string.IsNullOrEmpty(session.Value?.accessToken) )
            {
                return;
            }
            
            // Disarmed so Update does not start a second fetch while this one is pending; only a
            // successful response re-arms it.
            timeNextDeviceFetch = -1f;
            
            Debug.Log("Fetching user devices");
            appSync.ListUserDevices(null, userDevices =>
            {
                if (userDevices == null)
                {
                    Debug.LogWarning("userDevices NULL (timeout?)");
                    // On failure, if the cached entry for the current team is full and lacks this
                    // device, access is treated as lost and no retry is scheduled; otherwise a
                    // retry is scheduled.
                    if (!string.IsNullOrEmpty(currentTeamId.Value) && DeviceListFetchedAndFull(currentTeamId.Value))
                    {
                        //if we timed out and the known list is full without this device, we have no access
                        HandleNoDeviceAccess();
                        return;
                    }

                    retryScheduler.Schedule();
                    return;
                }
                
                retryScheduler.Reset();
                timeNextDeviceFetch = Time.realtimeSinceStartup + fetchDeviceIntervalMinutes * 60f;
                
                Debug.Log($"userDevices count: {userDevices.Count}");

                // Replaces the whole cache before re-evaluating, so entries the server no longer
                // returns are dropped.
                userDevicesData.ResetRange(userDevices);
                ProcessDeviceAccess();
            });
        }
        
        /// <summary>
        /// Has three outcomes for the current non-personal team. If this device is listed, access
        /// is re-invoked. If the list is missing or has a free slot, a claim is attempted. Example:
        /// limit 3 with two other devices gives a claim; three other devices gives
        /// HandleNoDeviceAccess.
        /// </summary>
        private void ProcessDeviceAccess()
        {
            if (string.IsNullOrEmpty(session.Value?.userId) || string.IsNullOrEmpty(currentTeamId.Value) || teamsData.IsPersonal(currentTeamId.Value))
            {
                return;
            }
            
            if (DeviceHasAccess(currentTeamId.Value))
            {
                //we have access, make sure it is invoked (in case it is in a inactive state
                InvokeDeviceAccess();
                return;
            }
            
            //device list not fetched until yet, wait for it - just to be sure we got the device list
            if (!DeviceListFetchedAndFull(currentTeamId.Value))
            {
                InvokeDeviceAccess();   //just in case the list is NOT fetched and this device is in it
                return;
            }

            HandleNoDeviceAccess();
        }
        
        private bool DeviceHasAccess(string teamId)
        {
            // Callers check session.Value.userId first, since it is dereferenced here. Only the
            // first entry matching the user and team is examined, because of the break.
            foreach (var userDevice in userDevicesData.DataList)
            {
                if (userDevice.user_id == session.Value.userId && userDevice.team_id == teamId)
                {
                    foreach (var rmpDevice in userDevice.devices)
                    {
                        if (rmpDevice.device_id == thisDeviceId)
                        {
                            return true;
                        }
                    }
                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// True only when an entry for the user and team exists, lacks this device and has Count
        /// &gt;= device_limit. Example: limit 2 with devices A and B, and this device C, gives
        /// true. With no entry yet it gives false, so an unfetched list never denies access.
        /// </summary>
        private bool DeviceListFetchedAndFull(string teamId)
        {
            foreach (var userDevice in userDevicesData.DataList)
            {
                if (userDevice.user_id == session.Value.userId && userDevice.team_id == teamId)
                {
                    foreach (var rmpDevice in userDevice.devices)
                    {
                        if (rmpDevice.device_id == thisDeviceId)
                        {
                            return false;
                        }
                    }
                    return userDevice.devices.Count >= userDevice.device_limit;
                }
            }

            return false;
        }
        
        //----------------------------------------------------------
        // actions
        
        private void InvokeDeviceAccess(bool invokeSuccessEvent = false)
        {
            if (string.IsNullOrEmpty(currentTeamId.Value) || teamsData.IsPersonal(currentTeamId.Value))
            {
                return;
            }

            Debug.Log("InvokeDeviceAccess: team: " + currentTeamId.Value + ", device: " + thisDeviceId);
            
            // On a null result with INVOKE_DEVICE_FAILED_CONDITION, the list is refetched so
            // ProcessDeviceAccess can decide again with fresh data. Other failures are dropped.
            appSync.InvokeDeviceAccess(currentTeamId.Value, thisDeviceId, Environment.MachineName, (devices, result) =>
            {
                if (devices == null)
                {
                    Debug.LogWarning("Returned devices from InvokeDeviceAccess is null. Timeout / error occured?");
                    if (result == AppSyncApi.RmpApiResult.INVOKE_DEVICE_FAILED_CONDITION)
                    {
                        FetchUserDevices();
                    }

                    return;
                }
                
                // Any entry GetIndex matches is removed silently, then the returned entry is
                // added, leaving one entry for it.
                int index = userDevicesData.GetIndex(devices.AsValue());
                if (index >= 0)
                {
                    Debug.Log("Updating invoked device");
                    userDevicesData.RemoveSilent(userDevicesData.Data[index]);
                }
                
                userDevicesData.Add(devices);
            });
        }

        private void RevokeDeviceAccess(string deviceId, string teamId = null)
        {
            // Lets UI revoke this machine without knowing its identifier.
            if (deviceId == "this_device")
            {
                deviceId = thisDeviceId;
            }

            if (teamId == null)
            {
                teamId = currentTeamId.Value;
            }
            
            if (teamsData.IsPersonal(teamId))
            {
                return;
            }

            // Revoking this machine's slot in the current team opens a 10-second window in which
            // subscription pushes skip the access check, so its own revoke does not trigger
            // HandleNoDeviceAccess.
            if (deviceId == thisDeviceId && teamId == currentTeamId.Value)
            {
                timeIgnoreNoAccess = Time.realtimeSinceStartup + 10f;
            }
            
            Debug.Log("RevokeDeviceAccess: team: " + teamId + ", device: " + deviceId);
            appSync.RevokeDeviceAccess(teamId, deviceId, devices =>
            {
                if (devices == null)
                {
                    Debug.LogWarning("Returned devices from RevokeDeviceAccess is null. Timeout / error occured?");
                    // Errors are shown only when revoking another device; failures for this
                    // machine, as on quit, stay silent.
                    if (deviceId != thisDeviceId)
                    {
                        deviceAccessError.Value = "Failed to revoke device. Please check your internet connection";
                        timeToClearErrors = Time.realtimeSinceStartup + showErrorsSeconds;
                    }
                    return;
                }

                // Only revokes of other devices update the cache here. The matching entry's device
                // list is replaced in place, and ForceNotify is called afterwards so listeners see
                // the new list.
                if (deviceId != thisDeviceId)
                {
                    int index = userDevicesData.GetIndex(devices.AsValue());
                    if (index >= 0)
                    {
                        Debug.Log("Updating revoked device");
                        userDevicesData.Data[index].devices = devices.devices;

                        if (deviceId != thisDeviceId)
                        {
                            userDevicesData.ForceNotify(); 
                        }
                    }
                }
            });
        }

        private void HandleNoDeviceAccess()
        {
            // Nothing is stopped or shown while the current team is personal.
            if (teamsData.IsPersonal(currentTeamId.Value))
            {
                return;
            }

            Debug.LogWarning("HandleNoDeviceAccess");
            // Capture is stopped before the team selection panel is shown.
            SuitDataRecorder.I.StopCapture();

            showTeamSelectionPanel.Value = true;
            // Marks the variable initialized if it was not already.
            if (!showTeamSelectionPanel.IsInitialized())
            {
                showTeamSelectionPanel.MarkInitialized();
            }
            
            _onNoDeviceAccess.Invoke();
        }
        
        private void SubscribeToDeviceEvents()
        {
            // Any previous subscription is stopped first, so at most one device subscription is
            // requested at a time.
            if (deviceSubscription != null)
            {
                StopDeviceSubscription();
            }
            
            if (string.IsNullOrEmpty(session.Value?.userId) || string.IsNullOrEmpty(session.Value?.accessToken) )
            {
                return;
            }
            
            appSync.SubscribeToDeviceAccessChanges(session.Value.userId, subscription =>
            {
                if (subscription == null)
                {
                    Debug.LogWarning("Failed to subscribe to device changes subscription");
                    return;
                }

                // The handle is kept so StopDeviceSubscription can unsubscribe it later.
                deviceSubscription = subscription;
                Debug.Log("Did subscribe to: " + subscription);
            }, updatedDevices =>
            {
                // Pushed updates are queued onto the main thread before they touch the cache or
                // shared variables.
                AddTaskToMainThread(() =>
                {
                    Debug.Log("Received onChangedDeviceAccess event");
                    // Pushes are ignored when logged out or when they belong to another user.
                    if (string.IsNullOrEmpty(session.Value?.userId) || updatedDevices.user_id != session.Value.userId)
                    {
                        return;
                    }
                    
                    int index = userDevicesData.GetIndex(updatedDevices.AsValue());
                    if (index >= 0)
                    {
                        Debug.Log("Updated UserDevices based on subscription");
                        userDevicesData.RemoveSilent(userDevicesData.Data[index]);
                    }

                    userDevicesData.Add(updatedDevices);

                    // Inside the ignore window the cache is still updated but the access check is
                    // skipped. Once the window has passed, the window is reset to -1.
                    if (timeIgnoreNoAccess > 0f)
                    {
                        if (Time.realtimeSinceStartup < timeIgnoreNoAccess)
                        {
                            return;
                        }

                        timeIgnoreNoAccess = -1f;
                    }
                    
                    // Only a push for the current team can end access. Example: current team T,
                    // push for T listing A and B while this machine is C, gives
                    // HandleNoDeviceAccess.
                    if (!string.IsNullOrEmpty(currentTeamId?.Value) && updatedDevices.team_id == currentTeamId.Value) 
                    {
                        bool hasDevice = false;
                        foreach (var rmpDevice in updatedDevices.devices)
                        {
                            if (rmpDevice.device_id == thisDeviceId)
                            {
                                hasDevice = true;
                                break;
                            }
                        }

                        if (!hasDevice)
                        {
                            HandleNoDeviceAccess();
                            return;
                        }
                    }
                });
            });
        }
        
        private void Update()
        {
            // Runs the base class's per-frame work before this class's timers.
            base.Update();

            if (timeToClearErrors > 0f)
            {
                if (Time.realtimeSinceStartup > timeToClearErrors)
                {
                    timeToClearErrors = -1;
                    deviceAccessError.Value = "";
                }
            }
            
            // Fires on a due retry or once the periodic timer passes. FetchUserDevices sets
            // timeNextDeviceFetch to -1, so each armed timer triggers only one fetch.
            if (retryScheduler.ShouldRetry() || (timeNextDeviceFetch > -1f && Time.realtimeSinceStartup > timeNextDeviceFetch))
            {
                FetchUserDevices();
            }
        }

        private void OnApplicationQuit()
        {
            // Releases this machine's slot in the current team on quit, then stops all
            // subscriptions.
            RevokeDeviceAccess(thisDeviceId);
            StopSubscriptions();
        }

        /// <summary>
        /// As an async void method it returns to its caller before the unsubscribe completes.
        /// </summary>
        private async void StopDeviceSubscription()
        {
            await appSync.Unsubscribe(deviceSubscription);
        }
        
        private async void StopSubscriptions()
        {
            await appSync.StopAllSubscriptions();
        }
    }
}
