/*
 * Stores a type name and a method name as serializable strings and invokes that method by
 * reflection on an instance that lives in a loaded scene. The type name is resolved through
 * FindFlexibleType, which both GetMethod and GetComponent use. Execute runs the call, and
 * UnityTest reports whether the target can be found. The call passes no arguments, so the target
 * must be a parameterless method.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public class GenericAction : ITestable
    {
        public string component;
        public string method;
        
        /// <summary>
        /// Stops early when no type name is set. The call happens only when both the method and a
        /// scene instance were found.
        /// </summary>
        public void Execute()
        {
            if (String.IsNullOrEmpty(this.component)) return;

            var method = GetMethod();
            var component = GetComponent();

            if (method != null && component)
                method.Invoke(component, null);
        }

        /// <summary>
        /// Uses Type.GetMethod(string), which finds only public methods. The name alone is matched,
        /// with no check on parameters.
        /// </summary>
        public MethodInfo GetMethod()
        {
            return FindFlexibleType(component)
                .GetMethod(method);
        }

        /// <summary>
        /// FindObjectsOfTypeAll also returns inactive objects and assets. Checking that the
        /// object's scene is loaded keeps only instances in open scenes, and the first match wins.
        /// </summary>
        public Component GetComponent()
        {
            var findComponents = Resources.FindObjectsOfTypeAll(FindFlexibleType(component));
            foreach (var findComponent in findComponents)
            {
                var comp = (Component) findComponent;
                if (comp.gameObject.scene.isLoaded)
                    return comp;
            }

            return null;
        }

        /// <summary>
        /// Tries three lookups in order: the exact string, then the text before the first comma,
        /// then a scan of every loaded assembly for a matching FullName. For example, "Game.Foo,
        /// Assembly-CSharp" falls back to "Game.Foo", so the name still resolves even when the
        /// assembly part is missing or different.
        /// </summary>
        private Type FindFlexibleType(string type)
        {
            var typeWithoutAssembly = type.Split(new[] {','})[0];
            var result = Type.GetType(type);
            
            
            if(result == null)
                result = Type.GetType(typeWithoutAssembly);

            if (result == null)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (var type2 in assembly.GetTypes())
                    {
                        if (type2.FullName == typeWithoutAssembly)
                            return type2;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true only when both names are set, the type resolves and a loaded scene instance
        /// exists.
        /// </summary>
        public bool UnityTest()
        {
            if (String.IsNullOrEmpty(component) || String.IsNullOrEmpty(method)) return false;
            
            if (FindFlexibleType(component) == null) return false;
            if (GetComponent() == null) return false;
            
            return true;
        }

        public string DebugUnityTest()
        {
            return "[Comp:" + component + ",Method:" + method + "]\n";
        }
    }
}
