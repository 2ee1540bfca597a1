/*
 * Turns one sensor's raw accelerometer and magnetometer readings into an orientation and applies
 * it to this GameObject. Each frame, Update queries the suit for the named sensor. calculatePose
 * converts the two raw vectors to the plain float structs, builds a rotation with calculate_pose
 * and converts it back to a Quaternion. Update then maps that rotation from NED axes to Unity
 * axes, unless bodyspace is set. Start stores the instance in the static I, which static helpers
 * such as DrawFloat3d use to draw debug rays at its transform.
 */
using UnityEngine;

public class saltocode : MonoBehaviour
{
	public string suitID = "TELRIDEX3";
	public string sensor = "MCU216";

	[System.NonSerialized]
	JalvorixSuit suit;
	/// <summary>
	/// When true, Update leaves transform.rotation alone, and DrawFloat3d rotates each debug vector
	/// by the current transform rotation before drawing it.
	/// </summary>
	public bool bodyspace = false;

	/// <summary>
	/// Assigned in Start; DrawFloat3d and old_calculate_pose check it before reading it, so before
	/// Start they skip drawing and the test branch.
	/// </summary>
	public static saltocode I;

	const float hx = 0.185f;
	const float hz = 0.44f;

	// Use this for initialization
	void Start()
	{
		I = this;
	}

	/// <summary>
	/// Read only by old_calculate_pose, where true replaces the computed gravity quaternion with
	/// myFromTo(acc, Vector3.forward).
	/// </summary>
	public bool test = false;
	// Update is called once per frame
	void Update()
	{
		Quaternion r;
		// This call gates the frame: raw vectors are read and a pose computed only when it
		// succeeds for this sensor.
		if (suit.TryGetRotation(sensor, 0, out r))
		{
			Vector3 mag = suit.getVector(sensor, JalvorixSuit.rawVector.Mag);
			Vector3 acc = suit.getVector(sensor, JalvorixSuit.rawVector.Accel);
			Quaternion rotation = calculatePose(acc, mag);
			if (!bodyspace)
			{
				transform.rotation = NED2Unity(rotation);
			}
		}
	}
	public static Quaternion calculatePose(Vector3 uacc, Vector3 umag)
	{
		// Negating the accelerometer reading makes g_axis in calculate_pose point opposite the raw
		// acceleration; the magnetometer passes through unchanged.
		float_3d_vector acc = Vectortofloat3d(-uacc);
		float_3d_vector mag = Vectortofloat3d(umag);
		return float4dtoQuat(calculate_pose(ref acc, ref mag));
	}

	// Unity = Left Handed
	// NED = Right Handed
	static Vector3 NED2Unity(Vector3 vector)
	{
		// Example: (1, 2, 3) becomes (-1, -3, 2).
		return new Vector3(-vector.x, -vector.z, vector.y);
	}

	static Quaternion NED2Unity(Quaternion rotation)
	{
		// Converts by rotating two basis directions and mapping them, not by mapping components:
		// rotated up becomes Unity forward, rotated back becomes Unity up, and LookRotation
		// rebuilds an orthonormal rotation. For identity, up (0,1,0) maps to (0,0,1) and back
		// (0,0,-1) maps to (0,1,0), giving identity again.
		return Quaternion.LookRotation(NED2Unity(rotation * Vector3.up), NED2Unity(rotation * Vector3.back));
	}

	struct float_3d_vector
	{
		public float x, y, z;
	}
	/// <summary>
	/// Stores w first, while Unity's Quaternion constructor takes x, y, z, w, so the converters
	/// reorder fields.
	/// </summary>
	struct float_4d_vector
	{
		public float w, x, y, z;
	}
	static Quaternion float4dtoQuat(float_4d_vector v)
	{
		return new Quaternion(v.x, v.y, v.z, v.w);
	}
	static Vector3 float3dtoVector(float_3d_vector v)
	{
		return new Vector3(v.x, v.y, v.z);
	}
	static float_3d_vector Vectortofloat3d(Vector3 v)
	{
		return new float_3d_vector { x = v.x, y = v.y, z = v.z };
	}
	static void DrawFloat3d(float_3d_vector v, Color color)
	{
		if (!I) return;
		Vector3 vector = float3dtoVector(v);
		if (I.bodyspace)
		{
			Debug.DrawRay(I.transform.position, I.transform.rotation * vector, color);
		}
		else
		{
			Debug.DrawRay(I.transform.position, vector, color);
			// Adds a 0.05-unit upward tick one unit along the direction, marking where the
			// normalized vector ends.
			Debug.DrawRay(I.transform.position + vector.normalized, Vector3.up * 0.05f, color);
		}
	}

	static float_4d_vector from3d(float_3d_vector v)
	{
		// Wraps a vector as a pure quaternion with w = 0, the form estimate_rotation rotates.
		return new float_4d_vector { x = v.x, y = v.y, z = v.z, w = 0 };
	}
	static float_3d_vector from4d(float_4d_vector v)
	{
		return new float_3d_vector { x = v.x, y = v.y, z = v.z };
	}
	static float_4d_vector fromquat(Quaternion q)
	{
		return new float_4d_vector { x = q.x, y = q.y, z = q.z, w = q.w };
	}
	Quaternion qfrom4d(float_4d_vector v)
	{
		return new Quaternion(v.x, v.y, v.z, v.w);
	}
	/// <summary>
	/// Builds east = g_axis × m_axis and north = east × g_axis, drawing each intermediate axis
	/// through DrawFloat3d in its own color, and returns the gravity quaternion q_g.
	/// </summary>
	static float_4d_vector old_calculate_pose(ref float_3d_vector acc, ref float_3d_vector mag)
	{
		float_3d_vector north;
		float_3d_vector east;
		float_3d_vector g_axis;
		float_3d_vector m_axis;
		float_4d_vector q_g, q_m, q_m_betgain, q_gm, q_gm_final;
		q_gm = q_gm_final = new float_4d_vector();
		g_axis.x = acc.x;
		g_axis.y = acc.y;
		g_axis.z = acc.z;
		normalize_3d(ref g_axis);
		DrawFloat3d(g_axis, Color.red);

		m_axis.x = mag.x;
		m_axis.y = mag.y;
		m_axis.z = mag.z;
		normalize_3d(ref m_axis);
		DrawFloat3d(m_axis, Color.magenta);

		east.x = (-g_axis.z * m_axis.y) + (g_axis.y * m_axis.z);
		east.y = (g_axis.z * m_axis.x) - (g_axis.x * m_axis.z);
		east.z = (-g_axis.y * m_axis.x) + (g_axis.x * m_axis.y);
		normalize_3d(ref east);
		DrawFloat3d(east, Color.cyan);

		north.x = (-east.z * g_axis.y) + (east.y * g_axis.z);
		north.y = (east.z * g_axis.x) - (east.x * g_axis.z);
		north.z = (-east.y * g_axis.x) + (east.x * g_axis.y);
		normalize_3d(ref north);
		DrawFloat3d(north, Color.yellow);

		q_g.w = Mathf.Sqrt(0.5f * (g_axis.z + 1));
		q_g.x = g_axis.y * Mathf.Sqrt(0.5f * (1 - g_axis.z));
		q_g.y = -g_axis.x * Mathf.Sqrt(0.5f * (1 - g_axis.z));
		q_g.z = 0;
		normalize_4d(ref q_g);
		if (I && I.test)
		{
			q_g = fromquat(myFromTo(float3dtoVector(acc), Vector3.forward));
		}

		q_m.w = 0.0f;
		q_m.x = north.x;
		q_m.y = north.y;
		q_m.z = north.z;

		float_4d_vector nb;
		nb = from3d(acc);
		estimate_rotation(ref q_g, ref nb);
		DrawFloat3d(from4d(nb), Color.blue);

		q_m_betgain.w = q_g.w;
		q_m_betgain.x = q_g.x;
		q_m_betgain.y = q_g.y;
		q_m_betgain.z = q_g.z;

		estimate_rotation(ref q_m_betgain, ref q_m);

		DrawFloat3d(from4d(q_m), Color.green);

		q_gm.w = Mathf.Sqrt(0.5f * (q_m.x + 1));
		q_gm.x = 0.0f;
		q_gm.y = q_m.z * Mathf.Sqrt(0.5f * (1 - q_m.x));
		q_gm.z = -q_m.y * Mathf.Sqrt(0.5f * (1 - q_m.x));
		normalize_4d(ref q_gm);

		float_4d_vector sl;
		sl = new float_4d_vector();

		multiplication_4d_with_4d(ref q_gm, ref q_g, ref sl);
		return q_g;
	}

	/// <summary>
	/// Returns the rotation carrying g_axis onto +z and the vector named east onto +x: q_g turns +z
	/// onto g_axis, fin1 is a turn about z that, followed by q_g, takes +x onto east, and the
	/// conjugate of their product inverts the pair.
	/// </summary>
	static float_4d_vector calculate_pose(ref float_3d_vector acc, ref float_3d_vector mag)
	{
		float_4d_vector q_g;
		float_4d_vector fin1, fin2;
		float_4d_vector q_m;
		float_3d_vector north;
		float_3d_vector east;
		float_3d_vector g_axis;
		float_3d_vector m_axis;

		float q_buffer_norm = 0;
		float buff;
		float mn;

		g_axis.x = acc.x;
		g_axis.y = acc.y;
		g_axis.z = acc.z;
		normalize_3d(ref g_axis);

		m_axis.x = mag.x;
		m_axis.y = mag.y;
		m_axis.z = mag.z;

		normalize_3d(ref m_axis);

		// The vector named north is g_axis × m_axis, perpendicular to both readings.
		north.x = (-g_axis.z * m_axis.y) + (g_axis.y * m_axis.z);
		north.y = (g_axis.z * m_axis.x) - (g_axis.x * m_axis.z);
		north.z = (-g_axis.y * m_axis.x) + (g_axis.x * m_axis.y);

		normalize_3d(ref north);

		// The vector named east is (g × m) × g, which for unit g equals m_axis minus its component
		// along g_axis. Example: g = (0,0,1), m = (1,0,1)/√2 gives north (0,1,0) and east (1,0,0).
		east.x = (-north.z * g_axis.y) + (north.y * g_axis.z);
		east.y = (north.z * g_axis.x) - (north.x * g_axis.z);
		east.z = (-north.y * g_axis.x) + (north.x * g_axis.y);

		normalize_3d(ref east);

		// Both branches give the shortest rotation carrying +z onto g_axis; since buff = 1 +
		// |g_axis.z|, the divisor sqrt(2 * buff) stays at least √2. g_axis (0,0,1) yields
		// identity; (0,0,-1) yields w 0, x 1, a half turn about x.
		if ((g_axis.z) >= 0)
		{
			buff = g_axis.z + 1;
			q_g.w = Mathf.Sqrt(buff / 2);
			q_g.x = -1 * g_axis.y / Mathf.Sqrt(2 * buff);
			q_g.y = g_axis.x / Mathf.Sqrt(2 * buff);
			q_g.z = 0;
		}
		else
		{
			buff = 1 - g_axis.z;
			q_g.w = -1 * g_axis.y / Mathf.Sqrt(2 * buff);
			q_g.x = Mathf.Sqrt(buff / 2);
			q_g.y = 0;
			q_g.z = g_axis.x / Mathf.Sqrt(2 * buff);
		}
		normalize_4d(ref q_g);

		q_m.w = 0.0f;
		q_m.x = east.x;
		q_m.y = east.y;
		q_m.z = east.z;

		// qneg is the conjugate of q_g, so rotating east by it moves east into the frame where
		// g_axis is +z; being perpendicular to g_axis, east then lies in the xy plane.
		float_4d_vector qneg;
		qneg.w = q_g.w;
		qneg.x = -q_g.x;
		qneg.y = -q_g.y;
		qneg.z = -q_g.z;
		estimate_rotation(ref qneg, ref q_m);

		// q_buffer_norm is east's squared length in that plane, and fin1 is the turn about z from
		// +x to east's direction, its half-angle cosine and sine built from x and y. The branch on
		// x keeps mn away from zero; the two forms differ only in overall sign. Example: east
		// (1,0,0) gives identity; (0,1,0) gives w = z = 1/√2, a quarter turn.
		q_buffer_norm = q_m.x * q_m.x + q_m.y * q_m.y;
		if ((q_m.x) >= 0)
		{
			mn = Mathf.Sqrt(q_buffer_norm + q_m.x * Mathf.Sqrt(q_buffer_norm));
			fin1.w = mn / Mathf.Sqrt(2 * q_buffer_norm);
			fin1.x = 0;
			fin1.y = 0;
			fin1.z = q_m.y / (Mathf.Sqrt(2) * mn);
		}
		else
		{
			mn = Mathf.Sqrt(q_buffer_norm - q_m.x * Mathf.Sqrt(q_buffer_norm));
			fin1.w = q_m.y / (Mathf.Sqrt(2) * mn);
			fin1.x = 0;
			fin1.y = 0;
			fin1.z = mn / Mathf.Sqrt(2 * q_buffer_norm);
		}
		normalize_4d(ref fin1);

		fin2 = new float_4d_vector();

		// fin2 = q_g ⊗ fin1 applies fin1 first, then q_g.
		multiplication_4d_with_4d(ref q_g, ref fin1, ref fin2);

		// Negating the vector part conjugates the unit product, which inverts it, so the result
		// maps g_axis to +z and east to +x.
		fin2.x = -fin2.x;
		fin2.y = -fin2.y;
		fin2.z = -fin2.z;
		q_m.w = 0;
		q_m.x = mag.x;
		q_m.y = mag.y;
		q_m.z = mag.z;

		estimate_rotation(ref fin2, ref q_m);

		float_3d_vector lin = new float_3d_vector { x = q_m.x - hx, y = q_m.y, z = q_m.z - hz };
		return fin2;
	}


	/// <summary>
	/// Rotates q_input's vector part by q_rotational_movement in place, expanding q v q* term by
	/// term; w is scaled by the rotation's squared norm, so a pure vector keeps w = 0. Example: the
	/// half turn about z (w 0, z 1) turns (1,0,0) into (-1,0,0).
	/// </summary>
	static void estimate_rotation(ref float_4d_vector q_rotational_movement, ref float_4d_vector q_input)
	{
		float_4d_vector estimated_movement;
		estimated_movement.w = q_input.w *
			(q_rotational_movement.w * q_rotational_movement.w + q_rotational_movement.x * q_rotational_movement.x +
				q_rotational_movement.y * q_rotational_movement.y + q_rotational_movement.z * q_rotational_movement.z);

		estimated_movement.x = 2 * (q_input.z * q_rotational_movement.w * q_rotational_movement.y + q_input.y * q_rotational_movement.x * q_rotational_movement.y - q_input.y * q_rotational_movement.w * q_rotational_movement.z + q_input.z * q_rotational_movement.x * q_rotational_movement.z)
			+ q_input.x * (q_rotational_movement.w * q_rotational_movement.w + q_rotational_movement.x * q_rotational_movement.x - q_rotational_movement.y * q_rotational_movement.y - q_rotational_movement.z * q_rotational_movement.z);

		estimated_movement.y = 2 * (-1 * q_input.z * q_rotational_movement.w * q_rotational_movement.x + q_input.x * q_rotational_movement.x * q_rotational_movement.y + q_input.x * q_rotational_movement.w * q_rotational_movement.z + q_input.z * q_rotational_movement.y * q_rotational_movement.z)
			+ q_input.y * (q_rotational_movement.w * q_rotational_movement.w - q_rotational_movement.x * q_rotational_movement.x + q_rotational_movement.y * q_rotational_movement.y - q_rotational_movement.z * q_rotational_movement.z);

		estimated_movement.z = 2 * (q_input.y * q_rotational_movement.w * q_rotational_movement.x - q_input.x * q_rotational_movement.w * q_rotational_movement.y + q_input.x * q_rotational_movement.x * q_rotational_movement.z + q_input.y * q_rotational_movement.y * q_rotational_movement.z)
			+ q_input.z * (q_rotational_movement.w * q_rotational_movement.w - q_rotational_movement.x * q_rotational_movement.x - q_rotational_movement.y * q_rotational_movement.y + q_rotational_movement.z * q_rotational_movement.z);

		q_input.w = estimated_movement.w;
		q_input.x = estimated_movement.x;
		q_input.y = estimated_movement.y;
		q_input.z = estimated_movement.z;
	}
	/// <summary>
	/// Performs the same rotation through Unity's quaternion-vector operator and sets w to 0.
	/// </summary>
	void estimate_rotation_unity(ref float_4d_vector q_rotational_movement, ref float_4d_vector q_input)
	{
		Vector3 a = qfrom4d(q_rotational_movement) * float3dtoVector(from4d(q_input));
		q_input.x = a.x;
		q_input.y = a.y;
		q_input.z = a.z;
		q_input.w = 0;
	}
	static void normalize_3d(ref float_3d_vector data)
	{
		float norm = Mathf.Sqrt(data.x * data.x + data.y * data.y + data.z * data.z);

		// float.Epsilon is the smallest positive float, so only a zero (or underflowing) length
		// skips the division, leaving the vector unchanged instead of computing 0/0.
		if (norm < float.Epsilon)
			return;

		data.x /= norm;
		data.y /= norm;
		data.z /= norm;
	}

	static void normalize_4d(ref float_4d_vector data)
	{
		float norm = Mathf.Sqrt(data.w * data.w + data.x * data.x + data.y * data.y + data.z * data.z);

		// Same zero-length rule as normalize_3d.
		if (norm < float.Epsilon)
			return;

		data.w /= norm;
		data.x /= norm;
		data.y /= norm;
		data.z /= norm;
	}

	static void multiplication_4d_with_4d(ref float_4d_vector a, ref float_4d_vector b, ref float_4d_vector result)
	{
		// Hamilton product a ⊗ b, computed into a local first so result may be the same variable
		// as a or b.
		float_4d_vector result_local;
		result_local.w = a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z;
		result_local.x = a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y;
		result_local.y = a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x;
		result_local.z = a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w;

		result.w = result_local.w;
		result.x = result_local.x;
		result.y = result_local.y;
		result.z = result_local.z;
	}

	public static Quaternion myFromTo(Vector3 v1, Vector3 v2)
	{
		// Shortest-arc rotation: the cross product gives the axis scaled by sin θ and 1 + cos θ
		// gives w; normalizing all four halves the angle. Example: (1,0,0) to (0,1,0) gives
		// (0,0,1,1)/√2, a quarter turn about z.
		v1 = v1.normalized;
		v2 = v2.normalized;
		var a = Vector3.Cross(v1, v2);
		var w = 1 + Vector3.Dot(v1, v2);
		var mag = Mathf.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z + w * w);
		return new Quaternion(a.x / mag, a.y / mag, a.z / mag, w / mag);
	}

	public static Quaternion quatSlerp(Quaternion q1, Quaternion q2, float h)
	{
		// Interpolates from q1 at h = 0 to q2 at h = 1; the angle comes from |qDot|, and a
		// negative dot subtracts the q2 term, heading toward -q2, the same rotation on the shorter
		// arc.
		var qDot = q1.w * q2.w + q1.x * q2.x + q1.y * q2.y + q1.z * q2.z;
		var w = 0f; var k1 = 0f; var k3 = 0f; var k2 = 0f;
		Quaternion qret = default(Quaternion);
		// Near the 0.999995 threshold sin(w) approaches zero, so q1 is returned unchanged instead.
		if (Mathf.Abs(qDot) < 0.999995f)
		{
			w = Mathf.Acos(Mathf.Abs(qDot));
			var inv_h = (1.0f - h) * w;
			k1 = Mathf.Sin(h * w);
			k3 = Mathf.Sin(inv_h);
			k2 = Mathf.Sin(w);
			if (qDot < 0)
			{
				qret.w = (q1.w * k3 - q2.w * k1) / k2;
				qret.x = (q1.x * k3 - q2.x * k1) / k2;
				qret.y = (q1.y * k3 - q2.y * k1) / k2;
				qret.z = (q1.z * k3 - q2.z * k1) / k2;
			}
			else
			{
				qret.w = (q1.w * k3 + q2.w * k1) / k2;
				qret.x = (q1.x * k3 + q2.x * k1) / k2;
				qret.y = (q1.y * k3 + q2.y * k1) / k2;
				qret.z = (q1.z * k3 + q2.z * k1) / k2;
			}
		}
		else
		{
			qret.w = q1.w;
			qret.x = q1.x;
			qret.y = q1.y;
			qret.z = q1.z;
		}
		return qret;
	}
}
