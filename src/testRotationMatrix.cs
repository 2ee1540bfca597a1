/*
 * Replays a recorded text log on this GameObject, one accepted line per frame. Update skips
 * forward from count to the next line fromstring2 accepts, turns its values into vectors, draws
 * them from the origin and poses the transform from them. count then advances by speed, and uiText
 * shows the index and the last parsed values.
 */
using UnityEngine;
using UnityEngine.UI;

public class testRotationMatrix : MonoBehaviour
{
	public TextAsset text;

	public int count = 0;
	string[] lines;
	float[] lastfloats;
	public Text uiText;
	public int speed = 1;
	public float scale = 0.01f;
	public int samples = 1;
	// Use this for initialization
	void Start()
	{
		lines = text.text.Split(new char[] { '\n' });
	}


	Color color(int n)
	{
		switch (n)
		{
			case 0:
				return Color.red;
			case 1:
				return Color.green;
			case 2:
				return Color.blue;

			default:
				return Color.white;
		}
	}
	Vector3[] vectors(float[] f)
	{
		// Values that do not fill a whole triple are dropped; 15 values give five vectors.
		int n = f.Length / 3;
		int j = 0;
		Vector3[] vecs = new Vector3[n];
		for (int i = 0; i < n; i++)
		{
			for (int k = 0; k < 3; k++)
			{
				vecs[i][k] = f[j];
				j++;
			}
		}
		return vecs;
	}
	bool fromstring2(string str, out float[] n)
	{
		string[] splits = str.Split(new char[] { ';' });

		// Accepts only lines with exactly 17 semicolon fields whose second field is "0x13"; fields
		// 2 to 16 become 15 values in thousandths, so "1500" becomes 1.5, and a non-integer field
		// stays 0.
		n = new float[Mathf.Clamp(splits.Length - 2, 0, 15)];
		if (splits.Length == 17)
		{
			if (splits[1] == "0x13")
			{
				for (int j = 2; j < splits.Length; j++)
				{
					int q;
					if (int.TryParse(splits[j], out q))
						n[j - 2] = int.Parse(splits[j]) / 1000f;
				}

				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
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
	Vector3 convert(Vector3 v)
	{
		// Swaps y and z: (1, 2, 3) becomes (1, 3, 2).
		return new Vector3(v.x, v.z, v.y);
	}
	// Update is called once per frame
	void Update()
	{
		Quaternion rotation = Quaternion.identity;
		Vector3 position = Vector3.zero;
		bool did = false;
		while (!did && count < lines.Length)
		{
			float[] f;
			if (fromstring2(lines[count], out f))
			{
				Vector3[] vecs = vectors(f);

				for (int i = 0; i < vecs.Length; i++)
				{
					Debug.DrawLine(Vector3.zero, vecs[i], color(i));
				}
				if (vecs.Length >= 2)
				{
					// The second vector sets forward, the third sets up, and the first, scaled,
					// sets position.
					transform.rotation = Quaternion.LookRotation(convert(vecs[1]), convert(vecs[2]));
					transform.position = (convert(vecs[0])) * scale;
				}



				did = true;
				lastfloats = f;
			}
			else
			{
				count++;
			}

		}
		if (uiText)
		{
			string s = "F " + count.ToString() + "\n";
			for (int i = 0; i < lastfloats.Length; i++)
			{
				s += lastfloats[i].ToString() + "\n";
			}
			uiText.text = s;
		}
		count += speed;
		// Resets to 0 rather than wrapping by remainder: 100 lines, count 98 and speed 5 give 103,
		// which becomes 0.
		if (count >= lines.Length)
		{
			count = 0;
		}

	}
}
