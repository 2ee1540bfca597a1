using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit;

/// <summary>
/// Team record with role lists; the value is team_id.
/// </summary>
public class RmpTeam : IValuable
{
    public string team_id;
    public string name;

    public string type; //Account type (paid or non-paid)

    public DateTime created_at;
    public DateTime deleted_at;

    public bool deleted; //Flags team with deleted_at set as deleted

    public string created_by; //Here the system will store user id who created the team so we can give this specific user higher privileges

    public List<string> users; //List of user IDs which are members the team (this user SHOULD has record in RmpUser and/or RmpUserDevices), this variable MIGHT GET DEPRECATED if we are going to store members in rmp_members, but for now is a requirement since v1 plans do not have members list

    //Team member subsets, each list represent one group(team members roles). Use this lists when provding invites, error checking members overflows and counting payed members
    public List<string> rmp_members;
    public List<string> rmp_billing_admins;
    public List<string> rmp_owners;
    public List<string> rmp_creators;
    public List<string> rmp_viewers;

    //return number of team members that are payed(counts into the seat limit PROVIDED BY PLAN =!= device limit we set as per-mamber basis)
    public int PayedMembersCount
    {
        get
        {
            return (rmp_creators?.Count ?? 0) + (rmp_owners?.Count ?? 0) + (rmp_billing_admins?.Count ?? 0);
        }
    }

    public string AsValue()
    {
        return team_id;
    }
}
