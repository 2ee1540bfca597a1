/*
 * Publishes the name of the team whose id matches the current team id variable. It does so on
 * enable and whenever the teams source or the id changes.
 */
using Jalvorix.Smartsuit.Studio;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Events
{
    public class CurrentTeamNameBehaviour : SerializedMonoBehaviour
    {
        /// <summary>
        /// Sent when no team has the current id, or when the matching team has an empty name.
        /// </summary>
        [SerializeField] string _defaultValue = "";
        [SerializeField] DataSourceTeams _teamsSource;
        [SerializeField] Variable<string> _currentTeamId;
        [SerializeField] UnityEventString _onChangeEvent;

        void OnEnable()
        {
            _teamsSource.RegisterOnChange(OnChangeRaised);
            _currentTeamId.OnChange.AddListener(OnChangeRaised);
            // Raised once straight away so listeners get the current name without waiting for a
            // change.
            OnChangeRaised();
        }

        void OnDisable()
        {
            _teamsSource.UnregisterOnChange(OnChangeRaised);
            _currentTeamId.OnChange.RemoveListener(OnChangeRaised);
        }

        void OnChangeRaised()
        {
            _onChangeEvent?.Invoke(GetTeamNameFromTeamID(_teamsSource, _currentTeamId));
        }

        /// <summary>
        /// Matches the string signature of the variable's change event; the value passed in is
        /// ignored.
        /// </summary>
        void OnChangeRaised(string str)
        {
            OnChangeRaised();
        }

        string GetTeamNameFromTeamID(DataSourceTeams teams, Variable<string> currentTeamId)
        {
            // Returns the first team with the current id and a non-empty name. A matching team
            // with an empty name is skipped and the search continues.
            foreach (var team in teams)
            {
                if (team.team_id == currentTeamId.Value && !string.IsNullOrEmpty(team.name))
                {
                    return team.name;
                }
            }
            
            return _defaultValue;
        }
    }
}
