/*
 * Wraps a native FBX exporter library behind a managed object that holds the native handle. A
 * caller constructs it with a clip count, adds sensor keys to clip indices, exports to a file,
 * then calls Destroy to free the native object. A static helper maps Unity humanoid bones to the
 * library's bone indices. Another static helper builds synthetic sample data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace SmartsuitSDK.EngineWrappers
{
    public class FbxExporter
    {

        /// <summary>
        /// Bone indices used by the native side. SMARTBONE_SIZE is the bone count and doubles as
        /// the "no match" result of GetIDForBone.
        /// </summary>
        public const int SMARTBONE_HIPS = 0;
        public const int SMARTBONE_LEFTTHIGH = 1;
        public const int SMARTBONE_LEFTSHIN = 2;
        public const int SMARTBONE_LEFTFOOT = 3;
        public const int SMARTBONE_LEFTTOE = 4;
        public const int SMARTBONE_RIGHTTHIGH = 5;
        public const int SMARTBONE_RIGHTSHIN = 6;
        public const int SMARTBONE_RIGHTFOOT = 7;
        public const int SMARTBONE_RIGHTTOE = 8;
        public const int SMARTBONE_STOMACH = 9;
        public const int SMARTBONE_CHEST = 10;
        public const int SMARTBONE_LEFTSHOULDER = 11;
        public const int SMARTBONE_LEFTUPPERARM = 12;
        public const int SMARTBONE_LEFTLOWERARM = 13;
        public const int SMARTBONE_LEFTHAND = 14;
        public const int SMARTBONE_NECK = 15;
        public const int SMARTBONE_HEAD = 16;
        public const int SMARTBONE_RIGHTSHOULDER = 17;
        public const int SMARTBONE_RIGHTUPPERARM = 18;
        public const int SMARTBONE_RIGHTLOWERARM = 19;
        public const int SMARTBONE_RIGHTHAND = 20;
        public const int SMARTBONE_SIZE = 21;

        /// <summary>
        /// Passed by reference to native code, so the field order and types define the memory
        /// layout that the library reads.
        /// </summary>
        public struct SensorData
        {
            public byte branchID;
            public byte positionID;
            public byte nodeType;
            public uint timestampMillis;
            public float quaternionX;
            public float quaternionY;
            public float quaternionZ;
            public float quaternionW;
            public float posX;
            public float posY;
            public float posZ;
        }

        [DllImport("FbxComponentCPP.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int TestInt();

        /// <summary>
        /// Returns an opaque pointer to a new native exporter sized for clipsCount clips. All the
        /// other calls take this pointer.
        /// </summary>
        [DllImport("FbxComponentCPP.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr SmartFbxExporter_New(
            int clipsCount
            );

        [DllImport("FbxComponentCPP.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool AddAnimationKey(System.IntPtr exporter, int index, ref SensorData data);

        [DllImport("FbxComponentCPP.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool ExportAnimation(System.IntPtr exporter, int fileFormat, StringBuilder filename);

        [DllImport("FbxComponentCPP.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DestroyFbxExporter(System.IntPtr exporter);

        /// <summary>
        /// Spine maps to the stomach bone. Any bone not listed, such as the fingers, UpperChest or
        /// Jaw, returns SMARTBONE_SIZE.
        /// </summary>
        public static int GetIDForBone(HumanBodyBones b)
        {
            switch (b)
            {
                case HumanBodyBones.Hips: return SMARTBONE_HIPS;
                case HumanBodyBones.LeftUpperLeg: return SMARTBONE_LEFTTHIGH;
                case HumanBodyBones.LeftLowerLeg: return SMARTBONE_LEFTSHIN;
                case HumanBodyBones.LeftFoot: return SMARTBONE_LEFTFOOT;
                case HumanBodyBones.LeftToes: return SMARTBONE_LEFTTOE;
                case HumanBodyBones.RightUpperLeg: return SMARTBONE_RIGHTTHIGH;
                case HumanBodyBones.RightLowerLeg: return SMARTBONE_RIGHTSHIN;
                case HumanBodyBones.RightFoot: return SMARTBONE_RIGHTFOOT;
                case HumanBodyBones.RightToes: return SMARTBONE_RIGHTTOE;
                case HumanBodyBones.Spine: return SMARTBONE_STOMACH;
                case HumanBodyBones.Chest: return SMARTBONE_CHEST;
                case HumanBodyBones.LeftShoulder: return SMARTBONE_LEFTSHOULDER;
                case HumanBodyBones.LeftUpperArm: return SMARTBONE_LEFTUPPERARM;
                case HumanBodyBones.LeftLowerArm: return SMARTBONE_LEFTLOWERARM;
                case HumanBodyBones.LeftHand: return SMARTBONE_LEFTHAND;
                case HumanBodyBones.Neck: return SMARTBONE_NECK;
                case HumanBodyBones.Head: return SMARTBONE_HEAD;
                case HumanBodyBones.RightShoulder: return SMARTBONE_RIGHTSHOULDER;
                case HumanBodyBones.RightUpperArm: return SMARTBONE_RIGHTUPPERARM;
                case HumanBodyBones.RightLowerArm: return SMARTBONE_RIGHTLOWERARM;
                case HumanBodyBones.RightHand: return SMARTBONE_RIGHTHAND;
                default: return SMARTBONE_SIZE;
            }
        }

        /// <summary>
        /// Native exporter handle created in the constructor and released by Destroy. It stays the
        /// same for the whole life of the object.
        /// </summary>
        System.IntPtr objC;

        public FbxExporter(int clipsCount)
        {
            objC = SmartFbxExporter_New(
                clipsCount
                );
        }

        /// <summary>
        /// The struct is copied into a local parameter and passed by ref. The method returns true
        /// whatever AddAnimationKey reports.
        /// </summary>
        public bool AddClipKey(int clipIndex, SensorData data)
        {
            AddAnimationKey(objC, clipIndex, ref data);
            return true;
        }

        /// <summary>
        /// Adds the keys one by one in enumeration order to the same clip. It returns true
        /// regardless of the individual results.
        /// </summary>
        public bool AddClipKeys(int clipIndex, IEnumerable<SensorData> data)
        {
            Debug.Log("AddClipKeys");
            foreach (SensorData sensorData in data)
            {
                AddClipKey(clipIndex, sensorData);
            }
            return true;
        }

        /// <summary>
        /// The filename is wrapped in a StringBuilder so it marshals as a character buffer. The
        /// result is the native export's own success flag.
        /// </summary>
        public bool Export(int fileFormat, string filename)
        {
            Debug.Log("Export"); 
            StringBuilder builder = new StringBuilder(filename);
            return ExportAnimation(objC, fileFormat, builder);
        }

        /// <summary>
        /// Frees the native exporter. The handle is not cleared, so Destroy should come last in the
        /// call order.
        /// </summary>
        public void Destroy()
        {
            Debug.Log("Destroy");
            DestroyFbxExporter(objC);
        }

        /// <summary>
        /// Builds 100 samples on branch 1, position 1, spaced 33 ms apart: timestamps 0, 33, …,
        /// 3267. quaternionY and posY both climb 0, 1, …, 99, and the other components stay 0.
        /// </summary>
        public static SensorData[] GetTestData()
        {
            int count = 100;
            SensorData[] sensorDatas = new SensorData[count];
            float f = 0.0f;
            uint ts = 0;
            for (int i = 0; i < count; i++)
            {
                SensorData newData = new SensorData
                {
                    branchID = 1,
                    positionID = 1,
                    nodeType = 0,
                    timestampMillis = ts,
                    quaternionX = 0.0f,
                    quaternionY = f,
                    quaternionZ = 0.0f,
                    quaternionW = 0.0f,
                    posX = 0.0f,
                    posY = f,
                    posZ = 0.0f,
                };
                f += 1.0f;
                ts += 33;
                sensorDatas[i] = newData;
            }
            return sensorDatas;
        }
    }
}
