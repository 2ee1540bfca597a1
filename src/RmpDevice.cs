using System;

/// <summary>
/// One shared device entry.
/// </summary>
[Serializable]
public class RmpDevice
{
    public string device_id;

    //added for better usability
    public string device_name;
    public DateTime time_invoked; //Time when has been sharing added
}
