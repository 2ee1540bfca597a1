using UnityEngine;
using System;
using Jalvorix;

/// <summary>
/// Byte array helper methods.
/// </summary>
public static class ByteArrayExtension
{
  /// <summary>
  /// Appends a float to a byte array.
  /// </summary>
  /// <param name="destination">The bite array to append into.</param>
  /// <param name="val">The value to be appended.</param>
  /// <param name="offset">Offset into the destination byte array where the value </param>
  /// <returns>The new offset for subsequent values.</returns>
  public static int AppendFloat(this byte[] destination, float val, int offset)
  {
    // GetBytes uses host byte order, so the written bytes follow the machine's endianness unless
    // the value was converted first.
    byte[] temp = BitConverter.GetBytes(val);
    // The caller must size the destination so offset plus 4 fits; otherwise BlockCopy throws.
    Buffer.BlockCopy(temp, 0, destination, offset, temp.Length);
    // Returns the offset moved past the value, e.g. offset 8 gives 12, so calls can be chained.
    return offset += temp.Length;
  }

  /// <summary>
  /// Appends an int to a byte array.
  /// </summary>
  /// <param name="destination">The bite array to append into.</param>
  /// <param name="val">The value to be appended.</param>
  /// <param name="offset">Offset into the destination byte array where the value </param>
  /// <returns>The new offset for subsequent values.</returns>
  public static int AppendInt(this byte[] destination, int val, int offset)
  {
    byte[] temp = BitConverter.GetBytes(val);
    Buffer.BlockCopy(temp, 0, destination, offset, temp.Length);
    return offset += temp.Length;
  }

  /// <summary>
  /// Appends a Vector3 to a byte array.
  /// </summary>
  /// <param name="destination">The bite array to append into.</param>
  /// <param name="val">The value to be appended.</param>
  /// <param name="offset">Offset into the destination byte array where the value </param>
  /// <returns>The new offset for subsequent values.</returns>
  public static int AppendVector3(this byte[] destination, Vector3 val, int offset)
  {
    // Writes x, y, z in that order, 12 bytes in all, e.g. offset 0 returns 12.
    offset = destination.AppendFloat(val.x, offset);
    offset = destination.AppendFloat(val.y, offset);
    return destination.AppendFloat(val.z, offset);
  }

  /// <summary>
  /// Converts a Vector3 from host to network order. Assumes network order is big endian.
  /// </summary>
  /// <param name="val">The Vector3 to convert.</param>
  /// <returns></returns>
  public static Vector3 HostToNetworkOrder(this Vector3 val)
  {
    return new Vector3(HostToNetworkOrder(val.x),
        HostToNetworkOrder(val.y),
        HostToNetworkOrder(val.z));
  }

  /// <summary>
  /// Converts float from host to network order. Assumes network order is big endian.
  /// </summary>
  /// <param name="host">The value to convert.</param>
  /// <returns></returns>
  public static float HostToNetworkOrder(float host)
  {
    byte[] bytes = BitConverter.GetBytes(host);

    // On big-endian hosts the bytes already match network order and stay unchanged.
    if (BitConverter.IsLittleEndian)
      Array.Reverse(bytes);

    // The result is a float holding swapped bytes, so it is only meant to be written out as bytes,
    // not used in arithmetic.
    return BitConverter.ToSingle(bytes, 0);
  }
}
