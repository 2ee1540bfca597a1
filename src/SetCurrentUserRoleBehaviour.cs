/*
 * Derives the signed-in user's role in the current team and writes it to a shared string variable.
 * A change to the teams source, the current team id or the user session recomputes it, enabling
 * recomputes it once, and the listeners come off on disable. The role is the name of the first
 * team member list that contains the user id.
 */
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;

public class SetCurrentUserRoleBehaviour : SerializedMonoBehaviour
{
    [SerializeField] CurrentUserRoleVariable _currentUserRoleVariable;
    [SerializeField] UserSessionVariable _userSession;
    [SerializeField] private DataSourceTeams _teamsSource;
    [SerializeField] private Variable<string> _currentTeamId;

    private void OnEnable()
    {
        _teamsSource.RegisterOnChange(OnChangeRaised);
        _currentTeamId.OnChange.AddListener(OnChangeRaised);
        _userSession.OnChange.AddListener(OnChangeRaised);
        OnChangeRaised();
    }

    private void OnDisable()
    {
        _teamsSource.UnregisterOnChange(OnChangeRaised);
        _currentTeamId.OnChange.RemoveListener(OnChangeRaised);
        _userSession.OnChange.RemoveListener(OnChangeRaised);
    }

    private void OnChangeRaised()
    {
        SetCurrentUserRole();
    }

    private void OnChangeRaised(string str)
    {
        OnChangeRaised();
    }

    private void OnChangeRaised(UserSession userSession)
    {
        OnChangeRaised();
    }


    private void SetCurrentUserRole()
    {
        _currentUserRoleVariable.Value = GetCurrentUserRole();
    }

    private string GetCurrentUserRole()
    {
        // If several teams share the current id, the first one that lists the user decides the
        // role; a matching team that does not list the user lets the loop continue.
        foreach (var team in _teamsSource)
        {
            if(team.team_id == _currentTeamId.Value)
            {
                // The lists are checked as owners, then billing admins, then members, so a user in
                // more than one list gets the list checked first.
                if(team.rmp_owners != null && team.rmp_owners.Contains(_userSession.Value.userId))
                {
                    return "rmp_owners";
                }
                if(team.rmp_billing_admins != null && team.rmp_billing_admins.Contains(_userSession.Value.userId))
                {
                    return "rmp_billing_admins";
                }
                if(team.rmp_members != null && team.rmp_members.Contains(_userSession.Value.userId))
                {
                    return "rmp_members";
                }
            }
        }

        // Any miss, including an unknown team id, leaves the role empty.
        return "";
    }
}
