/*
 * Records a reference pose once at Start: the world rotation of every bone found through the
 * Animator, and the world position of bone index 0, which in HumanBodyBones is Hips.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class StoreTpose : MonoBehaviour {

	public Animator animator;

	[HideInInspector]
	public Transform[] bones;
	[HideInInspector]
	public Quaternion[] tpose;
	[HideInInspector]
	public Vector3 position;

	// Use this for initialization
	void Start () {
		if (animator.isHuman) {
			// Indices 0 to 54 cover HumanBodyBones. Bones the rig lacks come back null, and their
			// tpose entry stays the default quaternion.
			bones = new Transform[55];
			for (int i = 0; i < bones.Length; i++) {
				bones [i] = animator.GetBoneTransform ((HumanBodyBones)i);
			}
		} 
		tpose = new Quaternion[bones.Length];
		for (int i = 0; i < bones.Length; i++) {
			if (bones [i] != null) {
				tpose [i] = bones [i].rotation;
			}
		}
		position = bones [0].position;
	}

	// Update is called once per frame
	void Update () {

	}
}
