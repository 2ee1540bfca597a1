// Stand-in for Unity's ScriptableObject: CreateInstance fills serialized defaults and runs Awake/OnEnable.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal bool awoken;
        internal bool live;

        public static ScriptableObject CreateInstance(Type type)
        {
            return Player.CreateAsset(type);
        }

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var t in Lifecycle.SafeTypes(asm))
                    if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t))
                        return CreateInstance(t);
            return null;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Player.CreateAsset(typeof(T));
        }

        /// <summary>
        /// Empty here; in Unity this marks the object as modified so the editor saves it.
        /// </summary>
        public void SetDirty()
        {
        }
    }
}
