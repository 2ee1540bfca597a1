/*
 * Reads and writes the older version-4 layout: a header, a skipped version string, then for each
 * suit its ids, body model, sensor table, timestamps, speeds, hip positions, raw frames and one
 * 144-byte VR record per frame. The layout has no pointer block, summary, parent connection,
 * calibration poses or props section. Its VR data sits inside every suit block rather than after
 * them. Read returns null on a wrong magic or any exception. Both methods are instance methods.
 */
using System;
using System.IO;
using UnityEngine;
using System.Linq;
using System.Text;
using Jalvorix.Smartsuit;
using NorreNix;

// changes from v1
// adds hip position to the frame data
public class RecordingSerializer4
{
	/// <summary>
	/// The same six bytes as RecordingSerializer13's magic, so the magic alone does not distinguish
	/// this layout.
	/// </summary>
	protected static readonly byte[] rec_magic_number =  new byte[]{82,75,75,33,83,82}; // TELRIDEX!SR - Jalvorix Smartsuit record
	protected static readonly byte block_version = 1;
	protected static readonly byte os_version = 5;
	public const byte file_version = 4;

	/// <summary>
	/// After a 19-byte header (magic 6, block version 1, reserved 4, version 1, suit count 1, two
	/// reserved bytes, reserved Int32), reading moves straight to the version string, with no
	/// pointer block or summary.
	/// </summary>
	public RecInfo Read(String path)
	{
		Debug.LogError("Reading recording v1_2 "+path);
		try
		{
			
			using (FileStream fs = new FileStream(path: path, mode:FileMode.Open, FileAccess.Read)){
				using (BinaryReader reader = new BinaryReader(fs)){
					RecInfo temp = new RecInfo(); 
					temp.fullpath = path;
					byte[] rec_mn = reader.ReadBytes(rec_magic_number.Length);


					if( !StudioSerializer.SameMagic(rec_mn, rec_magic_number))
					{
						return null;
					}

			 		var b_version = reader.ReadByte();
					var reserved = reader.ReadBytes(4);
					temp.Version = reader.ReadByte();
					byte num_of_suits = reader.ReadByte();
					var reserved2 = reader.ReadByte();
					var reserved3 = reader.ReadByte();
					var reserved4 = reader.ReadInt32();

					Int32 length = reader.ReadInt32();
					Encoding.ASCII.GetString(reader.ReadBytes(length));
					// Each suit block has no parent-connection field; the hub ids follow the
					// three-byte suit name directly.
					for(int suit = 0; suit < num_of_suits; suit++)
					{
						SSRInfo ssrec = new SSRInfo();
						var blk_version = reader.ReadByte();
						var suitnameTemp = Encoding.ASCII.GetString(reader.ReadBytes(3));
						ssrec.suitIds = new Jalvorix.Smartsuit.SmartsuitHubInfo();
						ssrec.suitIds.unique_id = new uint[4];
						ssrec.suitIds.unique_id[0] = reader.ReadUInt32();
						ssrec.suitIds.unique_id[1] = reader.ReadUInt32();
						ssrec.suitIds.unique_id[2] = reader.ReadUInt32();
						ssrec.suitIds.unique_id[3] = reader.ReadUInt32();

						ssrec.suitIds.firmware = reader.ReadUInt32();

						ssrec.suitIds.bootloader = reader.ReadUInt32();
						ssrec.suitIds.serial_number = reader.ReadBytes(12);

						ssrec.suitIds.usb_api_version = reader.ReadUInt32();
						ssrec.suitIds.wifi_api_version = reader.ReadUInt32();
						ssrec.suitIds.bt_api_version = reader.ReadUInt32();

						var bodyNameTemp = Encoding.ASCII.GetString(reader.ReadBytes(32)).TrimEnd('\0');
						var total_height = reader.ReadSingle();
						var shoulder_height = reader.ReadSingle();
						var hip_height = reader.ReadSingle();
						var hip_width = reader.ReadSingle();
						var shoulder_width = reader.ReadSingle();
						var arm_span = reader.ReadSingle();
						var ankle_height = reader.ReadSingle();
						var foot_length = reader.ReadSingle();
						var heel_offset = reader.ReadSingle();
						var colorTemp = reader.ReadBytes(3);


						// One byte, so 0 to 255 sensors; it sizes both the 64-byte sensor records
						// and every raw frame.
						var num_sensors = reader.ReadByte();
						ssrec.sensorInfo = new Jalvorix.Smartsuit.SmartsuitSensorsInfo(){details=new SmartsuitSensorInfo[num_sensors]};
						// read Sensors info
						for(int n = 0; n < num_sensors; n++)
						{
							SmartsuitSensorInfo temp_ssi = new Jalvorix.Smartsuit.SmartsuitSensorInfo();
							temp_ssi.first_buffer1 = reader.ReadByte();
							temp_ssi.first_buffer2 = reader.ReadByte();
							temp_ssi.first_buffer3 = reader.ReadByte();
							temp_ssi.first_buffer4 = reader.ReadByte();

							temp_ssi.signature = reader.ReadUInt32();
							temp_ssi.version = reader.ReadUInt32();

							temp_ssi.boot_status = reader.ReadUInt32();
							temp_ssi.boot_version = reader.ReadUInt32();
				
							temp_ssi.is_Calibrated = reader.ReadUInt32();
							temp_ssi.epoch = reader.ReadUInt32();

							temp_ssi.calibrationID = reader.ReadUInt32();
							temp_ssi.reserved = new uint[3];
							temp_ssi.reserved[0] = reader.ReadUInt32();
							temp_ssi.reserved[1] = reader.ReadUInt32();
							temp_ssi.reserved[2] = reader.ReadUInt32();

							temp_ssi.id_unique = new uint[4];
							temp_ssi.id_unique[0] = reader.ReadUInt32();
							temp_ssi.id_unique[1] = reader.ReadUInt32();
							temp_ssi.id_unique[2] = reader.ReadUInt32();
							temp_ssi.id_unique[3] = reader.ReadUInt32();

							temp_ssi.version = reader.ReadUInt32();
							ssrec.sensorInfo.details[n] = temp_ssi;
						}
	
						// read Data Frames
						Int32 frame_num = reader.ReadInt32();
						ssrec.suitname = suitnameTemp;
						ssrec.bodyModel = new Jalvorix.Smartsuit.BodyModel(){name=bodyNameTemp,
								color=colorTemp,
								TotalHeight = total_height, 
								HipHeight = hip_height, 
								ShoulderHeight = shoulder_height, 
								HipWidth=hip_width, 
								ShoulderWidth=shoulder_width, 
								ArmSpan=arm_span,
								AnkleHeight = ankle_height, 
								FootLength=foot_length,
								HeelOffset=heel_offset};
						
						{
						// read timestamp
							Int32 ts_size = reader.ReadInt32();
							// Timestamps carry their own count, separate from frame_num.
							for(int n = 0; n < ts_size; n++)
							{
								Int32 ts = reader.ReadInt32();
								ssrec.AddT(ts);
							}
						}
						// read speed 
						for(int n = 0; n<frame_num; n++)
						{
							float spd = reader.ReadSingle();
							ssrec.AddS(spd);
						}
						// read hip position
						for(int n = 0; n<frame_num; n++)
						{
							var x = reader.ReadSingle();
							var y = reader.ReadSingle();
							var z = reader.ReadSingle();
							ssrec.AddHipPosition(new Vector3(x,y,z));
							}
						// read raw data
						int rawdatalength = 4 + 60 * num_sensors;
						// Raw frames are 4 + 60 × sensors bytes; 10 sensors give 604 bytes per
						// frame.
						for(int n = 0; n < frame_num; n++)
						{
							var raw = reader.ReadBytes(rawdatalength);
								
							ssrec.AddRaw(raw);
						}

						// read vrdata
						for(int n = 0; n < frame_num; n++)
						{
							// Every suit block holds frame_num VR records. All are read to keep
							// the stream aligned, but only the first suit's are passed to AddVRs,
							// so the copies in later suits are dropped.
							var buffer_v = reader.ReadBytes(144);
							if(suit == 0)temp.AddVRs(buffer_v, false, false);
						}
			
						temp.AddInfo(ssrec);



					}
		
					//	finish
					temp.version = "v1.3";
					// Bytes consumed from the start of the file; anything appended after this
					// recording is not read.
					temp.LengthInBinaryFile = reader.BaseStream.Position;
					return temp;
				}
			}
		} catch (Exception ex)
		{
			// Any exception, including EndOfStreamException from a truncated file, ends here and
			// Read returns null.
			Debug.LogError("Failed to read file "+ex.Message+"\n"+ex.StackTrace);
		}
		return null;
		}
	
		 
	
	/// <summary>
	/// Appends in the version-4 layout, creating the file if it is missing. Exceptions propagate to
	/// the caller.
	/// </summary>
	public void WriteRecording(RecInfo rec, String path)
	{
		Debug.LogError("Writing version 3 recording");
		using (FileStream fs = new FileStream(path: path, mode:FileMode.Append, FileAccess.Write, FileShare.None)){
			using (BinaryWriter writer = new BinaryWriter(fs)){
				writer.Write(rec_magic_number);
				writer.Write(block_version);
				writer.Write(new byte[]{0,0,0,0});
				// The literal 4, equal to file_version, which this method does not reference.
				writer.Write((byte)4);
				writer.Write((byte)rec.ssrInfo.Count);
				writer.Write(os_version);
				writer.Write((byte)(1)); // reserved
				writer.Write(StudioSerializer_v1_0.Timestamp); // reserved
				
				var str = System.Text.Encoding.ASCII.GetBytes(SmartsuitStudioVersion.Version);

				writer.Write(str.Length);
				writer.Write(str);
				foreach(SSRInfo sr_info in rec.ssrInfo)
				{
					writer.Write(block_version);
					// Pads the caller's suitname in place to three characters; longer names are
					// cut to their first three.
					while(sr_info.suitname.Length <3)
						sr_info.suitname+=(" ");
						writer.Write(Encoding.ASCII.GetBytes(sr_info.suitname.Substring(0,3)));

					if (sr_info.suitIds.unique_id != null && sr_info.suitIds.unique_id.Length==4) {
						writer.Write((UInt32)sr_info.suitIds.unique_id[0]);
						writer.Write((UInt32)sr_info.suitIds.unique_id[1]);
						writer.Write((UInt32)sr_info.suitIds.unique_id[2]);
						writer.Write((UInt32)sr_info.suitIds.unique_id[3]);

					} else {
						writer.Write((UInt32)0);
						writer.Write((UInt32)0);
						writer.Write((UInt32)0);
						writer.Write((UInt32)0);
					}
					
					writer.Write((uint)sr_info.suitIds.firmware);

					writer.Write((uint)sr_info.suitIds.bootloader);
					writer.Write(sr_info.suitIds.SerialNumber);

					writer.Write((uint)sr_info.suitIds.usb_api_version);
					writer.Write((uint)sr_info.suitIds.wifi_api_version);
					writer.Write((uint)sr_info.suitIds.bt_api_version);
					var nameBytes = new byte[32];
					BodyModel bm;
					if(sr_info.bodyModel != null)
					{
						bm = sr_info.bodyModel;
					}else{
						bm = BodyModel.Default();
						bm.name = "Default";
					}					
					// Names over 32 characters are cut to 32 before ASCII encoding, which gives
					// one byte per character, so the copy always fits the 32-byte field. A
					// 40-character name keeps its first 32.
					var name = Encoding.ASCII.GetBytes(bm.name.Length > 32 ? bm.name.Substring(0, 32) : bm.name);
					Buffer.BlockCopy(name, 0, nameBytes, 0, name.Length);										
					writer.Write(nameBytes, 0  , 32);
					
					writer.Write(bm.TotalHeight);
					writer.Write(bm.ShoulderHeight);
					writer.Write(bm.HipHeight);
					writer.Write(bm.HipWidth);
					writer.Write(bm.ShoulderWidth);
					writer.Write(bm.ArmSpan);
					writer.Write(bm.AnkleHeight);
						writer.Write(bm.FootLength);
						writer.Write(bm.HeelOffset);

							
					
					writer.Write(bm.color);


					// write sensor info
					writer.Write((byte)sr_info.sensorCount);
					for(int n = 0; n < sr_info.sensorCount; n++)
					{
						SmartsuitSensorInfo temp;
						// sensorCount decides how many records are written. Missing entries become
						// blank records, and short arrays are swapped for zeroed ones so every
						// 64-byte record is complete.
						if(sr_info.sensorInfo.details != null && n<=sr_info.sensorInfo.details.Length-1)
						{
							temp =sr_info.sensorInfo.details[n];
							if(temp.id_unique == null || temp.id_unique.Length<4)temp.id_unique = new uint[4];
							if(temp.reserved == null || temp.reserved.Length<3)temp.reserved = new uint[3];
						}else{
							temp = new Jalvorix.Smartsuit.SmartsuitSensorInfo();
							temp.id_unique = new uint[4];
							temp.reserved = new uint[3];
						}
						writer.Write(temp.first_buffer1);
						writer.Write(temp.first_buffer2);
						writer.Write(temp.first_buffer3);
						writer.Write(temp.first_buffer4);
						writer.Write(temp.signature);
						writer.Write(temp.version);
						writer.Write(temp.boot_status);
						writer.Write(temp.boot_version);

						writer.Write(temp.is_Calibrated);
						writer.Write(temp.epoch);

						
						writer.Write(temp.calibrationID);
						writer.Write(temp.reserved[0]);
						writer.Write(temp.reserved[1]);
						writer.Write(temp.reserved[2]);

						writer.Write(temp.id_unique[0]);
						writer.Write(temp.id_unique[1]);
						writer.Write(temp.id_unique[2]);
						writer.Write(temp.id_unique[3]);
					
						writer.Write(temp.version);
					}
				
				
				
					// write T frames
					writer.Write(sr_info.FramesCount);
					// Speeds, hip positions and raw frames are written in full, and Read expects
					// exactly FramesCount of each.
					writer.Write(sr_info.tData.Count);
					foreach(int t in sr_info.tData)
					{
						writer.Write(t);
					}
					foreach(float s in sr_info.sData)
					{
						writer.Write(s);
					}
					foreach(Vector3 v in sr_info.hipPositions)
					{
						writer.Write(v.x);
						writer.Write(v.y);
						writer.Write(v.z);
					}

					foreach(byte[] rawData in sr_info.rawData)
					{
											writer.Write(rawData);
					}

					// One 144-byte VR record per frame inside every suit block, as Read expects,
					// empty past the end of the list.
					for(int n = 0; n < sr_info.FramesCount; n++)
					{
						// Every suit block repeats the same VrData entries starting at index 0.
						// With FramesCount 100 and 60 entries, 60 real and 40 default records are
						// written. Read keeps only the first suit's copies.
						var v = n < rec.VrData.Count ? rec.VrData[n] : new SSRInfo.VRTransform();
						// Must produce exactly 144 bytes to match Read's ReadBytes(144).
						writer.Write(v.ToBytes(144, false, false));
					}
				}
				
			}
		}

	}
	

}
