using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Jalvorix.Smartsuit.Studio
{
/// <summary>
/// Keeps prebuilt rigs per skeleton type, created when this object wakes and reused after.
/// </summary>
public class SkeletonRigPool : MonoBehaviour{
	
	
	const int INITIAL_POOL_COUNT = 5;

	static Dictionary<SkeletonTarget, Queue<SkeletonRig>> skeletonPool = new Dictionary<SkeletonTarget, Queue<SkeletonRig>>();
	
	
	[Header("Editor Values")]
	[SerializeField] List<SkeletonRig> skeletonRigPrefabTypes;
	
	static SkeletonRigPool instance;	// don't really need this, could just make this a static class

	/// <summary>
	/// This is the preferred way to get an Skeleton object
	/// 
	/// If we've got some avilable Skeletons in the stack, we'll start with returning an Skeleton
	/// from there.
	/// 
	/// </summary>
	/// <param name="skeletonTarget"></param>
	/// <returns></returns>
	public static SkeletonRig GetTarget(SkeletonTarget skeletonTarget)
	{
		// Throws for a type that was never pooled, such as NONE, CLASSIC or NEWTON, or if the pool
		// was never set up.
		if (skeletonPool[skeletonTarget].Count == 0)
		{
			return CreateTarget(skeletonTarget);
		}

		SkeletonRig skeleton = skeletonPool[skeletonTarget].Dequeue();
		// FreeTarget deactivates rigs, so they are activated again here.
		skeleton.gameObject.SetActive(true);
		return skeleton;
	}

	/// <summary>
	/// This makes the skeleton object available to be used later.
	/// </summary>
	/// <param name="skeletonRetarget"></param>
	public static void FreeTarget(SkeletonRig skeletonRetarget)
	{
		var target = skeletonRetarget.Target;
		// Rigs of types without a queue are not kept and are not destroyed here.
		if (skeletonPool.ContainsKey(target))
		{
			skeletonRetarget.gameObject.SetActive(false);
			skeletonPool[target].Enqueue(skeletonRetarget);
		}
	}

	public static SkeletonRig CreateTarget(SkeletonTarget skeletonTarget)
	{
		// Returns null until an instance has woken.
		if (instance == null)
		{
			return null;
		}

		SkeletonRig skeletonRigPrefab = GetSkeletonRigPrefab(skeletonTarget);
		if (skeletonRigPrefab == null)
		{
			Debug.LogError("Couldn't find SkeletonRig prefab for type:" + skeletonTarget);
			return null;
		}
		return InstantiateSkeletonRig(skeletonRigPrefab);
	}

	private static SkeletonRig InstantiateSkeletonRig(SkeletonRig skeletonRigPrefab)
	{
		return Instantiate(skeletonRigPrefab);
	}

	private static SkeletonRig GetSkeletonRigPrefab(SkeletonTarget skeletonTarget)
	{
		foreach (var skeleton in instance.skeletonRigPrefabTypes)
		{
			if (skeleton.Target == skeletonTarget)
			{
				return skeleton;
			}
		}
		return null;
	}

	private static void InitializePool()
	{
		if (instance == null)
		{
			return;
		}
		foreach(SkeletonTarget target in Enum.GetValues(typeof(SkeletonTarget)))
		{
			// These types get no queue, so GetTarget fails for them.
			if (target == SkeletonTarget.NONE || target == SkeletonTarget.CLASSIC || target == SkeletonTarget.NEWTON)
			{
				continue;
			}
			// A second woken instance keeps the static pool's first entries.
			if (skeletonPool.ContainsKey(target))
			{
				continue;
			}
			skeletonPool.Add(target, new Queue<SkeletonRig>());
			for (int i = 0; i < INITIAL_POOL_COUNT; i++)
			{
				var skeleton = CreateTarget(target);
				// A missing prefab yields null, which is not queued.
				if (skeleton != null)
				{
					skeletonPool[target].Enqueue(skeleton);
				}
			}
		}
	}

	void Awake(){
		instance = this;

		// Survives scene loads so the static pool keeps valid objects.
		DontDestroyOnLoad(this);
		
		InitializePool();
	}
}
}
