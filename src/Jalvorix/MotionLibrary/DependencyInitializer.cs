using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// The library's container: every class of this assembly tagged with an Injectable attribute
    /// is registered under its own type and under each library interface only it implements
    /// (IMotionLibraryEnvironment -> Env, IFetchController -> ServerFetchController). Global
    /// classes are built once, in the attribute's order, by Init; the rest are built on each Get.
    /// A class built during Init may ask for one that comes later; Get then builds it first.
    /// </summary>
    internal static class DependencyInitializer
    {
        private static Dictionary<System.Type, System.Type> registrations;
        private static readonly Dictionary<System.Type, object> instances = new Dictionary<System.Type, object>();
        private static readonly List<object> built = new List<object>();

        public static void Init()
        {
            Register();
            foreach (var type in registrations.Values.Distinct().OrderBy(t => Attribute(t).Order).ThenBy(t => t.FullName))
            {
                if (Attribute(type).Global)
                {
                    Get(type);
                }
            }
        }

        /// <summary>
        /// Forgets every registration and instance without disposing them.
        /// </summary>
        public static void Clear()
        {
            registrations = null;
            instances.Clear();
            built.Clear();
        }

        /// <summary>
        /// Disposes the global instances, last built first, then clears.
        /// </summary>
        public static void Dispose()
        {
            for (int i = built.Count - 1; i >= 0; i--)
            {
                try
                {
                    (built[i] as System.IDisposable)?.Dispose();
                    (built[i] as IDisposable)?.Dispose();
                }
                catch (Exception e)
                {
                    MLDebug.LogException(e);
                }
            }
            Clear();
        }

        /// <summary>
        /// Null for a type nothing is registered under.
        /// </summary>
        public static object Get(System.Type type)
        {
            if (registrations == null || !registrations.TryGetValue(type, out var implementation))
            {
                return null;
            }

            if (instances.TryGetValue(implementation, out var instance))
            {
                return instance;
            }

            instance = Activator.CreateInstance(implementation, true);
            if (Attribute(implementation).Global)
            {
                instances[implementation] = instance;
                built.Add(instance);
            }
            return instance;
        }

        public static T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        private static void Register()
        {
            registrations = new Dictionary<System.Type, System.Type>();
            var shared = new HashSet<System.Type>();
            foreach (var type in typeof(DependencyInitializer).Assembly.GetTypes())
            {
                if (!type.IsClass || type.IsAbstract || type.IsGenericTypeDefinition || Attribute(type) == null)
                {
                    continue;
                }

                registrations[type] = type;
                foreach (var contract in type.GetInterfaces())
                {
                    if (contract.Namespace == typeof(DependencyInitializer).Namespace && !registrations.TryAdd(contract, type))
                    {
                        shared.Add(contract);
                    }
                }
            }
            foreach (var contract in shared)
            {
                registrations.Remove(contract);
            }
        }

        private static Injectable Attribute(System.Type type)
        {
            return type.GetCustomAttribute<Injectable>(false);
        }
    }
}
