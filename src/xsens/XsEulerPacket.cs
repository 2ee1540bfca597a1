/*
 * Parses a pose payload into 8 doubles per segment for XsMvnPose.MvnSegmentCount segments. Each
 * segment reads a 32-bit integer, three position values divided by 100, so a raw 150 becomes 1.5,
 * and three Euler angles in degrees stored as a quaternion w, x, y, z.
 */
using System.IO;
using UnityEngine;

namespace xsens
{
	internal class XsEulerPacket : XsDataPacket
	{
		public XsEulerPacket(byte[] readData) : base(readData) 
		{
		}
		
		protected override double[] parsePayload(BinaryReader br)
		{
			double[] outputData = new double[XsMvnPose.MvnSegmentCount * 8];

			// Segment k's values start at index 8k, so segment 2 fills 16 to 23.
			int outputIndex = 0;
			int i = 0;
			while (i != XsMvnPose.MvnSegmentCount)
			{
				outputData[outputIndex] = convert32BitInt(br.ReadBytes(4));
				outputData[outputIndex + 1] = (double) convert32BitFloat(br.ReadBytes(4)) / 100;
				outputData[outputIndex + 2] = (double) convert32BitFloat(br.ReadBytes(4)) / 100;
				outputData[outputIndex + 3] = (double) convert32BitFloat(br.ReadBytes(4)) / 100;

				float xRot = (float) convert32BitFloat(br.ReadBytes(4));
				float yRot = (float) convert32BitFloat(br.ReadBytes(4));
				float zRot = (float) convert32BitFloat(br.ReadBytes(4));

				Quaternion quat = Quaternion.Euler(new Vector3(xRot, -yRot, -zRot));
				outputData[outputIndex + 4] = quat.w; 
				outputData[outputIndex + 5] = quat.x;
				outputData[outputIndex + 6] = quat.y;
				outputData[outputIndex + 7] = quat.z;
				
				i++;
				outputIndex = outputIndex + 8;
			}
			return outputData;
		}
	}
}
