/*
 * Converts a rotation vector and a translation vector into a Unity pose. matrix4x4 builds a
 * rotation with Rodrigues' formula. Both transform overloads use its 3×3 part to rotate the
 * translation, scale it down and derive forward and up axes, then turn the result -90 degrees
 * about X. The first returns the pose through out parameters with a configurable scale; the second
 * writes it to a Transform with a fixed 1000.
 */
using UnityEngine;

public class rodrigues{
		public static Matrix4x4 matrix4x4(Vector3 Rvec, Vector3 Tvec){
			int jj;
			Matrix4x4 result = Matrix4x4.identity;
			var rx = Rvec.x;
			var ry = Rvec.y;
			var rz = Rvec.z;
			float theta = Mathf.Sqrt(rx*rx+ry*ry+rz*rz);
			// The vector's length is the angle in radians and its direction is the axis. A zero
			// vector skips this block and returns the identity matrix, without Tvec.
			if (theta > double.Epsilon) {
				float costheta = Mathf.Cos (theta);
				float sintheta = Mathf.Sin (theta);
				float c = 1.0f - costheta; 
				var itheta = theta != 0 ? 1.0f / theta : 0f;

				rx *= itheta;
				ry *= itheta;
				rz *= itheta;
		
				float[] rrt = {rx*rx, rx*ry, rx*rz, rx*ry, ry*ry, ry*rz, rx*rz, ry*rz, rz*rz};
				float[] r_x = {0, -rz, ry, rz, 0, -rx, -ry, rx, 0};

				float[] R = new float[9];
				for (jj = 0; jj < 9; jj++) {
					// R = cosθ·I + (1−cosθ)·r rᵀ + sinθ·[r]×, with the unit axis r and all nine
					// entries in row-major order.
					R[jj] = costheta * I[jj] + c * rrt [jj] + sintheta * r_x [jj];
				}
				// Each row of R becomes a column, so the upper 3×3 holds R transposed, and Tvec
				// lands in the fourth row, which MultiplyVector ignores.
				result.SetColumn(0, new Vector4(R[0], R[1], R[2], Tvec[0])); 
				result.SetColumn(1, new Vector4(R[3], R[4], R[5], Tvec[1])); 
				result.SetColumn(2, new Vector4(R[6], R[7], R[8], Tvec[2]));
				result.SetColumn(3, new Vector4(0, 0, 0, 1)); 
			}
			return result;
		}

		public static void transform(out Vector3 Position, out Quaternion Rotation, Vector3 Rvec, Vector3 Tvec, float scale = 1000.0f){
			Matrix4x4 mat = rodrigues.matrix4x4 (Rvec, Tvec);
			// For example, a zero rotation and Tvec (0, 0, 500) give an origin of (0, 0, 0.5),
			// which the -90 degree X turn maps to (0, 0.5, 0).
			var origin = mat.MultiplyVector (Tvec);
			origin /= scale;
			// -Z and +Y mapped through the matrix become the look direction and up vector for
			// LookRotation.
			Vector3 forward = mat.MultiplyVector(new Vector3(0, 0, -1));
			Vector3 upwards = mat.MultiplyVector(new Vector3(0, 1, 0));
			Quaternion inverse = Quaternion.Euler (-90, 0, 0);
			Quaternion rotation = inverse * Quaternion.LookRotation (forward, upwards);
			Position = inverse * origin;
			Rotation = rotation;
		}

		public static void transform(Transform trans, Vector3 Rvec, Vector3 Tvec){
			Matrix4x4 mat = rodrigues.matrix4x4 (Rvec, Tvec);
			var origin = mat.MultiplyVector (Tvec);
			origin /= 1000.0f;
			Vector3 forward = mat.MultiplyVector(new Vector3(0, 0, -1));
			Vector3 upwards = mat.MultiplyVector(new Vector3(0, 1, 0));
			Quaternion inverse = Quaternion.Euler (-90, 0, 0);
			Quaternion rotation = inverse * Quaternion.LookRotation (forward, upwards);
			trans.position = inverse * origin;
			trans.rotation = rotation;
		}


	static float[] I = {1,0,0,0,1,0,0,0,1};
	}
