using System;
using UnityEngine;
using System.Runtime.InteropServices;
using Jalvorix.Smartsuit;



namespace Jalvorix.Smartsuit {
	/// <summary>
	/// SUIT
	/// All Data sent has at address 4 has a flag about the nature of the data:
	///  1: Positioning data, see below for the contents
	///  2: Suit meta data. Gives info about where all the sensors are mounted in the suit. Use this to create a basic full body rig in your software
	///  3: Sensor meta data: You will need one entire frame from all sensors, and to wait until you have all sensors' worth of data. meta data comes every 5 seconds, but is only accepted once 
	/// </summary> 
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct MCU
	{
		/// <summary>
		/// Addresses (branch * 32 + link) of sensors the filters look for.
		/// </summary>
		public enum LOCAL_ADDRESS
		{
			LEFT_FOOT = 3,
			RIGHT_FOOT = 131
		}

		/// <summary>
		/// SENSOR ADDRESS
		/// Position 4 in packet.
		/// The value in the first (of four) position(s) in the packet
		/// use ".Branch" and ".Link" to get decimalized 0-32, 0-32 values. 
		/// </summary>
		public byte addr;        // 1 byte
		
		/// <summary>
		/// SENSOR IS CONNECTED (Older Firmwares).
		/// Position 5 in packet.
		/// </summary>
		public byte isAnotherSensorConnected;


		/// <summary>
		/// Sensor behaviour
		/// 0 - Default, idle/still state (-> Not moving)
		/// 1 - Known yaw drift behaviour
		/// 2 - Moving (full acceleration)
		/// </summary>
		public byte behavior;
		
		public byte command;     // 1 byte

		public Vector3 acceleration;  // 3, 4-b floats = 12 bytes

		public Quaternion quaternion;  // 4, 4-b floats = 16 bytes

		public Vector3 gyro;

		public Vector3 magnetometer;

		public uint microseconds; 
		
		/// <summary>
		/// Bits 7 down to 2 of command are flags. Bits 1 and 0 are not read here.
		/// </summary>
		public bool MagneticInterference => ((command >> 7) & 1) != 0;
		public bool GyroOverflow => ((command >> 6) & 1) != 0;
		public bool Local_settings_trust => ((command >> 5) & 1) != 0;
		public bool AccelOverflow => ((command >> 4) & 1) != 0;
		public bool Lost => ((command >> 3) & 1) != 0;
		public bool MagOverflow => ((command >> 2) & 1) != 0;
		
		public Quaternion UnityQuaternion => ReferenceSpace.NED2Unity(quaternion);
		/// <summary>
		/// Position and velocity are read from the magnetometer and gyro fields, converted as they
		/// stand.
		/// </summary>
		public Vector3 UnityPosition => ReferenceSpace.NED2Unity(magnetometer);
		public Vector3 UnityVelocity => ReferenceSpace.NED2Unity(gyro);
		/// <summary>
		/// Acceleration and magnetometer are rotated by the sensor quaternion before the axis
		/// conversion.
		/// </summary>
		public Vector3 UnityAcceleration => ReferenceSpace.NED2Unity(quaternion * acceleration);
		public Vector3 UnityMagnetometer => ReferenceSpace.NED2Unity(quaternion * magnetometer);
		
		/// <summary>
		/// Two uppercase hex digits, for example "46" for address 70.
		/// </summary>
		public string HEX => BitConverter.ToString(new [] { this.addr });
		/// <summary>
		/// The address splits into Branch = addr / 32 and Link = addr % 32, so address 70 gives
		/// branch 2, link 6.
		/// </summary>
		public Branch Branch => (Branch)Mathf.FloorToInt(this.addr / (float) 32);
		public int Link => this.addr % 32;

		/// <summary>
		/// Only the continuous values are blended. addr, command, isAnotherSensorConnected and
		/// behavior come from a. Microseconds blend as a + (b - a) * t, so 1000 to 2000 at t = 0.25
		/// gives 1250. This assumes b is not earlier than a, since the uint subtraction cannot go
		/// negative.
		/// </summary>
		public static MCU Lerp(MCU mcu_a, MCU mcu_b, float t) {
			return new MCU {
				microseconds = mcu_a.microseconds + (uint) (((float)(mcu_b.microseconds - mcu_a.microseconds) ) * t),
				quaternion = Quaternion.Lerp(mcu_a.quaternion, mcu_b.quaternion, t), 
				acceleration = Vector3.Lerp(mcu_a.acceleration, mcu_b.acceleration, t), 
				magnetometer = Vector3.Lerp(mcu_a.magnetometer, mcu_b.magnetometer, t), 
				gyro = Vector3.Lerp(mcu_a.gyro, mcu_b.gyro, t), 
				addr = mcu_a.addr, 
				command = mcu_a.command,
				isAnotherSensorConnected = mcu_a.isAnotherSensorConnected, 
				behavior = mcu_a.behavior
			};
		}
	}

	[Serializable]
	public struct BoneMapping
	{

		[SerializeField] Transform Hips;
		[SerializeField] Transform LeftUpperLeg;
		[SerializeField] Transform RightUpperLeg;
		[SerializeField] Transform LeftLowerLeg;
		[SerializeField] Transform RightLowerLeg;
		
		[SerializeField] Transform LeftFoot;
		[SerializeField] Transform RightFoot;
		
		[SerializeField] Transform Spine;
		[SerializeField] Transform Chest;
		[SerializeField] Transform Neck;
		[SerializeField] Transform Head;
		[SerializeField] Transform LeftShoulder;
		[SerializeField] Transform RightShoulder;
		[SerializeField] Transform LeftUpperArm;
		[SerializeField] Transform RightUpperArm;
		[SerializeField] Transform LeftLowerArm; 
		[SerializeField] Transform RightLowerArm;
		[SerializeField] Transform LeftHand;
		[SerializeField] Transform RightHand;

		[SerializeField] Transform LeftToe;
		[SerializeField] Transform RightToe;

		Transform[] bones;
		/// <summary>
		/// Built on first access and then cached, so later changes to the serialized transforms are
		/// not picked up. BoneMapping is a struct, so a copy fills its own cache. Indices 0-18
		/// follow the same order as SmartsuitTpose.
		/// </summary>
		public Transform[] Bones {
			get {
				if (bones == null) {
					bones = new Transform[21];
					bones[0] = Hips;

					bones[1] = LeftUpperLeg;
					bones[2] = RightUpperLeg;
					bones[3] = LeftLowerLeg;
					bones[4] = RightLowerLeg;
					bones[5] = LeftFoot;
					bones[6] = RightFoot;
					bones[7] = Spine;
					bones[8] = Chest;
					bones[9] = Neck;
					bones[10] = Head;
					bones[11] = LeftShoulder;
					bones[12] = RightShoulder;
					bones[13] = LeftUpperArm;
					bones[14] = RightUpperArm;
					bones[15] = LeftLowerArm;
					bones[16] = RightLowerArm;
					bones[17] = LeftHand;
					bones[18] = RightHand;
					
					bones[19] = LeftToe;
					bones[20] = RightToe;
				}

				return bones;
			}
		}
	}

	
	public static class ReferenceSpace
	{
		static Quaternion unitydefault = Quaternion.identity;

		public static HumanBodyBones[] HumanBodyMirrorBones = new HumanBodyBones[]
		{
			HumanBodyBones.Chest,
			HumanBodyBones.Hips,
			HumanBodyBones.Head,
			HumanBodyBones.Jaw,
			HumanBodyBones.Spine,
			HumanBodyBones.Neck,
			HumanBodyBones.LeftEye,
			HumanBodyBones.RightEye,
			HumanBodyBones.LeftHand,
			HumanBodyBones.RightHand,
			HumanBodyBones.LeftFoot,
			HumanBodyBones.RightFoot,
			HumanBodyBones.LeftShoulder,
			HumanBodyBones.RightShoulder,
			HumanBodyBones.LeftToes,
			HumanBodyBones.RightToes,
			HumanBodyBones.LeftUpperArm,
			HumanBodyBones.RightUpperArm,
			HumanBodyBones.LeftUpperLeg,
			HumanBodyBones.RightUpperLeg,
			HumanBodyBones.LeftLowerArm,
			HumanBodyBones.RightLowerArm,
			HumanBodyBones.LeftLowerLeg,
			HumanBodyBones.RightLowerLeg
		};
		
		
		/// <summary>
		/// Maps (x, y, z) to (-x, -z, y), so (1, 2, 3) becomes (-1, -3, 2). Unity2NED turns that
		/// back into (1, 2, 3).
		/// </summary>
		public static Vector3 NED2Unity(Vector3 vector){
			return new Vector3(-vector.x, -vector.z, vector.y);
		}
		
		/// <summary>
		/// Uses different signs from NED2Unity, so (1, 2, 3) becomes (1, 3, -2). Unity2NED is not
		/// its inverse.
		/// </summary>
		public static Vector3 NED2UnityPosition(Vector3 vector){
			return new Vector3(vector.x, vector.z, -vector.y);
		}
		
		public static Quaternion NED2Unity(Quaternion rotation){
			// A rotation containing NaN gives identity instead of passing the NaN on.
			if (ValidationCheck(rotation)) {
				return (NEDinUNITY(rotation * unitydefault));
			}
			return Quaternion.identity;
		}

		public static Vector3 Unity2NED(Vector3 vector){
			return new Vector3(-vector.x, vector.z, -vector.y);
		}
		
		public static Quaternion Unity2NED(Quaternion rotation){
			// Converts by mapping the rotated forward and up axes rather than swapping components.
			return Quaternion.LookRotation(Unity2NED(rotation * Vector3.forward), Unity2NED(rotation * Vector3.up));
		}
		
        public static Quaternion UnityInNED(Quaternion rotation)
        {
            return new Quaternion(rotation.x, -rotation.z, rotation.y, rotation.w);
        }

        /// <summary>
        /// Sends (x, y, z, w) to (x, z, -y, w). UnityInNED undoes this exactly.
        /// </summary>
        public static Quaternion NEDinUNITY(Quaternion rotation)
        {
	        return new Quaternion(rotation.x, rotation.z, -rotation.y, rotation.w);
        }
        

		/// <summary>
		/// True only for all-zero components, which is default(Quaternion), not identity.
		/// </summary>
		public static bool isEmpty(this Quaternion sRot) { return (sRot.x == 0 && sRot.y == 0 && sRot.z == 0 && sRot.w == 0); }
		
		/// <summary>
		/// Vectors are rejected for NaN or infinity, quaternions below only for NaN.
		/// </summary>
		public static bool ValidationCheck(this Vector3 vector3)
		{
			for (var j = 0; j < 3; ++j)
				if (float.IsNaN(vector3[j])|| float.IsInfinity(vector3[j])) return false;
			return true;
		}
		
		public static bool ValidationCheck(this Quaternion quaternion)
		{
			for (var j = 0; j < 4; ++j)
				if (float.IsNaN(quaternion[j])) return false;
			return true;
		}
		
		/// <summary>
		/// Fills indices 0-18, the order of BoneMapping.Bones without the toes. Shoulders 11 and 12
		/// turn -90 and +90 about z.
		/// </summary>
		public static BodyPose SmartsuitTpose(){
			var pose = new BodyPose();
			pose.Length = 19;
			var dflt = Quaternion.Euler(0, 0, 180);
			
			pose.rotation[11] = Quaternion.Euler(0, 0, -90);
			pose.rotation[12] = Quaternion.Euler(0, 0, 90);
			
			pose.rotation[0] = dflt;    //Hips
			pose.rotation[7] = dflt;    //Spine
			pose.rotation[8] = dflt;    //spine 1
			pose.rotation[9] = dflt;    //spine 2
			pose.rotation[10] = dflt;   //Neck-Head
			
			// Each arm chain, upper arm, lower arm and hand, shares one rotation per side.
			var larmxForward = Quaternion.Euler(90, 0, -90);
			var rarmxForward = Quaternion.Euler(90, 0, 90);
			pose.rotation[13] = larmxForward;   //ArmL
			pose.rotation[15] = larmxForward;   //ArmL + lower
			pose.rotation[17] = larmxForward;   //ArmL + lower + hand
			
			pose.rotation[14] = rarmxForward;   //ArmR
			pose.rotation[16] = rarmxForward;   //ArmR + lower
			pose.rotation[18] = rarmxForward;   //ArmR + lower + hand
			
			// Lower legs 3 and 4 use the same rotations as the upper legs on their side, and both
			// feet use Euler(90, 180, 0).
			var uplegFwd = Quaternion.Euler(0, 90,0);
			var lowlegFwd = Quaternion.Euler(90, 180,0);
			pose.rotation[1] = uplegFwd;
			pose.rotation[3] = uplegFwd;
			pose.rotation[5] = lowlegFwd;
			
			pose.rotation[2] = Quaternion.Euler(0, -90,0);
			pose.rotation[4] = Quaternion.Euler(0, -90, 0);
			pose.rotation[6] = Quaternion.Euler(90,180, 0);
			pose.forward = Vector3.forward;
			pose.name = "SmartsuitTpose";
			return pose;
		}

	}
	
}
