using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit;

/// <summary>
/// Device sharing for one user within one team.
/// </summary>
[Serializable]
public class RmpUserDevices : IValuable
{
    public string user_id;

    //UPDATE:
    //if the device list is empty means a NEW user has been created for this team as it cannot be empty with registered user.
    //Flow: TMP userId -> smply call create_RmpUserDevice with teamId -> save via API response
    public string team_id; //Using ID for added flexibillity

    //This parameter specifies user->team device sharing limit
    //10 is default value if API does not contain record for specific userId+teamID
    public int device_limit;

    public List<RmpDevice> devices;

    /// <summary>
    /// Plain joining with no separator, so different user and team pairs can produce the same
    /// value.
    /// </summary>
    public string AsValue()
    {
        return user_id + team_id;
    }
}
