/*
 * Keeps the active license in step with the user session and selected team. On sign-in it first
 * applies a license string stored for that user, if the time-tamper check passes. It then fetches
 * a fresh string through AppSync, parses it against the user id, and publishes the matching team
 * or personal license and its feature values into shared variables. Listeners registered in Awake
 * drive most of the work. Update polls two retry schedulers: one re-fetches after an empty result,
 * the other toggles attemptSignIn when the next expiry check is due. The tamper detector's time
 * log is saved on quit and reloaded before any stored license is used.
 */
using System;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Networking;
using Studio.Scripts.Definitions;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace NorreNix
{
    public class LicenseManager : MonoBehaviour
    {
        public UserSessionVariable session;
        public DataSourceLicenses licenses;
        public LicenseVariable license;
        public CognitoConfigVariable cognitoConfig;
        public AppSyncApi appSync;
        public StringAlwaysRaiseVariable currentTeamId;
        public BoolVariable fetchLicense;
        public BoolVariable isFetchingLicense;
        public BoolVariable showTeamSelectionPanel;
        public BoolVariable checkValidLicense;
        public BoolVariable attemptSignIn;
        public StudioGlobalState faceLicenseComparator;
        public BoolVariable faceLicenseActive;
        public IntVariable allowedFaceInputs;
        public IntVariable expiredLicenseTtl;
        public IntVariable unityForward;
        public IntVariable unrealForward;
        public IntVariable motionBuilderForward;
        public IntVariable icloneForward;
        public IntVariable isadoraForward;
        public IntVariable siemensJackForward;
        public IntVariable customForward;
        public IntVariable mayaForward;
        public IntVariable blenderForward;
        public IntVariable allowedForwardApplications;
        private LicenseParser parser;
        private LicenseFile licenseFile;
        private string jwtKeys;
        /// <summary>
        /// User whose stored license was last loaded; the stored copy is reloaded only when a
        /// different non-empty user id arrives.
        /// </summary>
        private string lastUserId = null;
        /// <summary>
        /// Last non-empty string passed to UpdateLicense, recorded before parsing; it is re-applied
        /// as a stored license when the current team's license is found expired.
        /// </summary>
        private string lastLicenseStr = null;
        private bool updatePending = false;
        private RetryScheduler retryLicenseScheduler;
        /// <summary>
        /// Times the next expiry check; it is reset whenever a remote license is applied or expiry
        /// is hit, so the next check can schedule afresh.
        /// </summary>
        private RetryScheduler checkValidLicenseScheduler;
        private SystemTimeTamperDetector systemTimeTamperDetector;
        public ShowDialog licenseDialog;
        /// <summary>
        /// Thresholds must stay in descending order: [0] opens the warning window, the last entry
        /// switches to a dialog, and the next-check loop relies on the order.
        /// </summary>
        private int[] showLicenseNotificationSec = new int[] { 30 * 60, 10 * 60, 2 * 60 }; // Show notification based on remaining time in seconds

        private void Awake()
        {
            parser = new LicenseParser();
            isFetchingLicense.Value = false;
            // -1 is the same value set on sign-out, meaning no parsed license file has supplied an
            // expiry TTL.
            expiredLicenseTtl.Value = -1;
            licenses.Clear();
            retryLicenseScheduler = new RetryScheduler("FetchLicense");
            checkValidLicenseScheduler = new RetryScheduler("CheckValidLicense");

            systemTimeTamperDetector = new SystemTimeTamperDetector();

            session.OnChange.AddListener(OnUserSessionChange);
            currentTeamId.OnChange.AddListener(OnTeamChange);
            fetchLicense.OnChange.AddListener(OnFetchLicense);
            checkValidLicense.OnChange.AddListener(OnCheckValidLicense);
        }

        /// <summary>
        /// A null licenseVal, or a feature the license lacks, leaves that feature's variable at 0.
        /// faceLicenseActive is evaluated last, after every feature variable has been updated.
        /// </summary>
        private void setLicense(TeamLicense licenseVal)
        {
            license.Value = licenseVal;
            allowedFaceInputs.Value = license?.Value?.GetFeature(FeatureType.FACE_TRACKING_INPUTS)?.value ?? 0;
            unityForward.Value = license?.Value?.GetFeature(FeatureType.UNITY_FORWARD)?.value ?? 0;
            unrealForward.Value = license?.Value?.GetFeature(FeatureType.UNREAL_FORWARD)?.value ?? 0;
            motionBuilderForward.Value = license?.Value?.GetFeature(FeatureType.MOTIONBUILDER_FORWARD)?.value ?? 0;
            icloneForward.Value = license?.Value?.GetFeature(FeatureType.ICLONE_FORWARD)?.value ?? 0;
            isadoraForward.Value = license?.Value?.GetFeature(FeatureType.ISADORA_FORWARD)?.value ?? 0;
            siemensJackForward.Value = license?.Value?.GetFeature(FeatureType.SIEMENSJACK_FORWARD)?.value ?? 0;
            customForward.Value = license?.Value?.GetFeature(FeatureType.CUSTOM_FORWARD)?.value ?? 0;
            mayaForward.Value = license?.Value?.GetFeature(FeatureType.MAYA_FORWARD)?.value ?? 0;
            allowedForwardApplications.Value = license?.Value?.GetFeature(FeatureType.ALLOWED_FORWARD_APPLICATIONS_NUMBER)?.value ?? 0;
            blenderForward.Value = license?.Value?.GetFeature(FeatureType.BLENDER_FORWARD)?.value ?? 0;
            faceLicenseActive.Value = faceLicenseComparator.Pass();
        }

        /// <summary>
        /// The stored license is applied with isStored true, so it is neither saved back nor able
        /// to force a team switch. A session carrying an access token always triggers a remote
        /// fetch, even for the same user.
        /// </summary>
        private void OnUserSessionChange(UserSession newSession)
        {
            Debug.Log("LicenseManager -> OnUserSessionChange");
            retryLicenseScheduler.Reset();
            var newUser = session.Value?.userId;
            if (!string.IsNullOrEmpty(newUser))
            {
                if (lastUserId == null || session.Value.userId != lastUserId)
                {
                    lastUserId = session.Value.userId;

                    // The detector is initialised once per run, from the saved time log, on the
                    // first signed-in user.
                    if (!systemTimeTamperDetector.Initialized)
                    {
                        systemTimeTamperDetector.Init(StoreWarehouse.Get<StoreLicense>().LoadTimeLog());
                    }

                    // If the detector reports invalid, the stored copy is skipped and only a
                    // remote fetch can supply a license.
                    if (systemTimeTamperDetector.Valid)
                    {
                        string licenseStr = StoreWarehouse.Get<StoreLicense>().Load(session.Value?.userId);
                        UpdateLicense(licenseStr, true);
                    }
                }
            }
            else
            {
                // Sign-out clears the user, license, parsed file and expiry TTL, so the next
                // sign-in reloads from storage.
                lastUserId = null;
                setLicense(null);
                licenseFile = null;
                expiredLicenseTtl.Value = -1;
            }

            if (!string.IsNullOrEmpty(newSession?.accessToken))
            {
                FetchLicense();
            }
        }

        /// <summary>
        /// An empty team id changes nothing. Without a parsed file nothing changes either, and
        /// UpdateLicense picks the team once a file arrives. Unlike UpdateLicense, a missing team
        /// license here only clears the license and does not open team selection.
        /// </summary>
        private void OnTeamChange(string teamId)
        {
            if (!string.IsNullOrEmpty(teamId))
            {
                if (licenseFile != null)
                {
                    int index = licenseFile.licenses.FindIndex(x => x.team != null && x.team == teamId);
                    if (index < 0)
                    {
                        Debug.LogError("OnTeamChange: Failed to find Studio license. License count: " + licenseFile.licenses.Count);
                        setLicense(null);
                    }
                    else
                    {
                        setLicense(licenseFile.licenses[index]);
                    }
                }
            }
        }

        /// <summary>
        /// The bool value is ignored; any change acts as a fetch request, dropped while a fetch is
        /// in flight or without both user id and access token.
        /// </summary>
        private void OnFetchLicense(bool val)
        {
            if (isFetchingLicense.Value)
            {
                return;
            }

            if (string.IsNullOrEmpty(session.Value?.userId) || string.IsNullOrEmpty(session.Value.accessToken))
            {
                return;
            }

            FetchLicense();
        }

        private void OnCheckValidLicense(bool val)
        {
            Debug.LogWarning("OnCheckValidLicense 1");
            if (string.IsNullOrEmpty(session.Value?.userId))
            {
                return;
            }

            // Execution continues after this, so the expiry check below still runs.
            if (!string.IsNullOrEmpty(currentTeamId.Value) && license.Value == null)
            {
                // Current team is invalid and user is no longer allowed to be using the Studio
                HandleMissingLicense();
            }

            if (licenseFile.teamExpiryTime.ContainsKey(currentTeamId.Value) && license.Value != null)
            {
                double unixTimestamp = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                var teamExpires = licenseFile.teamExpiryTime[currentTeamId.Value];
                // Seconds remaining, truncated to whole seconds. For example, an expiry 1500 s
                // ahead gives 1500, inside the 1800 s warning window but above 120 s, so a 10 s
                // notification saying 25 minutes is shown rather than the dialog.
                int timeLeft = teamExpires - (int)unixTimestamp;
                if (timeLeft < 0)
                {
                    checkValidLicenseScheduler.Reset();
                    Debug.LogWarning("Expired license(s) found.");
                    // Re-parsing the last string as stored refreshes licenseFile and the license
                    // list without saving; the license is then cleared and team selection forced.
                    UpdateLicense(lastLicenseStr, true);
                    setLicense(null);
                    HandleMissingLicense();
                    return;
                }
                // Rounded up, so 61 s reads as 2 minutes and 1 s as 1 minute.
                int timeLeftMin = Mathf.CeilToInt(timeLeft / 60f);

                // ttl is converted from seconds to hours and rounded up, e.g. 86000 s gives 23.9,
                // shown as 24.
                double hoursPassedSinceStart = license.Value.ttl / 3600f;
                int hoursPassedCeiling = Mathf.CeilToInt((float)hoursPassedSinceStart);

                if (timeLeft < showLicenseNotificationSec[0])
                {
                    Debug.LogWarning($"Licence(s) near expiry found. Current team license expiring in {timeLeft} seconds");
                    if (timeLeft < showLicenseNotificationSec[showLicenseNotificationSec.Length - 1])
                    {
                        licenseDialog.body = $"Your license will expire in {timeLeftMin} minute{(timeLeftMin > 1 ? "s" : "")} as you have been offline for nearly {hoursPassedCeiling} hours. Go online to reactivate.";
                        licenseDialog.Show(null, null);
                    }
                    else
                    {
                        var notificationVal = $"Your license will expire in {timeLeftMin} minute{(timeLeftMin > 1 ? "s" : "")} as you have been offline for nearly {hoursPassedCeiling} hours.";
                        NotificationManager.I.ShowNotification(new NotificationOptions(notificationVal, 10f));
                    }
                }

                // The next check lands when timeLeft falls to the first threshold below it. With
                // 1500 s left, 1500 > 600 gives a check in 900 s. With 100 s left, no threshold is
                // smaller, so the check comes at 101 s, just after expiry.
                if (!checkValidLicenseScheduler.IsActive)
                {
                    // Next time to show notification
                    float nextCheck = timeLeft + 1;
                    for (int i = 0; i < showLicenseNotificationSec.Length; i++)
                    {
                        if (timeLeft > showLicenseNotificationSec[i])
                        {
                            nextCheck = timeLeft - showLicenseNotificationSec[i];
                            break;
                        }
                    }
                    Debug.LogWarning($"Checking for active license again in {nextCheck} seconds");
                    checkValidLicenseScheduler.Schedule(nextCheck);
                }
            }
        }

        /// <summary>
        /// Public entry point that skips OnFetchLicense's in-flight and session checks.
        /// </summary>
        public void RefreshLicense()
        {
            FetchLicense();
        }

        /// <summary>
        /// isFetchingLicense is raised before the request and cleared in the callback, gating
        /// OnFetchLicense meanwhile. An empty reply schedules a retry that Update turns into
        /// another fetch. A non-empty one is applied as remote, so it is saved and can force a team
        /// switch.
        /// </summary>
        private void FetchLicense()
        {
            Debug.Log("Fetching license");
            isFetchingLicense.Value = true;
            appSync.GetLicense(licenseStr =>
            {
                isFetchingLicense.Value = false;
                if (!string.IsNullOrEmpty(licenseStr))
                {
                    retryLicenseScheduler.Reset();
                    UpdateLicense(licenseStr, false);
                }
                else
                {
                    retryLicenseScheduler.Schedule();
                }

            });
        }

        /// <summary>
        /// An empty string leaves all state unchanged. A parse failure still overwrites licenseFile
        /// with null. A current team id selects that team's license; otherwise the first license of
        /// type personal is used.
        /// </summary>
        private void UpdateLicense(string licenseStr, bool isStored = false)
        {
            Debug.Log($"LicenseManager -> UpdateLicense(stored: {isStored}");
            if (string.IsNullOrEmpty(licenseStr))
            {
                return;
            }
            lastLicenseStr = licenseStr;
            licenseFile = parser.Parse(licenseStr, session.Value?.userId);
            if (licenseFile == null)
            {
                Debug.LogError("Failed to parse license file");
                return;
            }

            // Only a remote license restarts expiry checking, because it brings a new expiry time.
            if (!isStored)
            {
                checkValidLicenseScheduler.Reset();
            }
            expiredLicenseTtl.Value = licenseFile.expiredLicenseTtl;
            Debug.Log("License count: " + licenseFile.licenses.Count);
            // The full list is published for selection even when none matches the current team.
            licenses.ResetRange(licenseFile.licenses);

            int index = -1;
            if (!string.IsNullOrEmpty(currentTeamId.Value))
            {
                index = licenseFile.licenses.FindIndex(x => x.team != null && x.team == currentTeamId.Value);
            }
            else
            {
                index = licenseFile.licenses.FindIndex(x => x.type != null && x.type == "personal");
            }

            if (index < 0)
            {
                Debug.LogError($"Failed to find Studio license (stored: {isStored}). License count: {licenseFile.licenses.Count}");
                setLicense(null);
                // A stored copy may be stale, so only a remote file lacking the team forces the
                // user out of it.
                if (!isStored)
                {
                    // Remote license is missing the current team license. Force switching away from team
                    Debug.LogWarning("UpdateLicense didn't find team license in remote license file");
                    HandleMissingLicense();
                }
            }
            else
            {
                setLicense(licenseFile.licenses[index]);
                Debug.Log("Updated License");
                // Only a remote license that matched is saved, keyed by user id, for the next
                // sign-in.
                if (!isStored)
                {
                    if (!string.IsNullOrEmpty(session.Value?.userId))
                    {
                        StoreWarehouse.Get<StoreLicense>().Save(licenseStr, session.Value.userId);
                    }
                }
            }
        }

        /// <summary>
        /// Stops any running capture before raising the team selection panel; the panel flag is
        /// also marked initialized if it was not yet.
        /// </summary>
        private void HandleMissingLicense()
        {
            Debug.LogWarning("License missing from current team. Going to team selection view");
            SuitDataRecorder.I.StopCapture();
            showTeamSelectionPanel.Value = true;
            if (!showTeamSelectionPanel.IsInitialized())
            {
                showTeamSelectionPanel.MarkInitialized();
            }
        }

        private void Update()
        {
            if (retryLicenseScheduler.ShouldRetry())
            {
                FetchLicense();
            }

            // The null check covers Update running before Awake has created the detector.
            if (systemTimeTamperDetector?.TimeToWrite() ?? false)
            {
                systemTimeTamperDetector.WriteTimestamp();
            }

            if (checkValidLicenseScheduler.ShouldRetry())
            {
                // The toggle is only a trigger; the resulting bool value carries no meaning.
                attemptSignIn.Value = !attemptSignIn.Value; // Trigger sign-in
            }
        }

        /// <summary>
        /// An empty encoding is not saved, leaving the previously stored time log in place.
        /// </summary>
        private void OnApplicationQuit()
        {
            string encoded = systemTimeTamperDetector.Encode();
            if (!string.IsNullOrEmpty(encoded))
            {
                StoreWarehouse.Get<StoreLicense>().SaveTimeLog(encoded);
            }
        }
    }
}
