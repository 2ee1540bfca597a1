/*
 * Handles API-side actions for motion clips. It maps clips to their organizations, opens checkout,
 * and passes clip downloads, cancellation and progress queries to the single FbxDownloader created
 * in Init. The base Controller constructor fills the injected Env, state store and cart store
 * before Init runs, and every method reads the shared state store rather than keeping its own
 * copy. PromiseTimerReplica is a one-shot timer that advances only when Update is called with a
 * delta.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Holds one pending callback at a time; a later WaitFor replaces both the earlier callback and
    /// its deadline.
    /// </summary>
    public class PromiseTimerReplica
    {
        private float _time;
        System.Action _toExecute;

        /// <summary>
        /// A negative value means no callback is pending. A deadline of exactly 0 also counts as
        /// none, because Update only fires for a positive value.
        /// </summary>
        private float _timeCallback = -1;

        public void Update(float deltaTime)
        {
            _time += deltaTime;
            if (_timeCallback > 0 && _time >= _timeCallback)
            {
                // Cleared before the callback is invoked, so the callback can schedule a new wait
                // from inside itself without that wait being wiped afterwards.
                _timeCallback = -1f;
                _toExecute();
            }
        }

        public void WaitFor(float time, System.Action toExecute)
        {
            _toExecute = toExecute;
            // The deadline is relative to accumulated time: at _time 3.0, WaitFor(2) fires on the
            // first Update that brings _time to 5.0 or more.
            _timeCallback = _time + time;
        }

    }

    [SingletonControllerInjectable(true)]
    internal class ApiController : Controller, IDisposable
    {
        [MotionLibraryInject]
        Env Env { get; set; }
        [MotionLibraryInject]
        MotionLibraryStateStore State { get; set; }
        [MotionLibraryInject]
        CartStore CartState { get; set; }

        int CurrentAuthenticationStep { get; set; }
        int TotalAuthenticationSteps => 3;
        /// <summary>
        /// The current step is divided by three total steps: step 2 gives about 0.667, and the
        /// failed value -1 gives a negative progress.
        /// </summary>
        public float AuthenticationProgress => CurrentAuthenticationStep * 1f / TotalAuthenticationSteps;
        public bool AuthenticationFailed => CurrentAuthenticationStep == -1;
        public bool IsLoadingMerchantOrders { get; set; }

        private FbxDownloader fbxDownloader;

        PromiseTimerReplica promiseTimer;
        const int tokenRefreshIntervalMinutes = 50;
        const int SigninRefreshIntervalSeconds = 2;

        int getUserOrganizationsRetryAttempts = 0;
        int authRetryAttempts = 0;
        double lastFrameTime;

        double timeForTokenRefresh = -1;
        double timeForSigninRefresh = -1;

        /// <summary>
        /// C# runs the base Controller constructor first, so the injected properties are already
        /// set by the time Init runs.
        /// </summary>
        public ApiController()
        {
            Debug.Log($"Api controller intantiated");
            Init();
        }

        public void Init()
        {
            Debug.Log($"Injecting api controller?");
            promiseTimer = new PromiseTimerReplica();
            fbxDownloader = new FbxDownloader();
        }

        private void OnUserLoggedIn()
        {
            MLDebug.LogWarning($"OnUserLoggedIn");
        }

        private void OnUserLoggedOut()
        {
            MLDebug.LogWarning($"OnUserLoggedOut");
        }

        public void ForceRefreshCredentials()
        {
        }

        private async void RefreshCredentials()
        {
        }

        private void RefreshAccount()
        {
        }


        private async Task RegisterUserAndRetryCognitoAuth(string unityAccessToken)
        {
            var tcs = new TaskCompletionSource<bool>();

            try
            {
                // Registration must finish before Cognito authentication is started; any exception
                // from either call is rethrown to the awaiting caller.
                await State.Data.ApiState.JalvorixApi.Register(unityAccessToken);
                State.Data.ApiState.JalvorixApi.AuthCognito(GenesisUtilities.Session, Env);
            }
            catch (Exception e)
            {
                tcs.SetException(e);
                throw;
            }
        }

        /// <summary>
        /// Scans the loaded organizations in order and returns the first whose ID matches the
        /// clip's organization ID, or null when none matches or the list is empty.
        /// </summary>
        internal MotionLibraryOrganization GetOrganization(MotionLibraryClip clip)
        {
            foreach (MotionLibraryOrganization org in State.Data.Organizations)
            {
                if (org.ID == clip.OrganizationId)
                {
                    return org;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same lookup as GetOrganization but returns the organization's short name, or
        /// null when no organization matches.
        /// </summary>
        internal string GetClipPublisherName(MotionLibraryClip clip)
        {
            foreach (MotionLibraryOrganization org in State.Data.Organizations)
            {
                if (org.ID == clip.OrganizationId)
                {
                    return org.ShortName;
                }
            }
            return null;
        }

        public void Dispose()
        {

        }

        internal void OpenCheckout(string orderId)
        {
            GenesisUtilities.OpenCheckout(orderId, Env);
        }

        internal string GetDownloadDirectory()
        {
            return fbxDownloader.DownloadDirectory;
        }

        internal void SetDownloadDirectory(string dir)
        {
            fbxDownloader.DownloadDirectory = dir;
        }

        internal void DownloadAsset(MotionLibraryClip clip, bool free)
        {
            // The request bundles the shared API client with the team ID and access token, both
            // read at the moment of this call.
            fbxDownloader.StartDownload(new FbxDownloader.DownloadRequest()
            {
                clip = clip,
                api = State.Data.ApiState.JalvorixApi,
                orgId = GenesisUtilities.GetTeamId(),
                accessToken = GenesisUtilities.GetToken(),
                free = free
            });
        }

        internal void CancelAssetDownload(MotionLibraryClip clip)
        {
            fbxDownloader.CancelDownload(clip);
        }

        internal float FbxDownloadProgress(MotionLibraryClip clip) // 0.0f to 1.0f
        {
            return fbxDownloader.Progress(clip);
        }

        /// <summary>
        /// True only when the role stored in the API state is Owner.
        /// </summary>
        internal bool OwnerInCurrentOrganization()
        {
            return State.Data.ApiState.CurrentUserRole == UserRole.RoleType.Owner;
        }


    }




}
