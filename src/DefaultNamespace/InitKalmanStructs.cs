/*
 * Serializes a list of sensor orientation records into a flat byte array. Each record holds two
 * addresses and a w, x, y, z quaternion.
 */
namespace DefaultNamespace
{
	public class InitKalmanStructs
	{
		public struct KalmanInitSensorList
		{
			public KalmanInitSensor[] sensors;
			/// <summary>
			/// Elements start zeroed; callers fill each record before calling ToByteArray.
			/// </summary>
			public KalmanInitSensorList(int sensorCount)
			{
				sensors = new KalmanInitSensor[sensorCount];
			}

			public byte[] ToByteArray()
			{
				// Each record takes 24 bytes: two 4-byte uints plus four 4-byte floats. An empty
				// list gives an empty array.
				var bytes = new byte[24 * sensors.Length];
				int index = 0;
				foreach (var sensor in sensors)
				{
					// Each Append call writes at index and returns the advanced index. The field
					// order target, source, w, x, y, z is the byte layout.
					index = Studio.Scripts.Definitions.Face.ByteArrayExtensions.AppendUint(bytes, sensor.targetAddress, index);
					index = Studio.Scripts.Definitions.Face.ByteArrayExtensions.AppendUint(bytes, sensor.sourceAddress, index);
					index = Studio.Scripts.Definitions.Face.ByteArrayExtensions.AppendFloat(bytes, sensor.w, index);
					index = Studio.Scripts.Definitions.Face.ByteArrayExtensions.AppendFloat(bytes, sensor.x, index);
					index = Studio.Scripts.Definitions.Face.ByteArrayExtensions.AppendFloat(bytes, sensor.y, index);
					index = Studio.Scripts.Definitions.Face.ByteArrayExtensions.AppendFloat(bytes, sensor.z, index);
				}
				return bytes;
			}
		}
		
		public struct KalmanInitSensor
		{
			public uint targetAddress;
			public uint sourceAddress;
			public float w;
			public float x;
			public float y;
			public float z;
		}
	}
}
