/*
 * Sets and reads fields by name, private ones included, the way the inspector fills serialized
 * fields.
 */
using System.Reflection;
using UnityEngine;

namespace Studio.Tests
{
    // What a scene does for inspector-wired fields: each asset reference gets its own fresh asset.
    static class Scene
    {
        /// <summary>
        /// DeclaredOnly returns one type's fields at a time, so Find and FillAssets walk the base
        /// types themselves to reach fields declared on base classes.
        /// </summary>
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly;

        static FieldInfo Find(object target, string name)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, Fields);
                if (field != null)
                    return field;
            }
            // A wrong field name fails the test here instead of leaving a field unset.
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public static object Get(object target, string name) => Find(target, name).GetValue(target);

        public static void Wire(object target, string name, object value) => Find(target, name).SetValue(target, value);

        public static void FillAssets(object target)
        {
            // Stops at MonoBehaviour and fills only null fields of concrete ScriptableObject
            // types, so fields already wired keep their values.
            for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var field in type.GetFields(Fields))
                    if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(target) == null)
                        field.SetValue(target, ScriptableObject.CreateInstance(field.FieldType));
        }
    }
}
