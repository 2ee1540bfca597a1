/*
 * For a humanoid Animator only, draws a colored arrow from each of the first 19 HumanBodyBones
 * transforms that exists to each of its direct children.
 */
using UnityEngine;

public static class ActorDraw {

	public static void DrawActor(Animator animator, Color color){
		if (!animator.isHuman) {
			return;
		}
		for (int i=0; i<19; i++) {
			Transform bone=animator.GetBoneTransform ((HumanBodyBones)i);
			if (bone == null) {
				continue;
			}
			Vector3 pos = bone.position;
			for (int j = 0; j < bone.childCount; j++) {
				Vector3 pos1 = bone.GetChild (j).position;
				Jalvorix.Arrow.Draw (pos, pos1 - pos, color);
			}
		}
	}
}
