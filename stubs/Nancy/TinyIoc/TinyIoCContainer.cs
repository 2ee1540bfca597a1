// Stand-in for Nancy 1.x's TinyIoCContainer: registered instances and types, and constructor injection from them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Nancy.TinyIoc
{
    public class TinyIoCContainer
    {
        private readonly TinyIoCContainer parent;
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        private readonly HashSet<Type> types = new HashSet<Type>();

        public TinyIoCContainer()
        {
        }

        internal TinyIoCContainer(TinyIoCContainer parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// A type registered for itself is built anew, with its constructor's services, on each resolve.
        /// </summary>
        public void Register(Type registerType)
        {
            types.Add(registerType);
        }

        /// <summary>
        /// The instance, even null, is what every resolve of the type gives.
        /// </summary>
        public void Register(Type registerType, object instance)
        {
            instances[registerType] = instance;
        }

        internal bool IsRegistered(Type type)
        {
            return instances.ContainsKey(type) || types.Contains(type) || (parent != null && parent.IsRegistered(type));
        }

        public object Resolve(Type type)
        {
            for (var c = this; c != null; c = c.parent)
            {
                object instance;
                if (c.instances.TryGetValue(type, out instance))
                    return instance;
            }
            if (type.IsAbstract || type.IsInterface)
                throw new InvalidOperationException("Unable to resolve type: " + type.FullName);

            // The widest public constructor whose parameters can all be resolved.
            var ctor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => IsRegistered(p.ParameterType) || CanBuild(p.ParameterType)));
            if (ctor == null)
                throw new InvalidOperationException("Unable to resolve type: " + type.FullName);
            return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        private static bool CanBuild(Type type)
        {
            return type.IsClass && !type.IsAbstract && type != typeof(string)
                && type.GetConstructor(Type.EmptyTypes) != null;
        }
    }
}
