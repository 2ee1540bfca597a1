/*
 * Plays back a text recording on a humanoid rig. Each Update parses line t, copies sensor i's
 * rotation onto cached bone i, places the hips at sensor 0's position and advances t; OnDrawGizmos
 * marks each sensor position of the last parsed frame.
 */
using UnityEngine;

public class visData : MonoBehaviour
{
	public TextAsset data;
	string[] lines;
	public int t = 1;
	[System.Serializable] public struct frame
	{
		public int index;
		public sensor[] sensors;
	}
	[System.Serializable] public struct sensor
	{
		public Quaternion quat;
		public Vector3 position;
		public Vector3 velocity;
	}



	public frame currentFrame;

	// Use this for initialization
	void Start()
	{
		lines = data.text.Split(new char[] { '\n' });
		Animator a = GetComponent<Animator>();
		Bones = new Transform[19];
		for (int i = 0; i < 19; i++)
		{
			// Bone i is HumanBodyBones value i, pairing it with sensor i in poseSkeleton; each
			// parsed line needs at least 19 sensors.
			Bones[i] = a.GetBoneTransform((HumanBodyBones)i);
		}
	}
	public Transform[] Bones;
	void poseSkeleton()
	{
		currentFrame = parse(lines[t]);
		for (int i = 0; i < 19; i++)
		{
			Bones[i].rotation = currentFrame.sensors[i].quat;
		}
		Bones[(int)HumanBodyBones.Hips].position = currentFrame.sensors[0].position;
	}

	float[] fromstring(string str)
	{
		string[] splitarray = str.Split(new char[] { ',' });
		float[] f = new float[splitarray.Length];
		for (int i = 0; i < f.Length; i++)
		{
			f[i] = float.Parse(splitarray[i]);
		}

		return f;
	}
	frame parse(string line)
	{
		float[] qdata = fromstring(line);
		frame fr = new frame();
		fr.index = Mathf.RoundToInt(qdata[0]);
		fr.sensors = new sensor[Mathf.RoundToInt(qdata[1])];
		for (int i = 0; i < fr.sensors.Length; i++)
		{
			int qoffset = 2 + i * 4;
			// Fields are index, sensor count n, n quaternions (x, y, z, w), n positions, then n
			// velocities. With n = 2: quaternions 2–9, positions 10–15, velocities 16–21.
			int poffset = 2 + fr.sensors.Length * 4 + 3 * i;
			int voffset = 2 + fr.sensors.Length * 7 + 3 * i;
			fr.sensors[i].quat = new Quaternion(qdata[qoffset], qdata[qoffset + 1], qdata[qoffset + 2], qdata[qoffset + 3]);
			fr.sensors[i].position = new Vector3(qdata[poffset], qdata[poffset + 1], qdata[poffset + 2]);
			fr.sensors[i].velocity = new Vector3(qdata[voffset], qdata[voffset + 1], qdata[voffset + 2]);
		}
		return fr;
	}
	// Update is called once per frame
	void Update()
	{
		if (t >= lines.Length - 1 || t < 1) t = 1;
		poseSkeleton();
		t++;
	}
	void OnDrawGizmos()
	{
		if (currentFrame.sensors == null) return;
		for (int i = 0; i < currentFrame.sensors.Length; i++)
		{
			Gizmos.DrawCube(currentFrame.sensors[i].position, Vector3.one * 0.1f);
		}
	}
}
