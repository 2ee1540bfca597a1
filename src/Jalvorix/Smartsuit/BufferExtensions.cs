/*
 * Writes values into a caller-owned byte array at a running offset, advancing the offset by the
 * bytes written.
 */
using System;

namespace Jalvorix.Smartsuit
{
	public static class BufferExtensions
	{
		public static void AddToBuffer(this uint value, byte[] data, ref int offset)
		{
			// Each uint and float uses BitConverter's machine byte order and takes 4 bytes.
			AddToBuffer(BitConverter.GetBytes(value), data, ref offset);
		}

		public static void AddToBuffer(this float value, byte[] data, ref int offset)
		{
			AddToBuffer(BitConverter.GetBytes(value), data, ref offset);
		}
		
		public static void AddToBuffer(this byte value, byte[] data, ref int offset)
		{
			AddToBuffer(new[] {value}, data, ref offset);
		}

		public static void AddToBuffer(this byte[] newData, byte[] data, ref int offset)
		{
			// Throws if data lacks room for newData at offset. In that case offset is left
			// unchanged.
			Buffer.BlockCopy(newData, 0, data, offset, newData.Length);
			offset += newData.Length;
		}
		
	}
}
