/*
 * Timed versions of Unity's component lookups. Each extension wraps the matching GetComponent,
 * GetComponentInParent, GetComponentsInParent, GetComponentInChildren or GetComponentsInChildren
 * call in Performance.Measure under a fixed key, so timings add up per kind of lookup rather than
 * per caller or component type. The GameObject and Component overloads share a key, and all
 * GetComponentsInChildren forms share one. With recording off, each method simply returns the
 * lookup's result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Studio.Scripts.Definitions.Performance
{
	public static class PerformanceExtensions
	{

		public static T GetComponentInParentPerformance<T>(this GameObject gameObject)
		{
			return Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponentInParentPerformance", gameObject.GetComponentInParent<T>);
		}
		
		/// <summary>
		/// The Component overloads search from the component's GameObject, as Unity's own Component
		/// methods do.
		/// </summary>
		public static T GetComponentInParentPerformance<T>(this Component gameObject)
		{
			return Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponentInParentPerformance", gameObject.GetComponentInParent<T>);
		}
		
		public static T[] GetComponentsInParentPerformance<T>(this GameObject gameObject)
		{
			return Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponentsInParentPerformance", gameObject.GetComponentsInParent<T>);
		}
		
		public static T[] GetComponentsInParentPerformance<T>(this Component gameObject)
		{
			return Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponentsInParentPerformance", gameObject.GetComponentsInParent<T>);
		}
		
		public static T GetComponentInChildrenPerformance<T>(this GameObject gameObject)
		{
			return Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponentInChildrenPerformance", gameObject.GetComponentInChildren<T>);
		}

		public static T GetComponentInChildrenPerformance<T>(this Component gameObject)
		{
			return Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponentInChildrenPerformance", gameObject.GetComponentInChildren<T>);
		}

		/// <summary>
		/// This key is unity.GetComponent, without the Performance suffix the other keys carry.
		/// </summary>
		public static T GetComponentPerformance<T>(this GameObject gameObject)
		{
			return Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponent", gameObject.GetComponent<T>);
		}
		
		public static T GetComponentPerformance<T>(this Component gameObject)
		{
			return Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponent", gameObject.GetComponent<T>);
		}

		public static T[] GetComponentsInChildrenPerformance<T>(this GameObject gameObject)
		{
			return Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponentsInChildrenPerformance", gameObject.GetComponentsInChildren<T>);
		}

		public static T[] GetComponentsInChildrenPerformance<T>(this Component gameObject)
		{
			return Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponentsInChildrenPerformance", gameObject.GetComponentsInChildren<T>);
		}
		
		/// <summary>
		/// A lambda is used here because includeInactive must be captured; the parameterless forms
		/// pass the method group directly.
		/// </summary>
		public static T[] GetComponentsInChildrenPerformance<T>(this GameObject gameObject, bool includeInactive)
		{
			return Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponentsInChildrenPerformance", () => gameObject.GetComponentsInChildren<T>(includeInactive));
		}

		public static T[] GetComponentsInChildrenPerformance<T>(this Component gameObject, bool includeInactive)
		{
			return Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponentsInChildrenPerformance", () => gameObject.GetComponentsInChildren<T>(includeInactive));
		} 
		
		/// <summary>
		/// Fills the caller's list instead of returning an array. Because the call returns nothing,
		/// the Action overload of Measure is used.
		/// </summary>
		public static void GetComponentsInChildrenPerformance<T>(this GameObject gameObject, bool includeInactive, List<T> list)
		{
			Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponentsInChildrenPerformance", () => gameObject.GetComponentsInChildren(includeInactive, list));
		}

		public static void GetComponentsInChildrenPerformance<T>(this Component gameObject, bool includeInactive, List<T> list)
		{
			Studio.Scripts.Definitions.Performance.Performance.Measure("unity.GetComponentsInChildrenPerformance", () => gameObject.GetComponentsInChildren(includeInactive, list));
		}
	}
}
