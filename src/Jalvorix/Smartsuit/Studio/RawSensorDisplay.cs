/*
 * Debug-draws one suit sensor's acceleration and magnetic vectors and its orientation axes at this
 * object's position each frame. It keeps slowly smoothed angles and magnitudes of those vectors in
 * public fields for inspection.
 */
using UnityEngine;
using Jalvorix.Structs;
using Jalvorix.Smartsuit;

namespace Jalvorix.Smartsuit.Studio
{
	public class RawSensorDisplay : SmartsuitLinked<SmartsuitStudioActor>
	{
		public meshGroup _VirtualSensor;
		public int index;
		public float accTilt;
		public float magTilt;
		void DrawMCU(MCU mcu, Vector3 position)
		{
			var acc = mcu.UnityAcceleration;
			var mag = mcu.UnityMagnetometer;
			var quat = mcu.UnityQuaternion;

			Debug.DrawLine(position, position + acc, Color.cyan);
			Debug.DrawLine(position, position + mag, Color.magenta);

			Draw.Axis(position, quat, Color.black);

			float accAngle = Vector3.Angle(acc, Vector3.up);
			float magAngle = Vector3.Angle(mag, Vector3.up);

			// Perpendicular vectors give a dip of 0. The Lerp below closes one sixtieth of the gap
			// each frame, so moving from 90 toward 30 gives 89 after one frame.
			float dip = Vector3.Angle(acc, mag) - 90f;
			Inclination = Mathf.Lerp(Inclination, dip, 1f / 60f);
			AccIntensity = Mathf.Lerp(AccIntensity, acc.magnitude, .005f);
			MagIntensity = Mathf.Lerp(MagIntensity, mag.magnitude, .005f);
			accTilt = Mathf.Lerp(accTilt, accAngle, .02f);
			magTilt = Mathf.Lerp(magTilt, magAngle, .02f);
		}

		public float Inclination = 90;
		public float MagIntensity = 1;
		public float AccIntensity = 1;
		void Update()
		{
			// Nothing is drawn when the state has no sensors; otherwise index must lie within the
			// sensor list.
			if (currentState.Size == 0) return;
			DrawMCU(currentState.sensors[index], transform.position);
		}
	}
}
