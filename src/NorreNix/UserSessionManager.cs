/*
 * Wires the account services and shared variables together at Awake, then at Start restores a
 * cached user and team list from the session store and tries a refresh-token sign-in. Changes to
 * the session and the current team arrive through variable listeners and keep the team list and
 * the store in step: a session without a user clears the teams, one with an access token fetches
 * them, and every session change saves. A sign-in attempt can also be requested through the
 * attemptSignIn variable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;

namespace NorreNix
{
    /// <summary>
    /// Starts the account services, keeps the signed-in session and its teams in the session cache,
    /// signs in again with the cached refresh token when asked, and fetches the user's teams.
    /// </summary>
    public class UserSessionManager : MonoBehaviour
    {
        public CognitoHelper cognito;
        public CognitoConfigVariable cognitoConfig;
        public AppSyncApi appSync;
        public UserSessionVariable session;
        public DataSourceTeams teams;
        public StringAlwaysRaiseVariable currentTeamId;
        public BoolVariable attemptSignIn;

        private CancellationTokenSource cts;

        private void Awake()
        {
            // Created before any listener can start a sign-in, since each sign-in passes its token
            // and OnDestroy cancels it.
            cts = new CancellationTokenSource();
            cognito.Init();
            appSync.Init(cognitoConfig.Value.domain);
            session.OnChange.AddListener(OnSessionChange);
            currentTeamId.OnChange.AddListener(OnTeamChange);
            attemptSignIn.OnChange.AddListener(OnAttemptSignIn);
        }

        private void Start()
        {
            var stored = StoreWarehouse.Get<StoreUserSession>()?.Load();
            // With no store or no cached user, nothing is restored and no sign-in is tried.
            if (stored?.Item1 == null)
            {
                return;
            }

            if (stored.Item2 != null)
            {
                // Teams are restored before the session, so any save that a session change
                // triggers writes the cached list rather than an empty one.
                teams.ResetRange(stored.Item2);
            }
            // The cached user is shown at once; its tokens come from the refresh sign-in.
            session.Value = stored.Item1;
            if (!string.IsNullOrEmpty(stored.Item1.storedTeamId))
            {
                currentTeamId.Value = stored.Item1.storedTeamId;
            }
            SignInWithRefreshToken();
        }

        private void OnDestroy()
        {
            cts?.Cancel();
            session.OnChange.RemoveListener(OnSessionChange);
            currentTeamId.OnChange.RemoveListener(OnTeamChange);
            attemptSignIn.OnChange.RemoveListener(OnAttemptSignIn);
        }

        private void OnAttemptSignIn(bool val)
        {
            SignInWithRefreshToken();
        }

        private async void SignInWithRefreshToken()
        {
            var current = session.Value;
            // Without both a user id and a refresh token there is nothing to sign in with.
            if (string.IsNullOrEmpty(current?.userId) || string.IsNullOrEmpty(current.refreshToken))
            {
                return;
            }

            var result = await cognito.SignInRefreshToken(current.userId, current.refreshToken, cts.Token);
            // Any other result leaves the session as it is.
            if (result == CognitoHelper.CognitoResult.NotAuthorized)
            {
                // The refresh token was refused: the cached sign-in is over.
                cognito.SignOut();
            }
        }

        private void OnSessionChange(UserSession newSession)
        {
            // A user with no access token yet, such as the cached one set in Start, keeps its
            // teams untouched and is only saved.
            if (string.IsNullOrEmpty(newSession?.userId))
            {
                teams.Clear();
            }
            else if (!string.IsNullOrEmpty(newSession.accessToken))
            {
                RefreshTeams();
            }
            Save();
        }

        private void OnTeamChange(string teamId)
        {
            // Only a signed-in session whose stored team differs is updated, so a repeated or
            // unchanged id causes no write.
            if (session.Value != null && !string.IsNullOrEmpty(session.Value.userId) && session.Value.storedTeamId != teamId)
            {
                session.Value.storedTeamId = teamId;
                Save();
            }
        }

        /// <summary>
        /// A failed fetch keeps the teams already known.
        /// </summary>
        public void RefreshTeams()
        {
            appSync.ListMyTeams(list =>
            {
                if (list == null)
                {
                    return;
                }
                teams.ResetRange(list);
                Save();
            });
        }

        private void Save()
        {
            StoreWarehouse.Get<StoreUserSession>()?.Save(session.Value, teams.Data.ToList());
        }
    }
}
