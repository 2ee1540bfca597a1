/*
 * Serialized property with a save call and the owning GameObject.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions
{
    public interface IHaveSerializedProperty
    {
        object Property { get; }
        void SaveProperty();
        GameObject gameObject { get; }
    }
}
