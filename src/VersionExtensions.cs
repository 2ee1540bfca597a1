/*
 * Packs a hub version into 32 bits: from high byte to low, major, minor, patch and a release label
 * character. Extensions build it or an APIVersion from a uint and test validity. Equality and
 * ordering use the raw packed value, so versions sort by major, then minor, then patch, then
 * label.
 */
using System;

public static class VersionExtensions
{
    public static HubVersion ToVersion(this uint obj)
    {
        return new HubVersion(obj);
    }

    public static APIVersion ToAPIVersion(this uint obj)
    {
        return new APIVersion(obj);
    }

    public static bool IsValid(this HubVersion obj)
    {
        return obj.Major < 255 || obj.Minor < 255 || obj.Patch < 255;
    }

    public static bool IsValid(this APIVersion obj)
    {
        return obj.Major < 255 || obj.Minor < 255 || obj.Patch < 255;
    }
}

public struct HubVersion
{
    public uint Major
    {
        // Example: Value 0x01000272 gives major 1, minor 0, patch 2 and label 'r'.
        get { return (Value >> 24) & 255; }
    }

    public uint Minor
    {
        get { return (Value >> 16) & 255; }
    }

    public uint Patch
    {
        get { return (Value >> 8) & 255; }
    }

    public char Label
    {
        get { return (char)(Value & 255); }
    }

    public uint Value { get; }

    /// <summary>
    /// Because major sits in the top byte, a plain unsigned comparison orders versions, and
    /// anything from 1.0.2-r upward counts.
    /// </summary>
    public bool SupportsMac => new HubVersion(1, 0, 2, 'r').Value <= Value;

    public HubVersion(uint val)
    {
        Value = val;
    }

    public HubVersion(byte major, byte minor, byte patch, char release)
    {
        var data = new byte[4];
        data[3] = major;
        data[2] = minor;
        data[1] = patch;
        // Convert.ToByte throws OverflowException for a label character above 255.
        data[0] = Convert.ToByte(release);
        // BitConverter reads in machine byte order; on little-endian machines data[3] becomes the
        // top byte, matching Major's shift by 24.
        Value = BitConverter.ToUInt32(data, 0);
    }

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        var o = (HubVersion)obj;
        return Value.Equals(o.Value);
    }

    public override int GetHashCode()
    {
        return Value.GetHashCode();
    }

    public override string ToString()
    {
        if (Value == 0)
        {
            // A packed value of zero prints as error instead of a dotted version.
            return "error";
        }

        return string.Format("{0}.{1}.{2}-{3}", Major, Minor, Patch, Label);
    }

    public static bool operator ==(HubVersion x, HubVersion y)
    {
        return x.Value == y.Value;
    }

    public static bool operator !=(HubVersion x, HubVersion y)
    {
        return x.Value != y.Value;
    }

    public static implicit operator HubVersion(uint value) => new HubVersion(value);

    public static bool operator >(HubVersion x, HubVersion y)
    {
        return x.Value > y.Value;
    }

    public static bool operator <(HubVersion x, HubVersion y)
    {
        return x.Value < y.Value;
    }
}
