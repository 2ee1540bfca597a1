/*
 * Copies the SkinnedMeshRenderer's bones into an editable list and writes the list back as a new
 * array. Both methods fetch the renderer on each call.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SkinnedBoneRestructorer : MonoBehaviour
{
	public List<Transform> bones = new List<Transform>();

	SkinnedMeshRenderer rend;

	public void GetBonesFromRenderer()
	{
		bones.Clear();
		bones.AddRange(GetComponent<SkinnedMeshRenderer>().bones);
	}

	public void SetRendererBones()
	{
		GetComponent<SkinnedMeshRenderer>().bones = bones.ToArray();
	}

	void Update()
	{

	}
}
