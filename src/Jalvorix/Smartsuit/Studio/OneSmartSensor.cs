/*
 * Once per frame, Update reads each sensor sample of the linked actor's current state. Each
 * sample's microsecond timestamp becomes a frame time clamped to one second, and its acceleration
 * becomes a bias-corrected value that feeds a running velocity sum. Debug rays are drawn for the
 * raw acceleration, the magnetometer and two cross products, and the mark mesh is drawn at pos
 * with rot once it is ready.
 */
using Jalvorix.Structs;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
	public class OneSmartSensor : SmartsuitLinked<SmartsuitActor> {

		public int index = 9;

		public meshGroup mark;

		private Vector3 pos = Vector3.up;

		private Quaternion rot = Quaternion.identity;

		private int timestamp;

		public float accelThresh = 0.002f; // 1/500th of a g.
		public float velThresh = 0.01f;

		private float deltaTime;
		private Vector3 velocity;

		private Vector3 bias;

		void drawMCU (MCU mcu) {
			int dt = (int) mcu.microseconds;
			// If the clock goes backwards, the previous stamp is set 4000 microseconds earlier, so
			// this sample counts as 0.004 s.
			if (dt < timestamp) timestamp = dt - 4000;
			deltaTime = Mathf.Clamp01 ((dt - timestamp) / 1000000f);
			timestamp = dt;
			Vector3 accelVal = (mcu.UnityAcceleration - Vector3.up) / 9.89f;
			// Each sample moves the bias 0.1% of the way toward the reading, so a steady offset is
			// removed over roughly a thousand samples.
			bias = Vector3.Lerp (bias, accelVal, 0.001f);
			accelVal -= bias;

			if (accelVal.magnitude > accelThresh) {
				velocity += accelVal;
			}

			pos = Vector3.zero;
			Debug.DrawRay(pos, ReferenceSpace.NED2Unity (mcu.acceleration), Color.cyan);
			Debug.DrawRay(pos, ReferenceSpace.NED2Unity (mcu.magnetometer), Color.magenta);
				
			Vector3 cross1 = Vector3.Cross(ReferenceSpace.NED2Unity (mcu.acceleration), ReferenceSpace.NED2Unity (mcu.magnetometer));
			Vector3 cross2 = Vector3.Cross(cross1, ReferenceSpace.NED2Unity (mcu.acceleration));
Debug.DrawRay(pos, cross1, Color.yellow);
Debug.DrawRay(pos, cross2, Color.red);

			if (pos.y < 0)
				pos.y = 0;
		}

		
		public override void  LinkEnabled ()
		{
			Debug.Log ("enabled one " + actor.name);
		}


        private void Update () {

			for (int i = 0; i < currentState.sensors.Length; i++) {
				drawMCU (currentState.sensors [i]);
			}

			if (mark.Ready) {
				Graphics.DrawMesh (mark.mesh, pos, rot, mark.material, 0);
			}
			
			if (Input.GetKeyDown (KeyCode.J)) {
				pos = Vector3.up;
				velocity = Vector3.zero;
			}
		}

	}
}
