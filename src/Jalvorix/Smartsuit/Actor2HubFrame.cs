/*
 * Builds a hub Frame from a SmartsuitActor's current pose and serializes frames to bytes.
 * FromActor fills one sensor record per humanoid bone, taking each address from BoneOfAddr.
 * PackFrame writes a 4-byte name header followed by fixed 60-byte sensor blocks. It advances its
 * offset by the byte counts that the two BlockCopy helpers return.
 */
using System;
using System.Text;
using UnityEngine;
namespace Jalvorix.Smartsuit
{
	public class Actor2HubFrame
	{
		/// <summary>
		/// Indexed by HumanBodyBones value, so entry i is the address written for bone i. The first
		/// 19 entries agree with addrOfBone in MachineLearningExtension, and the last two serve
		/// LeftToes and RightToes.
		/// </summary>
		static int[] BoneOfAddr = new int[21]
			{
				160,
				1,
				129,
				2,
				130,
				3,
				131,
				161,
				162,
				163,
				64,
				33,
				97,
				34,
				98,
				35,
				99,
				36,
				100,
				4,
				132,
			};
		public SmartsuitActor actor;
		public static Frame FromActor(SmartsuitActor actor, bool includeToes = true)
		{
			// 21 covers HumanBodyBones 0 to 20 including both toes; 19 stops after RightHand.
			int size = includeToes ? 21 : 19;
			Frame frame = new Frame(
					actor.CurrentState.name,
					actor.CurrentState.ipAddress,
					size,
					actor.CurrentState.isUnicast,
					actor.HasProfile,
					actor.CurrentState.profileToggle,
					actor.CurrentState.isRunningBodyModel,
					actor.CurrentState.isUsingFuseData,
					actor.CurrentState.timestamp,
					actor.CurrentState.state
					);
			for(int i = 0; i < frame.sensors.Length; i++)
			{
				Transform bone = actor.Bone((HumanBodyBones)i);
				frame.sensors[i].addr = (byte)(BoneOfAddr[i]);
				// Undoes the step bone.rotation = sensor * poseOffsets[j] that
				// SmartsuitFrozenActor applies, which recovers the sensor rotation before the NED
				// conversion.
				frame.sensors[i].quaternion = ReferenceSpace.Unity2NED(bone.rotation*Quaternion.Inverse(actor.poseOffsets[i]));
				// The magnetometer slot carries the bone's position in NED, not a field reading.
				frame.sensors[i].magnetometer = ReferenceSpace.Unity2NED(bone.position);
				// Acceleration and gyro get random values: a unit vector, and a vector no longer
				// than 0.001.
				frame.sensors[i].acceleration =UnityEngine.Random.onUnitSphere;
				frame.sensors[i].gyro =UnityEngine.Random.insideUnitSphere*0.001f;
				// Seconds become whole microseconds, e.g. 2.5 gives 2500000.
				frame.sensors[i].microseconds =(uint)( actor.CurrentState.timestamp* 1000000f);
			}

			return frame;
		}

		public static byte[] PackFrame(Frame frame)
		{
			// Each block holds 4 single bytes, 13 four-byte floats and one uint: 4 + 52 + 4 = 60.
			// With 21 sensors the buffer is 1264 bytes.
			byte[] output = new byte[4+frame.sensors.Length * 60];
			int offset = 4;
			var name = Encoding.ASCII.GetString(output, 0, offset-1);
			byte[] frametype = Encoding.ASCII.GetBytes(frame.name);
			Buffer.BlockCopy(frametype,0,output,0,frametype.Length);
			for (int i = 0; i < frame.sensors.Length; i++)
			{
				offset = 4 + i * 60;
				MCU sensor = frame.sensors[i];
				output[offset] =sensor.addr;
				offset++;
				output[offset] = sensor.isAnotherSensorConnected;
				offset++;
				output[offset] = sensor.behavior;
				offset++;
				output[offset] = sensor.command;
				offset++;

				offset += BlockCopyFloat(ref output, sensor.acceleration.x, offset);
				offset += BlockCopyFloat(ref output, sensor.acceleration.y, offset);
				offset += BlockCopyFloat(ref output, sensor.acceleration.z, offset);

				offset += BlockCopyFloat(ref output, sensor.quaternion.w, offset);
				offset += BlockCopyFloat(ref output, sensor.quaternion.x, offset);
				offset += BlockCopyFloat(ref output, sensor.quaternion.y, offset);
				offset += BlockCopyFloat(ref output, sensor.quaternion.z, offset);

				offset += BlockCopyFloat(ref output, sensor.gyro.x, offset);
				offset += BlockCopyFloat(ref output, sensor.gyro.y, offset);
				offset += BlockCopyFloat(ref output, sensor.gyro.z, offset);

				offset += BlockCopyFloat(ref output, sensor.magnetometer.x, offset);
				offset += BlockCopyFloat(ref output, sensor.magnetometer.y, offset);
				offset += BlockCopyFloat(ref output, sensor.magnetometer.z, offset);

				offset += BlockCopyUInt(ref output, sensor.microseconds, offset);
			}

			return output;
		}
		public static int BlockCopyFloat(ref byte[] data, float val, int offset)
		{
			byte[] floatdata = BitConverter.GetBytes(val);
			Buffer.BlockCopy(floatdata, 0, data, offset, floatdata.Length);
			return floatdata.Length;
		}
		public static int BlockCopyUInt(ref byte[] data, uint val, int offset)
		{
			byte[] floatdata = BitConverter.GetBytes(val);
			Buffer.BlockCopy(floatdata, 0, data, offset, floatdata.Length);
			return floatdata.Length;
		}

		public Frame frame
		{
			get
			{
				// Builds a fresh Frame, toes included, on every read.
				return FromActor(actor);
			}
		}
	}
}
