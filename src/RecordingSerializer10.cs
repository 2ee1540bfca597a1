/*
 * Reads and writes one binary recording layout: a fixed header, then one block per suit, then a
 * list of props, all through BinaryReader and BinaryWriter, which use little-endian order. Read
 * walks the stream field by field into a RecInfo and returns null if the leading tag does not
 * match or if any exception is thrown. WriteRecording emits the same fields in the same order,
 * widths and counts, so a change to the layout in one method must be mirrored in the other. The VR
 * transforms live on the RecInfo rather than on each suit, so both methods treat them apart from
 * the other per-frame data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;

/// <summary>
/// Serializer/Deserializer for recordings VERSION 1_10
/// </summary>
public class RecordingSerializer10
{
	/// <summary>
	/// Six-byte tag written first by WriteRecording and compared first by Read; a file whose first
	/// six bytes differ makes Read return null without logging.
	/// </summary>
	public static readonly byte[] rec_magic_number = new byte[] { 82, 75, 75, 33, 83, 82 };
	/// <summary>
	/// Written as the header's version byte; Read stores whatever byte it finds in recInfo.Version
	/// and does not compare it with this value.
	/// </summary>
	public const byte file_version = 16;
	/// <summary>
	/// Written once in the header and again at the start of every suit block; Read consumes both
	/// bytes but does not act on them.
	/// </summary>
	private static readonly byte block_version = 1;
	private static readonly byte os_version = 5;

	/// <summary>
	/// Returns null on a tag mismatch or on any exception, such as a truncated file making a
	/// ReadInt32 or ReadSingle throw; a partly filled RecInfo is never returned.
	/// </summary>
	public static RecInfo Read(string path)
	{
		Debug.LogError("Reading recording v1_10 " + path);

		RecInfo recInfo = new RecInfo();
		recInfo.fullpath = path;

		try
		{
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				using (BinaryReader reader = new BinaryReader(fs))
				{
					if (!StudioSerializer.SameMagic(reader.ReadBytes(rec_magic_number.Length), rec_magic_number))
					{
						return null;
					}
					// Header layout after the six tag bytes: block version (1 byte), reserved (4),
					// file version (1), suit count (1), OS byte (1), time type (1), timestamp (4),
					// then an int length and that many ASCII bytes.
					byte blockVersion = reader.ReadByte(); // header reserved space
					byte[] reserved = reader.ReadBytes(4); // header reserved space
					recInfo.Version = (int)reader.ReadByte();
					// Being one byte, the suit count caps a file at 255 suit blocks.
					byte nsuits = reader.ReadByte();
					byte osVersion = reader.ReadByte();
					byte timeType = reader.ReadByte();
					int timestamp = reader.ReadInt32();
					int currentFileVersionLength = reader.ReadInt32();
					// Consumed so the stream stays aligned; the decoded string is not stored.
					string currentFileVersion = Encoding.ASCII.GetString(reader.ReadBytes(currentFileVersionLength));

					for (int suitIndex = 0; suitIndex < nsuits; suitIndex++)
					{

						SSRInfo suitData = new SSRInfo();

						byte ssrBlockVersion = reader.ReadByte();

						// Suit names take exactly 3 bytes; the writer pads or cuts names to fit.
						string suit = Encoding.ASCII.GetString(reader.ReadBytes(3));
						suitData.suitIds = new SmartsuitHubInfo();
						suitData.suitIds.unique_id = new UInt32[4];
						suitData.suitIds.unique_id[0] = reader.ReadUInt32();
						suitData.suitIds.unique_id[1] = reader.ReadUInt32();
						suitData.suitIds.unique_id[2] = reader.ReadUInt32();
						suitData.suitIds.unique_id[3] = reader.ReadUInt32();
						suitData.suitIds.firmware = reader.ReadUInt32();
						suitData.suitIds.bootloader = reader.ReadUInt32();
						// Exactly 12 bytes are taken here, so whatever the writer emits for
						// SerialNumber must be 12 bytes long or every later field shifts.
						suitData.suitIds.serial_number = reader.ReadBytes(12);
						suitData.suitIds.usb_api_version = reader.ReadUInt32();
						suitData.suitIds.wifi_api_version = reader.ReadUInt32();
						suitData.suitIds.bt_api_version = reader.ReadUInt32();

						// Fixed 32-byte field; trailing zero bytes from the writer's zeroed buffer
						// are trimmed, and a name that fills all 32 bytes is kept whole.
						string bodyName = Encoding.ASCII.GetString(reader.ReadBytes(32)).TrimEnd('\0');
						float totalHeight = reader.ReadSingle();
						float shoulderHeight = reader.ReadSingle();
						float hipHeight = reader.ReadSingle();
						float hipWidth = reader.ReadSingle();
						float shoulderWidth = reader.ReadSingle();
						float armspan = reader.ReadSingle();
						float ankleHeight = reader.ReadSingle();
						float footLength = reader.ReadSingle();
						float heelOffset = reader.ReadSingle();
						// Three bytes; the writer writes model.color as-is, so it must hold
						// exactly three bytes.
						byte[] suitColor = reader.ReadBytes(3);

						// Each sensor record is 64 bytes: four single bytes, then 15 UInt32
						// values.
						byte nsensors = reader.ReadByte();
						suitData.sensorInfo = new SmartsuitSensorsInfo { details = new SmartsuitSensorInfo[nsensors] };
						for (int sensorIndex = 0; sensorIndex < nsensors; sensorIndex++)
						{
							var sensInfo = new SmartsuitSensorInfo();
							sensInfo.first_buffer1 = reader.ReadByte();
							sensInfo.first_buffer2 = reader.ReadByte();
							sensInfo.first_buffer3 = reader.ReadByte();
							sensInfo.first_buffer4 = reader.ReadByte();
							sensInfo.signature = reader.ReadUInt32();
							sensInfo.version = reader.ReadUInt32();
							sensInfo.boot_status = reader.ReadUInt32();
							sensInfo.boot_version = reader.ReadUInt32();
							sensInfo.is_Calibrated = reader.ReadUInt32();
							sensInfo.epoch = reader.ReadUInt32();
							sensInfo.calibrationID = reader.ReadUInt32();
							sensInfo.reserved = new uint[3];
							sensInfo.reserved[0] = reader.ReadUInt32();
							sensInfo.reserved[1] = reader.ReadUInt32();
							sensInfo.reserved[2] = reader.ReadUInt32();
							sensInfo.id_unique = new uint[4];
							sensInfo.id_unique[0] = reader.ReadUInt32();
							sensInfo.id_unique[1] = reader.ReadUInt32();
							sensInfo.id_unique[2] = reader.ReadUInt32();
							sensInfo.id_unique[3] = reader.ReadUInt32();
							// A second version word sits at the end of each record and overwrites
							// the value read above; the writer puts sensInfo.version in both
							// slots, so they match after a round trip.
							sensInfo.version = reader.ReadUInt32();
							suitData.sensorInfo.details[sensorIndex] = sensInfo;
						}

						// nFrames sets how many S values, hip positions, raw frames and VR
						// transforms follow, while the T list carries its own count.
						int nFrames = reader.ReadInt32();
						suitData.suitname = suit;
						suitData.bodyModel = new BodyModel
						{
							name = bodyName,
							color = suitColor,
							TotalHeight = totalHeight,
							HipHeight = hipHeight,
							ShoulderHeight = shoulderHeight,
							HipWidth = hipWidth,
							ShoulderWidth = shoulderWidth,
							ArmSpan = armspan,
							AnkleHeight = ankleHeight,
							FootLength = footLength,
							HeelOffset = heelOffset
						};

						int ntdata = reader.ReadInt32();

						for (int _i = 0; _i < ntdata; _i++)
							suitData.AddT(reader.ReadInt32());

						for (int _i = 0; _i < nFrames; _i++)
							suitData.AddS(reader.ReadSingle());

						for (int _i = 0; _i < nFrames; _i++)
							suitData.AddHipPosition(new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()));

						// Raw frame size grows 60 bytes per sensor plus 4; with 19 sensors that is
						// 4 + 1140 = 1144 bytes per frame.
						int rawLength = 4 + 60 * nsensors;
						for (int _i = 0; _i < nFrames; _i++)
							suitData.AddRaw(reader.ReadBytes(rawLength));

						for (int _i = 0; _i < nFrames; _i++)
						{
							// Every suit block holds nFrames transforms, so they are always
							// consumed to keep the stream aligned, but only suit 0's are kept.
							byte[] b = reader.ReadBytes(SSRInfo.VRTransform.VRTransformSizeInBytesV9());
							if (suitIndex == 0) // only add for the first suit
								recInfo.AddVRsV9(b);
						}

						// Each calibration frame is a float time, an int sensor count and an int
						// pose, followed by 4 + 60 × count raw bytes, so 19 sensors give 12 + 1144
						// = 1156 bytes.
						int numberOfCalibrationFrames = reader.ReadInt32();
						for (int tPoseIndex = 0; tPoseIndex < numberOfCalibrationFrames; tPoseIndex++)
						{
							var time = reader.ReadSingle();
							var numOfSensors = reader.ReadInt32();
							var pose = (CalibrationPose.Pose)reader.ReadInt32();
							var rawcalibrationdata = reader.ReadBytes(4 + numOfSensors * 60);
							CalibrationPoseFrame cpf = new CalibrationPoseFrame(time, rawcalibrationdata, pose);
							suitData.AddTp(cpf);
						}
						recInfo.AddInfo(suitData);
					}

					// Props follow the last suit block and belong to the whole recording.
					int numOfProps = reader.ReadInt32();

					for (int propIndex = 0; propIndex < numOfProps; propIndex++)
					{

						Jalvorix.Smartsuit.Studio.Prop prop = new Jalvorix.Smartsuit.Studio.Prop();
						int nameLength = reader.ReadInt32();
						prop.name = Encoding.ASCII.GetString(reader.ReadBytes(nameLength));

						int uuidLength = reader.ReadInt32();
						prop.uuid = Encoding.ASCII.GetString(reader.ReadBytes(uuidLength));

						// Two boolean bytes follow: the first sets visibility and the second is
						// skipped; the writer fills both from p.forward, so after a round trip
						// VisibilityState reflects that value.
						prop.VisibilityState = reader.ReadBoolean() ? Jalvorix.Smartsuit.Studio.Prop.Visibility.VISIBLE : Jalvorix.Smartsuit.Studio.Prop.Visibility.HIDDEN;
						/*forward*/
						reader.ReadBoolean();

						prop.profile = new PropProfile();

						int nameLengthProp = reader.ReadInt32();
						prop.profile.name = Encoding.ASCII.GetString(reader.ReadBytes(nameLengthProp));

						int uuidLengthProp = reader.ReadInt32();
						prop.profile.uuid = Encoding.ASCII.GetString(reader.ReadBytes(uuidLengthProp));

						prop.profile.dimensions = new Vector3();
						prop.profile.dimensions.x = reader.ReadSingle();
						prop.profile.dimensions.y = reader.ReadSingle();
						prop.profile.dimensions.z = reader.ReadSingle();

						prop.profile.color = new Color();
						prop.profile.color.r = reader.ReadSingle();
						prop.profile.color.g = reader.ReadSingle();
						prop.profile.color.b = reader.ReadSingle();
						prop.profile.color.a = reader.ReadSingle();

						prop.profile.trackerOffset = new PropProfile.ReferencePoint();
						// Rotations are stored as three floats (x, y, z), not four.
						prop.profile.trackerOffset.position.x = reader.ReadSingle();
						prop.profile.trackerOffset.position.y = reader.ReadSingle();
						prop.profile.trackerOffset.position.z = reader.ReadSingle();
						prop.profile.trackerOffset.rotation.x = reader.ReadSingle();
						prop.profile.trackerOffset.rotation.y = reader.ReadSingle();
						prop.profile.trackerOffset.rotation.z = reader.ReadSingle();

						prop.profile.pivot = new PropProfile.ReferencePoint();
						prop.profile.pivot.position.x = reader.ReadSingle();
						prop.profile.pivot.position.y = reader.ReadSingle();
						prop.profile.pivot.position.z = reader.ReadSingle();

						prop.profile.pivot.rotation.x = reader.ReadSingle();
						prop.profile.pivot.rotation.y = reader.ReadSingle();
						prop.profile.pivot.rotation.z = reader.ReadSingle();

						// Each grip is seven floats: radius, three for position and three for
						// rotation.
						int gripCount = reader.ReadInt32();
						prop.profile.grips = new List<PropProfile.RadiusReferencePoint>();

						for (int i = 0; i < gripCount; i++)
						{
							PropProfile.RadiusReferencePoint refPoint = new PropProfile.RadiusReferencePoint();
							refPoint.radius = reader.ReadSingle();
							refPoint.position.x = reader.ReadSingle();
							refPoint.position.y = reader.ReadSingle();
							refPoint.position.z = reader.ReadSingle();
							refPoint.rotation.x = reader.ReadSingle();
							refPoint.rotation.y = reader.ReadSingle();
							refPoint.rotation.z = reader.ReadSingle();
							prop.profile.grips.Add(refPoint);
						}

						// Marks every loaded prop as a playback prop.
						prop.IsPlayback = true;

						recInfo.props.Add(prop);
					}

					// This string is set the same way whatever the header's version byte held.
					recInfo.version = "v1.8";
					// Stream position after the last prop, that is, the count of bytes this method
					// consumed; any bytes after it are left unread.
					recInfo.LengthInBinaryFile = reader.BaseStream.Position;

					return recInfo;
				}
			}
		}
		catch (Exception e)
		{

			// Any read failure, truncation included, is logged here and turned into a null result.
			Debug.LogError("Failed to read file " + e.Message + "\n" + e.StackTrace);

			return null;
		}
	}


	/// <summary>
	/// FileMode.Create replaces an existing file; exceptions are not caught here and reach the
	/// caller.
	/// </summary>
	public void WriteRecording(RecInfo rec, string path)
	{
		Debug.LogError("Writing version 3 recording");

		using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
		{
			using (BinaryWriter writer = new BinaryWriter(fs))
			{
				writer.Write(rec_magic_number);
				writer.Write(block_version);
				writer.Write(new byte[4]);
				writer.Write(file_version);
				// The suit count is cast to a byte, matching the one-byte field Read expects.
				writer.Write((byte)rec.ssrInfo.Count);
				writer.Write(os_version);
				// Time type is always written as 1.
				writer.Write((byte)1);
				// Read takes a 4-byte int at this spot.
				writer.Write(StudioSerializer_v1_0.Timestamp);
				Byte[] sv = System.Text.Encoding.ASCII.GetBytes(SmartsuitStudioVersion.Version);
				writer.Write(sv.Length);
				writer.Write(sv);

				foreach (SSRInfo s in rec.ssrInfo)
				{
					writer.Write(block_version);
					// Pads short names with spaces in place on the SSRInfo, then Substring cuts
					// longer names to three characters; "A" becomes "A  ".
					while (s.suitname.Length < 3)
					{
						s.suitname += " ";
					}

					writer.Write(Encoding.ASCII.GetBytes(s.suitname.Substring(0, 3)));

					// A missing or wrongly sized id array is written as four zero words so the
					// block keeps its 16 bytes.
					if (s.suitIds.unique_id != null && s.suitIds.unique_id.Length == 4)
					{
						writer.Write(s.suitIds.unique_id[0]);
						writer.Write(s.suitIds.unique_id[1]);
						writer.Write(s.suitIds.unique_id[2]);
						writer.Write(s.suitIds.unique_id[3]);
					}
					else
					{
						writer.Write((UInt32)0);
						writer.Write((UInt32)0);
						writer.Write((UInt32)0);
						writer.Write((UInt32)0);

					}
					writer.Write(s.suitIds.firmware);
					writer.Write(s.suitIds.bootloader);
					writer.Write(s.suitIds.SerialNumber);
					writer.Write(s.suitIds.usb_api_version);
					writer.Write(s.suitIds.wifi_api_version);
					writer.Write(s.suitIds.bt_api_version);

					var name = new byte[32];
					//unity struct
					BodyModel model = s.bodyModel != null ? s.bodyModel : BodyModel.Default();
					if (s.bodyModel == null)
						model.name = "Default";

					byte[] bodyName = Encoding.ASCII.GetBytes(model.name);
					Buffer.BlockCopy(bodyName, 0, name, 0, Math.Min(bodyName.Length, name.Length));
					writer.Write(name, 0, 32);

					writer.Write(model.TotalHeight);
					writer.Write(model.ShoulderHeight);
					writer.Write(model.HipHeight);
					writer.Write(model.HipWidth);
					writer.Write(model.ShoulderWidth);
					writer.Write(model.ArmSpan);
					writer.Write(model.AnkleHeight);
					writer.Write(model.FootLength);
					writer.Write(model.HeelOffset);

					writer.Write(model.color);
					// Exactly s.sensorCount records are written; indexes beyond the details array
					// get a blank record, so the count byte and the records always agree.
					writer.Write((byte)s.sensorCount);

					for (int sensorIndex = 0; sensorIndex < s.sensorCount; sensorIndex++)
					{
						SmartsuitSensorInfo sensInfo;
						if (s.sensorInfo.details != null && sensorIndex <= s.sensorInfo.details.Length - 1)
						{
							sensInfo = s.sensorInfo.details[sensorIndex];
							// Short or missing arrays are replaced so the fixed indexing below
							// cannot go out of range.
							if (sensInfo.id_unique == null || sensInfo.id_unique.Length < 4)
							{
								sensInfo.id_unique = new UInt32[4];
							}
							if (sensInfo.reserved == null || sensInfo.reserved.Length < 3)
							{
								sensInfo.reserved = new UInt32[3];
							}
						}
						else
						{
							sensInfo = new SmartsuitSensorInfo()
							{
								id_unique = new UInt32[4],
								reserved = new UInt32[3]
							};
						}
						writer.Write(sensInfo.first_buffer1);
						writer.Write(sensInfo.first_buffer2);
						writer.Write(sensInfo.first_buffer3);
						writer.Write(sensInfo.first_buffer4);
						writer.Write(sensInfo.signature);
						writer.Write(sensInfo.version);
						writer.Write(sensInfo.boot_status);
						writer.Write(sensInfo.boot_version);
						writer.Write(sensInfo.is_Calibrated);
						writer.Write(sensInfo.epoch);
						writer.Write(sensInfo.calibrationID);
						writer.Write(sensInfo.reserved[0]);
						writer.Write(sensInfo.reserved[1]);
						writer.Write(sensInfo.reserved[2]);
						writer.Write(sensInfo.id_unique[0]);
						writer.Write(sensInfo.id_unique[1]);
						writer.Write(sensInfo.id_unique[2]);
						writer.Write(sensInfo.id_unique[3]);
						writer.Write(sensInfo.version);
					}

					// Read then takes exactly this many S values, hip positions, raw frames and VR
					// transforms, but the loops below write whatever sData, hipPositions and
					// rawData hold, so each must contain FramesCount entries.
					writer.Write(s.FramesCount);
					// The T list is written with its own count, so its length may differ from
					// FramesCount.
					writer.Write(s.tData.Count);

					foreach (int t in s.tData)
						writer.Write(t);

					foreach (float _s in s.sData)
						writer.Write(_s);

					foreach (Vector3 _v in s.hipPositions)
					{
						writer.Write(_v.x);
						writer.Write(_v.y);
						writer.Write(_v.z);
					}

					foreach (byte[] s_r in s.rawData)
					{
						writer.Write(s_r);
					}

					// The VR transforms are stored on rec, not per suit, so the same list is written
					// inside every suit block. Read consumes nFrames transforms per suit but keeps
					// only those from the first suit, so FramesCount are written, empty past the end.
					for (int j = 0; j < s.FramesCount; j++)
					{
						// Read takes VRTransformSizeInBytesV9() bytes per frame, so ToBytes must
						// yield exactly that many, including for the empty transform.
						writer.Write((j < rec.VrData.Count ? rec.VrData[j] : new SSRInfo.VRTransform()).ToBytes());
					}

					// Each frame's raw bytes go out as stored, and Read expects 4 + 60 ×
					// numOfSensors of them.
					writer.Write(s.tPoses.Count);
					for (int index = 0; index < s.tPoses.Count; index++)
					{
						writer.Write(s.tPoses[index].time);
						writer.Write(s.tPoses[index].numOfSensors);
						writer.Write((int)s.tPoses[index].pose);
						writer.Write(s.tPoses[index].frame);
					}
				}

				// Props are written once, after every suit block, matching where Read looks for
				// them.
				Debug.LogError("Writing props " + rec.props.Count);

				//write number of props
				writer.Write(rec.props.Count);

				//write props
				foreach (Jalvorix.Smartsuit.Studio.Prop p in rec.props)
				{
					// Strings are written as an int length then ASCII bytes; Encoding.ASCII
					// replaces characters outside ASCII with '?'.
					byte[] bodyname = Encoding.ASCII.GetBytes(p.name);
					writer.Write(bodyname.Length);
					writer.Write(bodyname);

					byte[] uuid = Encoding.ASCII.GetBytes(p.uuid);
					writer.Write(uuid.Length);
					writer.Write(uuid);


					// Two boolean bytes fill the slots Read uses for visibility and then skips.
					writer.Write(p.forward);
					writer.Write(p.forward);

					byte[] propname = Encoding.ASCII.GetBytes(p.profile.name);
					writer.Write(propname.Length);
					writer.Write(propname);

					byte[] propuuid = Encoding.ASCII.GetBytes(p.profile.uuid);
					writer.Write(propuuid.Length);
					writer.Write(propuuid);

					//unity struct
					writer.Write(p.profile.dimensions.x);
					writer.Write(p.profile.dimensions.y);
					writer.Write(p.profile.dimensions.z);

					writer.Write(p.profile.color.r);
					writer.Write(p.profile.color.g);
					writer.Write(p.profile.color.b);
					writer.Write(p.profile.color.a);

					//unity struct
					writer.Write(p.profile.trackerOffset.position.x);
					writer.Write(p.profile.trackerOffset.position.y);
					writer.Write(p.profile.trackerOffset.position.z);

					writer.Write(p.profile.trackerOffset.rotation.x);
					writer.Write(p.profile.trackerOffset.rotation.y);
					writer.Write(p.profile.trackerOffset.rotation.z);


					//unity struct
					writer.Write(p.profile.pivot.position.x);
					writer.Write(p.profile.pivot.position.y);
					writer.Write(p.profile.pivot.position.z);

					//unity struct
					writer.Write(p.profile.pivot.rotation.x);
					writer.Write(p.profile.pivot.rotation.y);
					writer.Write(p.profile.pivot.rotation.z);

					// Grip count, then seven floats per grip, in the order Read expects.
					writer.Write(p.profile.grips.Count);

					foreach (PropProfile.RadiusReferencePoint rp in p.profile.grips)
					{
						PropProfile.RadiusReferencePoint _rp = rp;

						writer.Write(_rp.radius);

						writer.Write(_rp.position.x);
						writer.Write(_rp.position.y);
						writer.Write(_rp.position.z);

						writer.Write(_rp.rotation.x);
						writer.Write(_rp.rotation.y);
						writer.Write(_rp.rotation.z);
					}
				}
			}
		}
	}
}
