/*
 * Caches every Transform under this object, inactive ones included, both as a serialized list and
 * as a name lookup. UpdateTransforms rebuilds both, and the getters build them lazily on first
 * use.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class TransformHierarchy : MonoBehaviour
{
	[SerializeField, ReadOnly] private List<Transform> transforms = new List<Transform>();

	private Dictionary<string, Transform> nameToChildDictionary;

	public void UpdateTransforms()
	{
		transforms.Clear();
		// Passing true includes inactive children; the root's own Transform is also in the result.
		transforms.AddRange(GetComponentsInChildren<Transform>(true));
		nameToChildDictionary = new Dictionary<string, Transform>();
		for (int i = 0; i < transforms.Count; i++)
		{
			nameToChildDictionary.Add(transforms[i].name, transforms[i]);
		}
	}

	public List<Transform> GetAllTransforms()
	{
		// The list is serialized and may already hold entries from a saved scene, so it is only
		// refilled when it is null or empty.
		if (transforms == null || transforms.Count == 0)
			UpdateTransforms();

		return transforms;
	}

	public Transform GetTransform(string name)
	{
		// The dictionary is not serialized, so after loading it starts null and is rebuilt here
		// even when the list is filled.
		if (nameToChildDictionary == null)
		{
			UpdateTransforms();
		}

		if (!nameToChildDictionary.ContainsKey(name))
		{
			return null;
		}
		
		return nameToChildDictionary[name];
	}
}
