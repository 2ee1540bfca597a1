/*
 * Extension helpers for scene objects and string lists. They wrap strings as StringValuable
 * entries, destroy every child of an object, and set one layer on an object and its whole
 * hierarchy, given either a layer name or a layer number.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

namespace Studio.Scripts.MotionLibrary.ForRuntime
{
    public static class MotionLibraryHelperFunctions
    {
        public static List<StringValuable> ToStringValuable(this List<string> list)
        {
            var result = new List<StringValuable>();
            for (var i = 0; i < list.Count; i++)
            {
                result.Add(new StringValuable
                {
                    value = list[i],
                });
            }
            return result;
        }

        public static void DestroyChildren(this GameObject gameObject)
        {
            // The children are copied into a list before anything is destroyed. Object.Destroy
            // only takes effect at the end of the frame, so the children are still in the
            // hierarchy when this method returns.
            var children = new List<GameObject>();
            foreach (Transform child in gameObject.transform)
            {
                children.Add(child.gameObject);
            }

            foreach (var child in children)
            {
                Object.Destroy(child);
            }
        }

        public static void ApplyLayerToSelfAndChildren(this GameObject go, string layer)
        {
            // This resolves a physics or render layer from LayerMask,
            // and then assigns it to GameObject.layer.
            var layerID = LayerMask.NameToLayer(layer);
            // LayerMask.NameToLayer returns -1 for a name that is not defined, and that value is
            // passed on to the int overload unchanged.
            ApplyLayerToSelfAndChildren(go, layerID);
        }
 
        public static void ApplyLayerToSelfAndChildren(this GameObject go, int layerID)
        {
            // set layer
            go.layer = layerID;
            // Works depth first: each child sets its own layer and then recurses, so every object
            // in the subtree ends up on the same layer.
            foreach (Transform child in go.transform)
            {
                ApplyLayerToSelfAndChildren(child.gameObject, layerID);
            }
        }
    }
}
