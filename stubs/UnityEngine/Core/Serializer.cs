// Stand-in for Unity's serializer: fills null serialized fields as Unity does, and clones objects for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    public static class Serializer
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Unity's serializer stops at 10 levels of nesting; this stub stops filling defaults at 7
        /// and stops deep-copying values nested more than 7 levels down.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        public static FieldInfo[] SerializedFields(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out var found))
                    return found;
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    chain.Insert(0, t);
                found = chain.SelectMany(t => t.GetFields(Fields)).Where(IsSerialized).ToArray();
                cache[type] = found;
                return found;
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            // SerializeReference fields are skipped, so they get no defaults and are not copied by
            // Instantiate; Unity serializes them as managed references.
            if (f.IsInitOnly || f.IsLiteral || f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(SerializeReference), false))
                return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        public static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !IsSystemType(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition
                && !typeof(Delegate).IsAssignableFrom(t) && (!t.IsGenericType || !typeof(IEnumerable).IsAssignableFrom(t));
        }

        internal static bool IsSystemType(Type t)
        {
            var ns = t.Namespace ?? "";
            return ns == "System" || ns.StartsWith("System.");
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        public static void FillDefaults(object target)
        {
            Fill(target, 0);
        }

        static void Fill(object target, int depth)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.FieldType.IsValueType || f.GetValue(target) != null)
                    continue;
                var value = DefaultFor(f.FieldType, depth);
                if (value != null)
                    f.SetValue(target, value);
            }
        }

        internal static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string))
                return "";
            if (t.IsArray && t.GetArrayRank() == 1)
                return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t))
                return Activator.CreateInstance(t);
            if (depth >= MaxDepth || !IsSerializableClass(t) && !(typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract))
                return null;
            object value;
            try
            {
                value = Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                value = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            }
            catch (TargetInvocationException)
            {
                return null;
            }
            Fill(value, depth + 1);
            return value;
        }
    }

    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<object, object>());
                copy.name = so.name + "(Clone)";
                Serializer.FillDefaults(copy);
                Player.AwakeAsset(copy);
                return copy;
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var shallow = (Object)MemberwiseCloneOf(original);
                CopyCollections(shallow);
                shallow.instanceId = new Object().instanceId;
                shallow.name = original.name + "(Clone)";
                Player.RegisterAsset(shallow);
                return shallow;
            }
            var map = new Dictionary<object, object>();
            var clone = CopyTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                    Serializer.FillDefaults(pair.Value);
                }
            var t = clone.transform;
            if (position.HasValue)
            {
                t.SetParent(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else
                t.SetParent(parent, worldSpace);
            clone.active = source.active;
            Player.RefreshTree(t);
            return (Object)map[original];
        }

        static void CopyCollections(object copy, int depth = 0)
        {
            for (var t = copy.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(copy);
                    if (v is Array a)
                        f.SetValue(copy, a.Clone());
                    else if (v != null && v.GetType().IsGenericType)
                    {
                        var def = v.GetType().GetGenericTypeDefinition();
                        if (def == typeof(List<>) || def == typeof(Dictionary<,>) || def == typeof(HashSet<>))
                            f.SetValue(copy, Activator.CreateInstance(v.GetType(), v));
                    }
                    else if (v != null && depth < 3 && !(v is Object) && !(v is Delegate) && v.GetType().IsClass && v.GetType().Assembly == typeof(Object).Assembly)
                    {
                        var inner = MemberwiseCloneOf(v);
                        CopyCollections(inner, depth + 1);
                        f.SetValue(copy, inner);
                    }
                }
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, true);
            go.active = false;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            if (source.transform.GetType() != typeof(Transform))
                Player.AddComponent(go, source.transform.GetType());
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            go.transform.CopyLayoutFrom(source.transform);
            map[source.transform] = go.transform;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                var copy = Player.Construct(c.GetType(), go);
                go.components.Add(copy);
                if (c is Behaviour b)
                    ((Behaviour)copy).enabledRaw = b.enabled;
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.active = child.gameObject.active;
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Serializer.SerializedFields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType && (Serializer.IsSystemType(v.GetType()) || !v.GetType().IsDefined(typeof(SerializableAttribute), false)))
                return v;
            if (v is Object o)
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (depth > 7)
                return v;
            var t = v.GetType();
            if (v is Array a && t.GetArrayRank() == 1)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (Serializer.IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v)
                    list.Add(CloneValue(item, map, depth + 1));
                return list;
            }
            if (Serializer.IsSerializableClass(t) || v is UnityEventBase || t.IsValueType)
            {
                object copy;
                try
                {
                    copy = t.IsValueType ? MemberwiseCloneOf(v) : Activator.CreateInstance(t, true);
                }
                catch (Exception)
                {
                    copy = MemberwiseCloneOf(v);
                }
                foreach (var f in Serializer.SerializedFields(t))
                    f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object MemberwiseCloneOf(object v)
        {
            return memberwise.Invoke(v, null);
        }
    }
}
