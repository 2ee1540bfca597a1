/*
 * Turns filter outputs into machine-learning input rows and formats sliding windows of those rows
 * for a sequence model. GetMLData gathers one ML_Data row from an actor's filters. BrainFeedLSTM
 * and BrainFeedLSTMNative read the window of rows ending at index, either as bracketed text built
 * with AppendToBuffer or as a float[1, size, features] array. Private helpers map bones to parents
 * and sensor addresses and locate a bone's sensor in a Frame.
 */
using Jalvorix.Smartsuit.Studio.Research;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
namespace Jalvorix.Smartsuit.Extensions
{
	public static class MachineLearningExtension
	{

        /// <summary>
        /// Emits rows index-size+1 through index, and indices below 0 clamp to row 0, so early
        /// windows repeat the first row. Example: index 1 with size 3 reads rows 0, 0, 1 and gives
        /// "[[[r0],[r0],[r1]]]". Expects size of at least 1.
        /// </summary>
        public static string BrainFeedLSTM(this List<ML_Data> mlBuffer, int index, int size)
        {
            StringBuilder inputString = new StringBuilder();
            inputString.Append("[[");
            for (int timecode = index - size + 1; timecode <= index; timecode++)
            {
                inputString.Append("[");
                mlBuffer[Mathf.Max(timecode,0)].AppendToBuffer(inputString);
                inputString.Append("],");
            }
            inputString.Length -= 1;
            inputString.Append("]]");
            return inputString.ToString();
        }


        public static float[,,] BrainFeedLSTMNative(this List<ML_Data> mlBuffer, int index, int size)
        {
            // The feature count comes from the row at index. Every row in the window must have no
            // more values than that, or the write below goes out of range.
            float [,,] neuralNetworkParameter = new float[1, size, mlBuffer[index].values.Count];
            int outer = 0;
            for (int timecode = index - size + 1; timecode <= index; timecode++)
            {
                ML_Data inputLine = mlBuffer[Mathf.Max(timecode, 0)];
                for (int i = 0; i < inputLine.values.Count; i++)
                {
                    neuralNetworkParameter[0, outer, i] = inputLine.values[i];
                }
                outer++;
            }
            return neuralNetworkParameter;
        }

        /// <summary>
        /// Writes the values separated by commas, then trims the final comma. With no values, the
        /// trim removes whatever character preceded the call instead.
        /// </summary>
        public static StringBuilder AppendToBuffer(this ML_Data mlData, StringBuilder buffer)
		{
			foreach(float val in mlData.values)
			{
                buffer.Append(val).Append(",");
			}
			buffer.Length -= 1;
			return buffer;
		}

		/// <summary>
		/// Builds the matching header, e.g. titles a and b give "input_a,input_b", with the same
		/// trailing-comma trim.
		/// </summary>
		public static StringBuilder AppendTitlesToBuffer(this ML_Data mlData, StringBuilder buffer)
		{
			foreach (string val in mlData.titles)
			{
                buffer.Append("input_").Append(val).Append(",");
			}
			buffer.Length -= 1;
			return buffer;
		}

        /// <summary>
        /// Concatenates titles and values filter by filter in CurrentFilters order, so title k
        /// names value k across the whole row.
        /// </summary>
        public static ML_Data GetMLData(this Studio.Filters.FilteredActor actor, 
            bool UseRawValues = true,
            bool verbose = false)
        {
            ML_Data output = new ML_Data();

            foreach (var filter in actor.CurrentFilters)
            {
                if(verbose)
                    Debug.Log("Getting ML Input from "+ filter.Title+" filter");
                var titles = filter.InputTitles();
                var values = filter.InputValues();
                // A mismatch would misalign every later title against its value, so the method
                // throws instead.
                if (titles.Length != values.Length)
                {
                    throw new UnityException(string.Format("Filter {0} - {1} != {2} doesn't have the same number of input titles and input values... please behave yourself", filter.GetType().FullName, titles.Length, values.Length));
				}

                foreach (var title in titles)
                {
                    output.titles.Add(title);
                }

                foreach (var value in values)
                {
                    output.values.Add(value);
                }
            }

            return output;
        }






        /// <summary>
        /// Derives a forward direction for referenceRotation that stays usable when its local +Z
        /// nears UpInSystem. It flattens that direction against up and returns the rotation
        /// carrying it onto ForwardInSystem.
        /// </summary>
        static Quaternion InverseForwardRotationFrom(Quaternion referenceRotation, Vector3 UpInSystem, Vector3 ForwardInSystem)
        {
            Vector3 forward = referenceRotation * new Vector3(0, 0, 1);
            Vector3 sensorspace = referenceRotation * new Vector3(0, -1, 0);
            // Maps the angle between forward and up onto -1..1: 0° gives -1, 90° gives 0 and 180°
            // gives 1.
            float via = (Mathf.Acos(Vector3.Dot(forward, UpInSystem)) / Mathf.PI - 0.5f) * 2;
            Vector3 Fore = forward;
            float bias = Mathf.Sign(via);
            // Blends toward local -Y, times the sign, by |via|. At 90° Fore stays forward. At 0°,
            // bias is -1 and Fore becomes local +Y, replacing a forward that coincides with up.
            Fore = Vector3.Lerp(forward, sensorspace * bias, via * bias);
            Vector3.OrthoNormalize(ref UpInSystem, ref Fore);
            return Quaternion.FromToRotation(Fore, ForwardInSystem);
        }

        /// <summary>
        /// Steps one bone up the chain Hand→LowerArm→UpperArm→Shoulder→Chest→Spine→Hips, and
        /// Foot→LowerLeg→UpperLeg. Neck goes to Chest, and any unlisted bone, including the upper
        /// legs and Hips, yields Hips.
        /// </summary>
        static HumanBodyBones BoneParent(HumanBodyBones bone)
        {
            switch(bone)
            {
                case HumanBodyBones.LeftLowerLeg:
                    return HumanBodyBones.LeftUpperLeg;
                case HumanBodyBones.RightLowerLeg:
                    return HumanBodyBones.RightUpperLeg;
                case HumanBodyBones.LeftFoot:
                    return HumanBodyBones.LeftLowerLeg;
                case HumanBodyBones.RightFoot:
                    return HumanBodyBones.RightLowerLeg;
                case HumanBodyBones.LeftShoulder:
                case HumanBodyBones.RightShoulder:
                    return HumanBodyBones.Chest;
                case HumanBodyBones.LeftUpperArm:
                    return HumanBodyBones.LeftShoulder;
                case HumanBodyBones.RightUpperArm:
                    return HumanBodyBones.RightShoulder;
                case HumanBodyBones.LeftLowerArm:
                    return HumanBodyBones.LeftUpperArm;
                case HumanBodyBones.RightLowerArm:
                    return HumanBodyBones.RightUpperArm;
                case HumanBodyBones.LeftHand:
                    return HumanBodyBones.LeftLowerArm;
                case HumanBodyBones.RightHand:
                    return HumanBodyBones.RightLowerArm;
                case HumanBodyBones.Head:
                    return HumanBodyBones.Neck;
                case HumanBodyBones.Neck:
                    return HumanBodyBones.Chest;
                case HumanBodyBones.Chest:
                    return HumanBodyBones.Spine;
                case HumanBodyBones.Spine:
                    return HumanBodyBones.Hips;
                case HumanBodyBones.Hips:
                default:
                    return HumanBodyBones.Hips;
            }
        }

        /// <summary>
        /// Inverse of the first 19 BoneOfAddr entries; bones without a sensor, such as toes or
        /// fingers, give 0.
        /// </summary>
        static byte addrOfBone(HumanBodyBones bone)
        {
            switch (bone)
            {
                case HumanBodyBones.LeftUpperLeg: return 1;
                case HumanBodyBones.LeftLowerLeg: return 2;
                case HumanBodyBones.LeftFoot: return 3;
                case HumanBodyBones.LeftShoulder: return 33;
                case HumanBodyBones.LeftUpperArm: return 34;
                case HumanBodyBones.LeftLowerArm: return 35;
                case HumanBodyBones.LeftHand: return 36;
                case HumanBodyBones.RightShoulder: return 97;
                case HumanBodyBones.RightUpperArm: return 98;
                case HumanBodyBones.RightLowerArm: return 99;
                case HumanBodyBones.RightHand: return 100;
                case HumanBodyBones.RightUpperLeg: return 129;
                case HumanBodyBones.RightLowerLeg: return 130;
                case HumanBodyBones.RightFoot: return 131;
                case HumanBodyBones.Head: return 64;
                case HumanBodyBones.Neck: return 163;
                case HumanBodyBones.Chest: return 162;
                case HumanBodyBones.Spine: return 161;
                case HumanBodyBones.Hips: return 160;
                default: return 0;
            }
        }

        /// <summary>
        /// Returns the slot in sensors whose address belongs to bone index; e.g. index 10 (Head)
        /// looks for address 64. It returns 0 when sensors is null, when index is past the last
        /// slot, or when nothing matches. A 0 result therefore cannot be told apart from a real
        /// match in slot 0.
        /// </summary>
        static int indexOfSensor(Frame currentState, int index)
        {
            if(currentState.sensors==null
                || index > currentState.sensors.Length-1)
            {
                return 0;
            }
            byte addr = addrOfBone((HumanBodyBones)index);
            for (int i = 0; i < currentState.sensors.Length; i++)
            {
                if(currentState.sensors[i].addr == addr)
                {
                    return i;
                }
            }
            return 0;
        }
    }
}
