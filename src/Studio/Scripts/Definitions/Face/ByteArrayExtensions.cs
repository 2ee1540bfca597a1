/*
 * Writes numbers, padded strings and colors into a byte array at a running offset, and reads
 * strings and colors back. Every Append method copies its bytes at the given offset and returns
 * the offset just past them, so a caller chains writes by feeding each returned value into the
 * next call. Numbers use BitConverter's byte order, which is the machine's endianness. ToByteArray
 * and BytesToString pair up: strings are padded with '.' to a minimum length, and reading cuts at
 * the first '.'. Colors travel as four RGBA bytes.
 */
using System;
using System.Text;
using UnityEngine;

namespace Studio.Scripts.Definitions.Face
{
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Writes 4 bytes, so offset 8 returns 12; Buffer.BlockCopy throws if the destination has
        /// fewer than 4 bytes left from offset.
        /// </summary>
        public static int AppendUint(this byte[] destination, uint val, int offset)
        {
            byte[] tmpArray = BitConverter.GetBytes(val);
            Buffer.BlockCopy(tmpArray, 0, destination, offset, tmpArray.Length);
            return offset += tmpArray.Length;
        }
        
        public static int AppendFloat(this byte[] destination, float val, int offset)
        {
            byte[] tmpArray = BitConverter.GetBytes(val);
            Buffer.BlockCopy(tmpArray, 0, destination, offset, tmpArray.Length);
            return offset += tmpArray.Length;
        }
        
        
        /// <summary>
        /// Reverses the dot padding: the bytes of "abc" followed by 17 dots decode to "abc", and
        /// text with no '.' comes back whole.
        /// </summary>
        public static string BytesToString(this byte[] bytes)
        {
            var value = System.Text.Encoding.ASCII.GetString(bytes);
            var padIndex = value.IndexOf('.');
            return padIndex < 0 ? value : value.Remove(padIndex);
        }

        public static byte[] ToByteArray(this string value, int minLength = 20)
        {
            // this pad the end of the string to make the expected block to be 20 long
            if (value == null)
                value = "";
            // Pads only up to minLength and never truncates: "abc" becomes "abc" plus 17 dots, a
            // 25-character string stays 25, and null becomes 20 dots.
            for (var i = value.Length; i < minLength; i++)
                value += '.';
            // ASCII encoding gives one byte per character, so the array length equals the padded
            // string length.
            return System.Text.Encoding.ASCII.GetBytes(value);
        }

        /// <summary>
        /// Takes max(length, minLength) bytes, so the returned offset may advance by more than
        /// minLength for long strings.
        /// </summary>
        public static int AppendString(this byte[] destination, string val, int offset, int minLength = 20)
        {
            // this pad the end of the string to make the expected block to be 20 long
            byte[] bytesString = ToByteArray(val, minLength);
            Buffer.BlockCopy(bytesString, 0, destination, offset, bytesString.Length);
            return offset += bytesString.Length;
        }

        public static int AppendInt32(this byte[] destination, Int32 val, int offset)
        {
            byte[] tmpArray = BitConverter.GetBytes(val);
            Buffer.BlockCopy(tmpArray, 0, destination, offset, tmpArray.Length);
            return offset += tmpArray.Length;
        }

        /// <summary>
        /// Copies the whole of val, so the offset advances by val.Length.
        /// </summary>
        public static int AppendByteArray(this byte[] destination, byte[] val, int offset)
        {
            byte[] tmpArray = val;
            Buffer.BlockCopy(tmpArray, 0, destination, offset, tmpArray.Length);
            return offset += tmpArray.Length;
        }
        /// <summary>
        /// Writes exactly one byte and returns offset + 1, with no length prefix.
        /// </summary>
        public static int AppendByte(this byte[] destination, byte val, int offset)
        {
            destination[offset] = val;
            return offset += 1;
        }


        /// <summary>
        /// Writes 8 bytes, so offset 4 returns 12.
        /// </summary>
        public static int AppendULong(this byte[] destination, UInt64 val, int offset)
        {
            byte[] tmpArray = BitConverter.GetBytes(val);
            Buffer.BlockCopy(tmpArray, 0, destination, offset, tmpArray.Length);
            return offset += tmpArray.Length;
        }
        /// <summary>
        /// Unlike the ASCII overload, this one pads with zero bytes rather than dots, and minLength
        /// counts bytes, not characters: "ab" in UTF-8 with minLength 20 writes 2 bytes plus 18
        /// zeros and advances the offset by 20.
        /// </summary>
        public static int AppendString(this byte[] destination, string val, Encoding encoding, int offset, int minLength = 20)
        {
            // this pad the end of the string to make the expected block to be 20 long
            byte[] bytesString = encoding.GetBytes(val);
            Buffer.BlockCopy(bytesString, 0, destination, offset, bytesString.Length);
            offset += bytesString.Length;
            if (minLength > bytesString.Length)
            {
                byte[] padArray = new byte[minLength - bytesString.Length];
                for (int i = 0; i < padArray.Length; i++)
                {
                    padArray[i] = 0;
                }
                return destination.AppendByteArray(padArray, offset);
            }
            return offset;
        }
        /// <summary>
        /// Unity's Color to Color32 conversion quantizes each channel to a byte, so precision finer
        /// than 1/255 is lost.
        /// </summary>
        public static byte[] ToByteArray(this Color color)
        {
            return ToByteArray((Color32)color);
        }
        public static byte[] ToByteArray(this Color32 color)
        {
            return new[]
            {
                color.r,
                color.g,
                color.b,
                color.a
            };
        }
        /// <summary>
        /// Inverse of ToByteArray: reads the first four bytes as r, g, b, a and ignores any further
        /// bytes; the array needs at least four.
        /// </summary>
        public static Color BytesToColor(this byte[] bytes)
        {
            return new Color32(bytes[0], bytes[1], bytes[2], bytes[3]);
        }
    }
}
