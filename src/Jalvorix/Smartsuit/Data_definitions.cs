/*
 * Defines the fixed binary records for a suit hub, its sensors and a body-dimension profile, each
 * built from a received byte array and turned back into one. Hub and sensor records are read field
 * by field with BitConverter after a 4-byte leading block. They are written back through
 * AddToBuffer in the same field order, with the caller's header first and the offset passed by
 * ref. The body profile is written by marshalling the whole struct, so its field declaration order
 * is its byte layout, while its constructor reads only the leading part of that layout.
 */
using System;
using System.Text;
using UnityEngine;
using System.Runtime.InteropServices;
using Sirenix.OdinInspector;

namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// Laid out as 4 header bytes, nine uints, 12 serial bytes and five floats, 72 bytes in all.
    /// The constructor and ToByte must change together when a field is added, and so must the fixed
    /// size in ToByte.
    /// </summary>
    public struct SmartsuitHubInfo
    {
        public uint firmware;
        public uint bootloader;

        public uint[] unique_id;

        public uint usb_api_version;

        private uint _wifi_api_version;

        /// <summary>
        /// The setter keeps WiFiAPI in step with the raw value; assigning _wifi_api_version
        /// directly skips that refresh.
        /// </summary>
        public uint wifi_api_version
        {
            get
            {
                return _wifi_api_version;
            }
            set
            {
                _wifi_api_version = value;
                WiFiAPI = new APIVersion(_wifi_api_version);
            }
        }

        /// <summary>
        /// The private setter means only the wifi_api_version setter and the byte constructor
        /// change this; a default-constructed struct leaves it at its default.
        /// </summary>
        public APIVersion WiFiAPI { get; private set; }

        public uint bt_api_version;
        public byte[] serial_number;

        public float latitude;
        public float longitude;

        public float earth_mag_field_x;
        public float earth_mag_field_z;

        public float gravity;

        /// <summary>
        /// Each word is formatted as unpadded uppercase hex, so {0x1A, 0, 0xFF, 0x10} gives
        /// "1A-0-FF-10". The placeholder is returned when the array is null or doesn't hold exactly
        /// four entries.
        /// </summary>
        public string UniqueIDHex
        {
            get
            {
                if(unique_id != null && unique_id.Length == 4)
                {
                    return new StringBuilder(unique_id[0].ToString("X"))
                        .Append("-")
                        .Append(unique_id[1].ToString("X"))
                        .Append("-")
                        .Append(unique_id[2].ToString("X"))
                        .Append("-")
                        .Append(unique_id[3].ToString("X")).ToString();
                }
                else
                {
                    return "..-..-..-..";
                }
            }
        }

        public string Firmware
        {
            get
            {
                return VersionExtensions.ToVersion(firmware).ToString();
            }
        }

        public string Bootloader
        {
            get
            {
                return VersionExtensions.ToVersion(bootloader).ToString();
            }
        }

        /// <summary>
        /// Reading starts at offset 4, skipping the leading header block, so data must hold at
        /// least 72 bytes or BitConverter throws. The unique id sits at 4 to 19, the five version
        /// words at 20 to 39, the serial at 40 to 51 and the floats at 52 to 71, all in the
        /// machine's byte order.
        /// </summary>
        public SmartsuitHubInfo(byte[] data)
        {
            int offset = 4;
            unique_id = new uint[4];
            unique_id[0] = BitConverter.ToUInt32(data, offset);
            offset += 4;
            unique_id[1] = BitConverter.ToUInt32(data, offset);
            offset += 4;
            unique_id[2] = BitConverter.ToUInt32(data, offset);
            offset += 4;
            unique_id[3] = BitConverter.ToUInt32(data, offset);
            offset += 4;
            firmware = BitConverter.ToUInt32(data, offset);
            offset += 4;
            bootloader = BitConverter.ToUInt32(data, offset);
            offset += 4;
            usb_api_version = BitConverter.ToUInt32(data, offset);
            offset += 4;
            _wifi_api_version = BitConverter.ToUInt32(data, offset);
            offset += 4;
            bt_api_version = BitConverter.ToUInt32(data, offset);
            offset += 4;
            serial_number = new byte[12];
            Buffer.BlockCopy(data, offset, serial_number, 0, 12);
            offset += 12;
            latitude = BitConverter.ToSingle(data, offset);
            offset += 4;
            longitude = BitConverter.ToSingle(data, offset);
            offset += 4;
            earth_mag_field_x = BitConverter.ToSingle(data, offset);
            offset += 4;
            earth_mag_field_z = BitConverter.ToSingle(data, offset);
            offset += 4;
            gravity = BitConverter.ToSingle(data, offset);
            offset += 4;
            // Required because the raw field was set directly above, bypassing the
            // wifi_api_version setter that would otherwise build this.
            WiFiAPI = new APIVersion(_wifi_api_version);
        }

        /// <summary>
        /// The header is written from offset 0 into a fixed 72-byte buffer. Fields follow in the
        /// order the constructor reads them, so the result round-trips only when the header is 4
        /// bytes and serial_number holds 12.
        /// </summary>
        public byte[] ToByte(byte[] header)
        {
            byte[] bytes = new byte[72];
            int offset = 0;
            header.AddToBuffer(bytes, ref offset);
            unique_id[0].AddToBuffer(bytes, ref offset);
            unique_id[1].AddToBuffer(bytes, ref offset);
            unique_id[2].AddToBuffer(bytes, ref offset);
            unique_id[3].AddToBuffer(bytes, ref offset);
            firmware.AddToBuffer(bytes, ref offset);
            bootloader.AddToBuffer(bytes, ref offset);
            usb_api_version.AddToBuffer(bytes, ref offset);
            _wifi_api_version.AddToBuffer(bytes, ref offset);
            bt_api_version.AddToBuffer(bytes, ref offset);
            serial_number.AddToBuffer(bytes, ref offset);
            latitude.AddToBuffer(bytes, ref offset);
            longitude.AddToBuffer(bytes, ref offset);
            earth_mag_field_x.AddToBuffer(bytes, ref offset);
            earth_mag_field_z.AddToBuffer(bytes, ref offset);
            gravity.AddToBuffer(bytes, ref offset);
            return bytes;
        }

        /// <summary>
        /// The struct's own array is returned, so changes made by the caller alter this record; any
        /// other length yields a fresh zero-filled 12-byte array.
        /// </summary>
        public byte[] SerialNumber
        {
            get
            {
                if (serial_number != null && serial_number.Length == 12)
                {
                    return serial_number;
                }
                else
                {
                    return new byte[12];
                }
            }
        }

        public override string ToString()
        {
            return "Serial:" + UniqueIDHex + " | firmware: " + Firmware + " | bootloader " + Bootloader;
        }
    }

    /// <summary>
    /// One 60-byte sensor record: 4 leading bytes, seven uints, four id words and three reserved
    /// words.
    /// </summary>
    [System.Serializable]
    public struct SmartsuitSensorInfo
    {
        public byte first_buffer1;
        public byte first_buffer2;
        public byte first_buffer3;
        public byte first_buffer4;
        public uint signature;
        public uint version;
        public uint boot_status;
        public uint boot_version;
        public uint is_Calibrated;
        public uint epoch;
        public uint calibrationID;
        public uint[] id_unique;
        public uint[] reserved;

        public string SerialNumber
        {
            get
            {
                if (id_unique != null && id_unique.Length == 4)
                {
                    return new StringBuilder(id_unique[0].ToString("X")).Append("-").Append(id_unique[1].ToString("X")).Append("-").Append(id_unique[2].ToString("X")).Append("-").Append(id_unique[3].ToString("X")).ToString();
                }
                else
                {
                    return "..-..-..-..";
                }
            }
        }
        /// <summary>
        /// The bytes of version are unpacked from high to low as firmware, hw_minor, hw_major and a
        /// character. For example, 0x02030141 gives "2.3.1-A". A zero version is reported as
        /// "error".
        /// </summary>
        public String Firmware
        {
            get
            {
                if (version == 0)
                {
                    return "error";
                }
                char letter = (char)(version & 0xFF);
                uint firmware = (version >> 24) & 0xFF;
                uint hw_minor = (version >> 16) & 0xFF;
                uint hw_major = (version >> 8) & 0xFF;
                return firmware.ToString() + "." + hw_minor + "." + hw_major + "-" + letter;
            }
        }
    }

    /// <summary>
    /// Holds every sensor record from one message: a 4-byte block followed by back-to-back 60-byte
    /// SmartsuitSensorInfo records.
    /// </summary>
    [System.Serializable]
    public struct SmartsuitSensorsInfo
    {
        internal byte first_buffer1;
        internal byte first_buffer2;
        internal byte first_buffer3;
        internal byte first_buffer4;

        public SmartsuitSensorInfo[] details;

        /// <summary>
        /// The count uses integer division, so trailing bytes short of a full record are ignored.
        /// For example, 124 bytes give 2 sensors, and 100 bytes give 1 with 36 bytes dropped. Fewer
        /// than 4 bytes throws on the first index.
        /// </summary>
        public SmartsuitSensorsInfo(byte[] data)
        {
            int offset = 0;
            first_buffer1 = data[offset++];
            first_buffer2 = data[offset++];
            first_buffer3 = data[offset++];
            first_buffer4 = data[offset++];
            int sensorCount = ((data.Length - offset) / 60);
            details = new SmartsuitSensorInfo[sensorCount];
            // Fields are assigned through the array element itself, which is a variable, so each
            // struct is filled in place rather than as a discarded copy.
            for (int i = 0; i < sensorCount; i++)
            {
                details[i].first_buffer1 = data[offset];
                details[i].first_buffer2 = data[offset + 1];
                details[i].first_buffer3 = data[offset + 2];
                details[i].first_buffer4 = data[offset + 3];
                offset += 4;
                details[i].signature = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
                details[i].version = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
                details[i].boot_status = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
                details[i].boot_version = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
                details[i].is_Calibrated = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
                details[i].epoch = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
                details[i].calibrationID = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
                details[i].id_unique = new uint[4];
                details[i].id_unique[0] = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
                details[i].id_unique[1] = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
                details[i].id_unique[2] = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
                details[i].id_unique[3] = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
                details[i].reserved = new uint[3];
                details[i].reserved[0] = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
                details[i].reserved[1] = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
                details[i].reserved[2] = System.BitConverter.ToUInt32(data, offset);
                offset += 4;
            }
        }

        /// <summary>
        /// The buffer is sized as 4 + 60 per sensor, with the header filling the leading slot. Each
        /// detail must carry id_unique of at least four entries and reserved of at least three, as
        /// the byte constructor creates them, or indexing throws.
        /// </summary>
        public byte[] ToBytes(byte[] header)
        {
            int offset = 0;
            byte[] bytes = new byte[4 + details.Length * 60];
            header.AddToBuffer(bytes, ref offset);
            var sensorCount = details.Length;
            for (int i = 0; i < sensorCount; i++)
            {
                details[i].first_buffer1.AddToBuffer(bytes, ref offset);
                details[i].first_buffer2.AddToBuffer(bytes, ref offset);
                details[i].first_buffer3.AddToBuffer(bytes, ref offset);
                details[i].first_buffer4.AddToBuffer(bytes, ref offset);
                details[i].signature.AddToBuffer(bytes, ref offset);
                details[i].version.AddToBuffer(bytes, ref offset);
                details[i].boot_status.AddToBuffer(bytes, ref offset);
                details[i].boot_version.AddToBuffer(bytes, ref offset);
                details[i].is_Calibrated.AddToBuffer(bytes, ref offset);
                details[i].epoch.AddToBuffer(bytes, ref offset);
                details[i].calibrationID.AddToBuffer(bytes, ref offset);
                details[i].id_unique[0].AddToBuffer(bytes, ref offset);
                details[i].id_unique[1].AddToBuffer(bytes, ref offset);
                details[i].id_unique[2].AddToBuffer(bytes, ref offset);
                details[i].id_unique[3].AddToBuffer(bytes, ref offset);
                details[i].reserved[0].AddToBuffer(bytes, ref offset);
                details[i].reserved[1].AddToBuffer(bytes, ref offset);
                details[i].reserved[2].AddToBuffer(bytes, ref offset);
            }
            return bytes;
        }
    }

    /// <summary>
    /// Converted to bytes by marshalling, so the declared field order is the byte order. The layout
    /// is four marker bytes, sixteen floats, 32 name bytes and eight further floats; properties
    /// take no space.
    /// </summary>
    [Serializable]
    public struct Body
    {
        [HideInInspector]
        internal byte first_buffer;
        [HideInInspector]
        internal byte first_buffer1;
        [HideInInspector]
        internal byte first_buffer2;
        [HideInInspector]
        internal byte first_buffer3;

        public float _head;
        public float _neck;
        public float _middle_back;
        public float _shoulder_blade;
        public float _upper_arm;
        public float _forearm;
        public float _hand;
        public float _low_back;
        public float _hip;
        public float _hip_width;
        public float _thigh;
        public float _leg;
        public float _foot_length;
        public float _foot_height;
        public float _foot_width;
        public float _foot_heel_offset;
        /// <summary>
        /// The 32 bytes hold a 29-byte ASCII profile name in bytes 0 to 28 and an RGB color in
        /// bytes 29 to 31. SizeConst fixes the marshalled width at 32.
        /// </summary>
        [HideInInspector]
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] name;

        public float _hand_width;

        /// <summary>
        /// This has no storage of its own; it reports the _hand length.
        /// </summary>
        public float _middle_finger
        {
            get {return _hand;}
        }

        public float _thumb;
        public float _index_finger;
        public float _ring_finger;
        public float _pinky_finger;
        public float _male;
        public float _female;
        public float _weight;

        /// <summary>
        /// Spine is the sum of the two back segments and is used only by TotalHeight.
        /// </summary>
        float Spine
        {
            get {
                return _low_back + _middle_back;
            }
        }

        public float HipHeight
        {
            get
            {
                return _foot_height + _leg + _thigh;
            }
        }

        /// <summary>
        /// Stacks the segments from foot to head. For example, foot 0.08, leg 0.45 and thigh 0.45
        /// give a HipHeight of 0.98. Adding hip 0.1, spine 0.2+0.2, neck 0.1 and head 0.2 gives
        /// 1.78.
        /// </summary>
        public float TotalHeight
        {
            get {
                return HipHeight + _hip + Spine + _neck + _head;
            }
        }
        
        /// <summary>
        /// Only the first 29 bytes are decoded, and trailing NULs are trimmed so a short name comes
        /// back without padding. Any array that isn't exactly 32 bytes reads as a single space.
        /// </summary>
        public string ProfileName
        {
            get{
                if (name != null && name.Length == 32){
                    return Encoding.ASCII.GetString(name, 0, 29).TrimEnd('\0');
                }else{
                    return " ";
                }
            }
            // A new array is built and everything past the copied name is zeroed, including bytes
            // 29 to 31, so setting the name resets the color to black. Set the color after the
            // name. Characters outside ASCII are encoded as '?', and a null value throws inside
            // GetBytes.
            set{
                name = new byte[32];
                byte[] bytes = Encoding.ASCII.GetBytes(value);
                int length = Math.Min(bytes.Length, 29);
                Buffer.BlockCopy(bytes, 0, name,0, length);
                Array.Clear(name, length, name.Length - length);
            }
        }

        /// <summary>
        /// Bytes 29 to 31 are scaled from 0 to 255 into 0 to 1, so a stored 255 reads as 1.0; white
        /// is the fallback when name isn't 32 bytes.
        /// </summary>
        public Color ProfileColor
        {
            get {
                if (name != null && name.Length == 32)
                {
                    return new Color(name[29] *(1.0f/255.0f), name[30] * (1.0f / 255.0f), name[31] * (1.0f / 255.0f));
                }
                else
                {
                    return Color.white;
                }
            }
            // Writes into the existing name array, so name must already hold at least 32 bytes.
            // Components are truncated, so 0.5 is stored as 127 and reads back as about 0.498.
            set {
                name[29] = (byte)(value.r * 255.0f);
                name[30] = (byte)(value.g * 255.0f);
                name[31] = (byte)(value.b * 255.0f);
            }
        }

        /// <summary>
        /// The header overwrites the start of the marshalled bytes, replacing the 0x58 marker bytes
        /// when it is 4 bytes long.
        /// </summary>
        public byte[] ToBytes(byte[] header)
        {
            var data = ToByteArray();
            
            Debug.Log(header.Length + " / " + data.Length);
            int offset = 0;
            header.AddToBuffer(data, ref offset);
            return data;

        }

        /// <summary>
        /// Because this is a struct method, the marker assignments change the instance it is called
        /// on, and the marshalled copy then carries them.
        /// </summary>
        public byte[] ToByteArray()
        {
            first_buffer = 0x58;
            first_buffer1 = 0x58;
            first_buffer2 = 0x58;
            first_buffer3 = 0x58;

            byte[] result = null;
            IntPtr unmanagedBuffer = IntPtr.Zero;
            try
            {
                int rawsize = Marshal.SizeOf(this);
                result = new byte[rawsize];
                unmanagedBuffer = Marshal.AllocHGlobal(rawsize);
                Marshal.StructureToPtr(this, unmanagedBuffer, true);
                Marshal.Copy(unmanagedBuffer, result, 0, rawsize);
            }
            catch (Exception ex)
            {
                // On failure, the result is null if sizing failed, or a partly or wholly unfilled
                // array if a later step failed.
                Debug.LogError(ex.Message);
            }
            finally
            {
                Marshal.FreeHGlobal(unmanagedBuffer);
            }
            return result;
        }

        /// <summary>
        /// Reads sixteen floats from offsets 4 to 67 and the name from 68 to 99, so data needs at
        /// least 100 bytes. The marker bytes are zeroed rather than read.
        /// </summary>
        public Body(byte[] data)
        {
            first_buffer = 0;
            first_buffer1 = 0;
            first_buffer2 = 0;
            first_buffer3 = 0;

            int offset = 4;
            _head = BitConverter.ToSingle(data, offset);
            offset += 4;
            _neck = BitConverter.ToSingle(data, offset);
            offset += 4;
            _middle_back = BitConverter.ToSingle(data, offset);
            offset += 4;
            _shoulder_blade = BitConverter.ToSingle(data, offset);
            offset += 4;
            _upper_arm = BitConverter.ToSingle(data, offset);
            offset += 4;
            _forearm = BitConverter.ToSingle(data, offset);
            offset += 4;
            _hand = BitConverter.ToSingle(data, offset);
            offset += 4;
            _low_back = BitConverter.ToSingle(data, offset);
            offset += 4;
            _hip = BitConverter.ToSingle(data, offset);
            offset += 4;
            _hip_width = BitConverter.ToSingle(data, offset);
            offset += 4;
            _thigh = BitConverter.ToSingle(data, offset);
            offset += 4;
            _leg = BitConverter.ToSingle(data, offset);
            offset += 4;
            _foot_length = BitConverter.ToSingle(data, offset);
            offset += 4;
            _foot_height = BitConverter.ToSingle(data, offset);
            offset += 4;
            _foot_width = BitConverter.ToSingle(data, offset);
            offset += 4;
            _foot_heel_offset = BitConverter.ToSingle(data, offset);
            offset += 4;
            // The 32 copied bytes bring both the profile name and its stored color.
            name = new byte[32];
            Buffer.BlockCopy(data, offset, name, 0, 32);
            // These fields follow the name in the marshalled layout but are not read from data.
            // They start at zero, except _weight, which starts at 1.
            _hand_width = 0;
            _thumb = 0;
            _index_finger = 0;
            _ring_finger = 0;
            _pinky_finger = 0;
            _male = 0;
            _female = 0;
            _weight = 1;
        }

    }
}
