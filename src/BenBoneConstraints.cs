/*
 * Bends arm bones each frame so that each one points at a target transform. For every Arm, Update
 * aims three AimAt chains in a fixed order through the static Do. Do turns a bone so that its
 * Aim-to-Tip direction points at Target, and can also scale the bone so that the Tip reaches the
 * Target.
 */
using UnityEngine;

public class BenBoneConstraints : MonoBehaviour
{
	[System.Serializable]
	public struct AimAt
	{
		public Transform Aim;
		public Transform Tip;
		public Transform Target;
		public bool stretch;
	}

	[System.Serializable]
	public struct Arm
	{
		public Transform shoulder;
		public Transform arm;
		public Transform lowerarm;
		public Transform hand;

		public Transform Scapula;
		public Transform spine;

		public AimAt Ulna;
		public AimAt Radius;
		public AimAt Clavicle;


		/// <summary>
		/// Clavicle and Radius are reset to identity local rotation before aiming, so each frame
		/// starts from the parent pose. Radius first copies the hand's world rotation. Ulna is not
		/// reset, so it aims from whatever rotation it already holds.
		/// </summary>
		public void Update()
		{
			Clavicle.Aim.localRotation = Quaternion.identity;
			BenBoneConstraints.Do(Clavicle);

			Radius.Aim.localRotation = Quaternion.identity;
			Radius.Aim.rotation = hand.rotation;
			BenBoneConstraints.Do(Radius);

			BenBoneConstraints.Do(Ulna);

		}

	}
	public Arm LeftArm;
	public Arm RightArm;


	/// <summary>
	/// Premultiplying by the FromToRotation turns the current Aim-to-Tip vector onto the
	/// Aim-to-Target vector in world space. With stretch set, localScale is multiplied by the ratio
	/// of the two lengths. For example, a Tip 2 units away and a Target 3 units away scale the bone
	/// by 1.5.
	/// </summary>
	private static void Do(AimAt aimat)
	{
		Vector3 startPos = aimat.Aim.position;
		Vector3 endPos = aimat.Tip.position;

		var targetPos = aimat.Target.position;

		Vector3 startEnd = endPos - startPos;
		Vector3 startTarget = targetPos- startPos;

		Quaternion q = Quaternion.FromToRotation(startEnd, startTarget);
		aimat.Aim.rotation = q * aimat.Aim.rotation;

		if(aimat.stretch)
		{
			float f = (1.0f / startEnd.magnitude) * startTarget.magnitude;
			aimat.Aim.localScale *= f;
		}

	}


	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		LeftArm.Update();
		RightArm.Update();
	}
}
