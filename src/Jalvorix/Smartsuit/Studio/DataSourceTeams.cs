/*
 * Holds teams and answers whether a team id is personal.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "TeamData.Asset", menuName = "Studio/Sources/Team data")]
    public class DataSourceTeams : StudioDataSource<RmpTeam>
    {
        public override void Init()
        {
        }

        /// <summary>
        /// A found team is personal when its type is PERSONAL; an empty, null or unknown id also
        /// returns true, so an unmatched id counts as personal.
        /// </summary>
        public bool IsPersonal(string teamId)
        {
            if (!string.IsNullOrEmpty(teamId))
            {
                foreach (var team in this)
                {
                    if (team.team_id == teamId)
                    {
                        return team.type == "PERSONAL";
                    }
                }
            }

            return true;
        }
    }
}
