/*
 * Plain data holding user, team and device ids plus a time.
 */
using System;

public class RmpRevokeDeviceRequest
{
    public string user_id;
    public string team_id;
    public string device_id;

    public DateTime time;
}
