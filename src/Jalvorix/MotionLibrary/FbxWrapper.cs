/*
 * Wraps a native FBX library. GetAnimation copies file bytes into unmanaged memory, lets the
 * native loader fill a preallocated HierarchyAnimation buffer, marshals it back into managed
 * structs and hands it to a callback. These struct layouts must match the native side exactly,
 * since the buffer size and field offsets come from them. Errors are logged, not thrown, and both
 * unmanaged buffers are freed in every case.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Jalvorix.MotionLibrary
{
    internal class FbxWrapper
    {
        /// <summary>
        /// Inline array lengths for the marshalled structs; changing them changes the buffer handed
        /// to the native loader, so the native side must agree.
        /// </summary>
        private const int MAX_ANIMATION_KEYS = 10000;
        private const int MAX_JOINT_COUNT = 1000;
        private const int TOTAL_BYTES_IN_STRUCT = 120104004;
        /// <summary>
        /// Cdecl must match the calling convention of the native exports.
        /// </summary>
        [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
        private static extern int TestInt();
        
        [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
        private static extern void LoadFbxFromBytes(IntPtr bytes, int numOfBytes, IntPtr animation);
        
        [DllImport("FbxLibrary", CallingConvention = CallingConvention.Cdecl)]
        private static extern void LoadFbxFromBytes2(IntPtr bytes, int numOfBytes);

        public static void DoTestInt()
        {
            MLDebug.Log("Testing int...");
            int value = TestInt();
            MLDebug.Log("Got int? " + value);
        }
        
        /// <summary>
        /// The joint array is marshalled inline as MAX_JOINT_COUNT entries regardless of
        /// jointCount, and each joint holds MAX_ANIMATION_KEYS keys, so the whole fixed-size block
        /// is copied on every load.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        internal struct HierarchyAnimation
        {
            public int jointCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_JOINT_COUNT)]
            public HierarchyJoint[] animationJoints;
        }
        
        [StructLayout(LayoutKind.Sequential)]
        internal struct HierarchyJoint
        {
            /// <summary>
            /// Joint names use an inline buffer of 100 characters, and the marshaller truncates
            /// longer native names.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string name;
            public int keyCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ANIMATION_KEYS)]
            public HierarchyJointKey[] keys;
        }
        [StructLayout(LayoutKind.Sequential)]
        internal struct HierarchyJointKey
        {
            public double timestamp;
            public float value;
        }
        
        [StructLayout(LayoutKind.Sequential)]
        internal struct SensorData
        {
            /// <summary>
            /// Three single-byte fields come before a uint, so under default packing the sequential
            /// layout adds padding before timestampMillis.
            /// </summary>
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
        };
        

        public static void GetAnimation(byte[] data, Action<HierarchyAnimation> onDone)
        {
            IntPtr unmanagedPointer = IntPtr.Zero;
            IntPtr animationStruct = IntPtr.Zero;
            try
            {
                // Marshal.SizeOf of a byte is 1, so this allocates data.Length bytes, e.g. 2048
                // for a 2048-byte file; empty data throws on data[0], and the catch logs it.
                unmanagedPointer = Marshal.AllocHGlobal(Marshal.SizeOf(data[0]) * data.Length);
                
                Marshal.Copy(data, 0, unmanagedPointer, data.Length); ;


                // Sized to the full marshalled HierarchyAnimation so the native loader has room to
                // write every joint and key slot.
                animationStruct = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(HierarchyAnimation)));
                
                LoadFbxFromBytes(unmanagedPointer, data.Length, animationStruct);
                
                // PtrToStructure copies the result into managed arrays, so anim stays valid after
                // the buffers are freed.
                HierarchyAnimation anim = (HierarchyAnimation) (Marshal.PtrToStructure(animationStruct, typeof(HierarchyAnimation)));

                // onDone runs inside the try, so exceptions it throws are caught and logged too.
                onDone?.Invoke(anim);
            }
            catch (Exception e)
            {
                MLDebug.LogError(e.Message + "\n" + e.StackTrace);
            }
            finally
            {
                // FreeHGlobal ignores IntPtr.Zero, so this cleanup also works when an allocation
                // failed or never happened.
                Marshal.FreeHGlobal(unmanagedPointer);
                Marshal.FreeHGlobal(animationStruct);
            }
        }
    }
}
