// Stand-in for Unity's UnityEngine.GameObject: components, active state, tags, layers, Find and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        string objectTag = "Untagged";
        Transform ownTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components)
                AddComponent(t);
        }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            ownTransform = (Transform)Player.Construct(typeof(Transform), this);
            components.Add(ownTransform);
            Player.Register(this);
        }

        public Transform transform
        {
            get { return ownTransform; }
            internal set { ownTransform = value; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Accepts any value in this stub; Unity only allows layers 0 to 31 and logs an error for
        /// anything else.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        /// <summary>
        /// Always gives the active scene in this stub; Unity gives the scene the object belongs to,
        /// which can differ from the active one when several scenes are loaded.
        /// </summary>
        public Scene scene
        {
            get { return SceneManager.GetActiveScene(); }
        }

        public string tag
        {
            get { return objectTag; }
            set { objectTag = Tags.Check(value); }
        }

        public bool CompareTag(string tag)
        {
            // A tag that is not defined just gives false here, unlike the setter and
            // FindGameObjectsWithTag, which throw; Unity reports an undefined tag as an error.
            return objectTag == tag;
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parentTransform)
                    if (!t.gameObject.active)
                        return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
                return;
            active = value;
            Player.RefreshTree(transform);
        }

        public Component AddComponent(Type componentType)
        {
            return Player.AddComponent(this, componentType);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Player.AddComponent(this, typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(string type)
        {
            foreach (var c in components)
                if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type))
                    return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public bool TryGetComponent(Type type, out Component component)
        {
            component = GetComponent(type);
            return component != null;
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        internal IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                yield break;
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    yield return c;
            foreach (var child in transform.children.ToArray())
                foreach (var c in child.gameObject.InChildren(type, includeInactive))
                    yield return c;
        }

        internal IEnumerable<Component> InParent(Type type, bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parentTransform)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components)
                        if (!c.destroyed && type.IsInstanceOfType(c))
                            yield return c;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return InChildren(type, includeInactive).FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return InChildren(type, includeInactive).ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            return InParent(type, includeInactive).FirstOrDefault();
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            return InParent(type, includeInactive).ToArray();
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return InParent(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInParent<T>(includeInactive));
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (var t = transform; t != null; t = t.parentTransform)
                any |= Messages.Send(t.gameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (var go in InChildren(typeof(Transform), false).Select(t => t.gameObject).ToArray())
                any |= Messages.Send(go, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var root in Player.Roots())
                    if (root.name == parts[0] && root.activeInHierarchy)
                    {
                        if (parts.Length == 1)
                            return root;
                        var t = root.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy)
                            return t.gameObject;
                    }
                return null;
            }
            return Player.GameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            tag = Tags.Check(tag);
            return Player.GameObjects().Where(g => g.objectTag == tag && g.activeInHierarchy).ToArray();
        }

        /// <summary>
        /// Gives an empty object named after the type; Unity's primitives also come with a mesh
        /// filter, a mesh renderer and a matching collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            return new GameObject(type.ToString());
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public enum PrimitiveType
    {
        Sphere,
        Capsule,
        Cylinder,
        Cube,
        Plane,
        Quad
    }
}

namespace UnityEngine.StandIn
{
    public static class Tags
    {
        /// <summary>
        /// Holds only Unity's built-in tags; Unity also accepts tags added in the project's Tag
        /// Manager, so code that sets or searches for a custom tag throws here until that tag is
        /// added to this set.
        /// </summary>
        public static readonly HashSet<string> Defined = new HashSet<string> { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };

        internal static string Check(string tag)
        {
            if (tag == null || !Defined.Contains(tag))
                throw new UnityException("Tag: " + tag + " is not defined.");
            return tag;
        }
    }

    static class Messages
    {
        internal static bool Send(GameObject go, string methodName, object value)
        {
            bool any = false;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed)
                    continue;
                var m = Lifecycle.FindMethod(c.GetType(), methodName, value);
                if (m == null)
                    continue;
                any = true;
                Lifecycle.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            return any;
        }
    }
}
