/*
 * Asset mapping category names to icon textures.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Variables
{
    [CreateAssetMenu(order = 100, fileName = "categoryicons.asset", menuName = "Studio/Motion Library/Sources/categoryicons")]
    public class CategoryIconProvider : SerializedScriptableObject
    {
        [SerializeField] private Dictionary<string, Texture2D> IconProvider;

        public Texture2D GetTexture(string name)
        {
            // A missing name leaves texture null. A null name makes Dictionary throw
            // ArgumentNullException.
            IconProvider.TryGetValue(name, out var texture);
            return texture;
        }
    }
}
