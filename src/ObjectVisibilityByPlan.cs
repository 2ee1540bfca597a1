/*
 * Every LateUpdate decides, for each mapped object, whether it should be visible. The decision
 * uses the license plan and add-ons, trial use, the user's role, the selected team's paid seats
 * and the trial state. The result is stored in lastState, and the object's active state is changed
 * only when it differs.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;

public class ObjectVisibilityByPlan : MonoBehaviour
{
    public LicenseVariable license;
    public VisibiltyCtxObject[] objectsMapping;
    [SerializeField] private StudioStringData _usedTrials;
    [SerializeField] private DataSourceActiveSubscriptions _activeSubscriptions;
    [SerializeField] private CurrentUserRoleVariable _currentUserRole;
    [SerializeField] private DataSourceTeams _teamsSource;
    [SerializeField] private StringAlwaysRaiseVariable _currentTeamId;


    public enum VisibiltyContext{
        UPGRADE_BTN,
        ADD_ONS_LABEL,
        VP_ADDON,
        FACE_ADDON,
        START_TRIAL,
        IS_TRIAL,
    }
    
    [Serializable]
    public struct VisibiltyCtxObject
    {
        public VisibiltyContext ctx;
        public GameObject obj;
        /// <summary>
        /// Holds the visibility computed on the most recent LateUpdate.
        /// </summary>
        public bool lastState;
    }

    void LateUpdate()
    {
        int i = 0;

        foreach (var VARIABLE in objectsMapping)
        {
            bool visibility = false;
            switch (VARIABLE.ctx)
            {
                case VisibiltyContext.UPGRADE_BTN:
                    visibility = ShowUpgradeButton();
                    break;
                case VisibiltyContext.ADD_ONS_LABEL:
                    visibility = license.HasVp || license.HasFaceTracking;
                    break;
                case VisibiltyContext.VP_ADDON:
                    visibility = license.HasVp;
                    break;
                case VisibiltyContext.FACE_ADDON:
                    visibility = license.HasFaceTracking;
                    break;
                case VisibiltyContext.START_TRIAL:
                    visibility = ShowStartTrialButton();
                    break;
                case VisibiltyContext.IS_TRIAL:
                    visibility = ShowTrialPeriod();
                    break;
            }

            // VARIABLE is a copy of the struct, so the state is written through index i, which
            // follows the foreach position.
            objectsMapping[i].lastState = visibility;
            // SetActive is called only when the state actually changes.
            if(VARIABLE.obj.activeSelf != visibility)
                VARIABLE.obj.SetActive(visibility);
            i++;
        }
    }

    /// <summary>
    /// Returns true when there is no license, when the plan is neither Trial nor Basic, or when the
    /// plan is Basic but the trial button is hidden. Example: Basic with a used trial gives true,
    /// and Trial gives false.
    /// </summary>
    private bool ShowUpgradeButton()
    {
        return (license.Value == null || (license.Value.PrimaryPlan != PrimaryPlan.Trial &&
                                            license.Value.PrimaryPlan != PrimaryPlan.Basic) ||
                (license.Value.PrimaryPlan == PrimaryPlan.Basic && !ShowStartTrialButton()));
    }
    
    /// <summary>
    /// Every condition must hold: a Basic plan, a non-null trial list with zero entries, an admin
    /// or owner role, and no more than three paid seats.
    /// </summary>
    private bool ShowStartTrialButton()
    {
        return license.Value != null &&
               license.Value.PrimaryPlan == PrimaryPlan.Basic &&
               _usedTrials != null &&
               _usedTrials.Count == 0 &&
               _currentUserRole.IsAdminOrOwner && 
               !HasMoreThanThreePayedSeats;
    }

    private bool HasMoreThanThreePayedSeats
    {
        get
        {
            // When no team is found, the lifted comparison null > 3 is false, so the check counts
            // as not over three seats.
            return SelectedTeam?.PayedMembersCount > 3;
        }
    }

    private RmpTeam SelectedTeam
    {
        get { return _teamsSource.FindByStringValue(_currentTeamId.Value); }
    }

    /// <summary>
    /// The remaining trial day count is read but not used in the result.
    /// </summary>
    private bool ShowTrialPeriod()
    {
        if (_activeSubscriptions.IsTrial(out int remainingTrialDays))
        {
            if (_currentUserRole.IsAdminOrOwner)
            {
                return true;
            }
        }

        return false;
    }
}
