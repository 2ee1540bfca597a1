/*
 * Identifies a received stream by its name and whether it is playback, and supports hashing,
 * equality and sorting on those two values.
 */
using UnityEngine;

public class HubReceivedInfo : System.IComparable<HubReceivedInfo>, System.IEquatable<HubReceivedInfo>
{
    public string name;
    public bool isPlayback;
    public override int GetHashCode()
    {
        if (name == null)
            return 0;
        // Joins both members into one string, so entries with the same name differ when only one
        // is playback; a null name hashes to 0.
        return (name + "_" + isPlayback).GetHashCode();
    }

    public int CompareTo (HubReceivedInfo other)
    {
        if (other.isPlayback != isPlayback)
        {
            // false sorts before true, so non-playback entries come before playback ones, and each
            // group is ordered by name.
            return isPlayback.CompareTo (other.isPlayback);
        }
        return name.CompareTo (other.name);
    }

    public bool Equals(HubReceivedInfo other)
    {
        if (other.isPlayback != isPlayback)
        {
            return false;
        }
        return name.Equals(other.name);
    }
}
