/*
 * Packs a three-part protocol version into one 32-bit number so that versions can be compared as
 * plain integers. Major sits in the top byte, minor in the next byte, and patch in the low 16
 * bits. For example, 2.2.0 becomes 0x02020000. Because of that layout, any higher major wins over
 * any minor or patch, and a higher minor wins over any patch. The feature checks, equality, and
 * ToString all read this one packed value.
 */
using System;

/// <summary>
/// Version numbering for the communication protocol of studio and suits
/// </summary>
public struct APIVersion
{
		
	/// <summary>
	///		Is Using local settings
	/// </summary>
	public bool SupportsLocalSettings => this.Value >= new APIVersion(2,0,0).Value;
	
	/// <summary>
	/// True for 2.2.0 or later. For example, 2.1.65535 packs below 0x02020000, so it fails.
	/// </summary>
	public bool SupportsNoBodymodel => this.Value >= new APIVersion(2,2,0).Value;
	
	/// <summary>
	///		Version info
	/// </summary>
	public uint Value { get; private set; }

	/// <summary>
	/// Takes an already packed value unchanged, as received, and does no validation.
	/// </summary>
	public APIVersion(uint val)
	{
		this.Value = val;
	}

	public uint Major => (this.Value >> 24) & 0xff;
	public uint Minor => (this.Value >> 16) & 0xff;
	/// <summary>
	/// Patch keeps the full low 16 bits, so it ranges from 0 to 65535.
	/// </summary>
	public uint Patch => this.Value & 0xffff;

	public APIVersion(byte major, byte minor, ushort patch)
	{
		// On a little-endian machine, this byte layout puts major in the highest byte and patch in
		// the lowest two, matching the shifts in Major, Minor and Patch.
		var temp = BitConverter.GetBytes(patch);
		
		var tempBytes = new byte[4];
		tempBytes[3] = major;
		tempBytes[2] = minor;
		tempBytes[1] = temp[1];
		tempBytes[0] = temp[0];
		
		this.Value = BitConverter.ToUInt32(tempBytes, 0);
	}
	
	
	/// <summary>
	///		Returns a string containing the version info
	/// </summary>
	public override string ToString()
	{
		// A packed value of zero, meaning 0.0.0 or a default struct, prints as "error".
		if (this.Value == 0) return "error";
		uint overlayMajorVersion = (this.Value >> 24) & 0xff;
		uint overlayMinorVersion = (this.Value >> 16) & 0xff;
		uint overlayBuildNumber = (this.Value >> 0) & 0xffff;

		return overlayMajorVersion + "." + overlayMinorVersion + "." + overlayBuildNumber;
	}
		
	public override bool Equals(object obj)
	{
		if (obj == null || GetType() != obj.GetType()) return false;
			
		APIVersion command = (APIVersion)obj;
		return Value.Equals(command.Value);
	}
		
	public override int GetHashCode()
	{
		return this.Value.GetHashCode();
	}
		
	public static bool operator ==(APIVersion x, APIVersion y)
	{
		return x.Value == y.Value;
	}
	public static bool operator !=(APIVersion x, APIVersion y)
	{
		return x.Value != y.Value;
	}
}
