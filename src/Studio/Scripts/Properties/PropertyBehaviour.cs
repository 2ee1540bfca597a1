/*
 * Base class binding a component to a value reached by a dot-separated path, such as "a.b.c",
 * inside the Property object of an IHaveSerializedProperty owner found up the hierarchy. Reads
 * walk the path by reflection, optionally through cached member accessors, and are throttled by a
 * stopwatch and, with versioned reading, by the owner's version number. Writes convert
 * GetStringValue text by Conversion, set the last segment, write each intermediate object back
 * into its parent, then save. Awake must split the path before the first read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Studio.Scripts.Definitions;
using ReadOnlyAttribute = Studio.Scripts.Definitions.Attributes.ReadOnlyAttribute;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Commands;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace Studio.Scripts.Properties
{
    public class TypedCallback
    {
        /// <summary>
        /// Compiles a lambda over the given parameter types that returns default(returnType); for
        /// example (typeof(int), typeof(string)) yields a Func&lt;string, int&gt; returning 0.
        /// </summary>
        public static Delegate CreateDelegate(Type returnType, params Type[] parameterTypes)
        {
            var parameterExpressions = parameterTypes.Select(Expression.Parameter).ToArray();

            return Expression.Lambda(Expression.Default(returnType), false, parameterExpressions).Compile();
        }

        /// <summary>
        /// Turns a getter MethodInfo into a Func&lt;object, object&gt; backed by a strongly typed
        /// delegate, so repeated reads avoid MethodInfo.Invoke; the helper is closed over the
        /// owner's runtime type and the return type by reflection.
        /// </summary>
        public static Func<object, object> MagicMethod(object owner, MethodInfo method)
        {
            return (Func<object, object>)typeof(TypedCallback)
                .GetMethod("MagicMethodHelper", BindingFlags.Static | BindingFlags.NonPublic)
                .MakeGenericMethod(owner.GetType(), method.ReturnType)
                .Invoke(null, new object[]{method});
        }

        /// <summary>
        /// Binds the instance method as an open delegate whose first argument is the target; a
        /// value-type TReturn is boxed on return.
        /// </summary>
        private static Func<object, object> MagicMethodHelper<TTarget, TReturn>(MethodInfo method) where TTarget : class
        {
            Delegate del = Delegate.CreateDelegate(typeof(Func<TTarget, TReturn>), method);

            Func<TTarget, TReturn> func = (Func<TTarget, TReturn>)del;
            return (target) =>
            {
                return func((TTarget)target);
            };
        }
    }
    class FieldPropertyInfo {
        private FieldInfo _fieldInfo;
        private PropertyInfo _propertyInfo;
        
        private Func<object, object> getter;
        public FieldPropertyInfo(FieldInfo info) {
            _fieldInfo = info;
        }
        public FieldPropertyInfo(PropertyInfo info, object owner)
        {
            _propertyInfo = info;

            // MagicMethodHelper constrains its target type to class, so closing it over a struct
            // would throw; struct owners leave getter null and fall back to PropertyInfo.GetValue.
            if (owner.GetType().IsClass)
            {
                getter = TypedCallback.MagicMethod( owner, _propertyInfo.GetGetMethod());
            }
        }
        /// <summary>
        /// Field entries read the field; a null result, including a field holding null, falls
        /// through to the property branch, which is empty for field entries, so the result stays
        /// null.
        /// </summary>
        public object GetValue(object owner) {
            object val = _fieldInfo?.GetValue(owner);
            if (val == null) // try from property in same run
            {
                val = getter?.Invoke(owner) ?? _propertyInfo?.GetValue(owner);
            }
            return val;
        }
    }
    public abstract class PropertyBehaviour : SerializedMonoBehaviour
    {
        public static bool PropertiesEnabled = true;
        public static bool ReportSlowPerformance = false;
        /// <summary>
        /// Refresh interval in milliseconds shared by every instance that does not set
        /// overrideCacheRefreshRate; ApplyNewRefreshRate changes it for all of them at once.
        /// </summary>
        public static long timeInMillisForCacheRefresh = 250;

        public static void ApplyNewRefreshRate(long val)
        {
            timeInMillisForCacheRefresh = val;
        }
        
        [DisableInPlayMode] [SerializeField]
        private string _propertyPath;

        [SerializeField]
        private bool _useCache = true;
        private List<FieldPropertyInfo> _fieldCache = new List<FieldPropertyInfo>();

        [FormerlySerializedAs("_readOnce")] [SerializeField]
        private bool _readVersioned;

        /// <summary>
        /// Last value read; served again while the interval or owner version says it is current,
        /// and cleared in OnEnable so a re-enabled component reads afresh.
        /// </summary>
        private object _readOnceObject;

        [SerializeField, ReadOnly]
        private double lastGetTime;

        private int _lastVersionRead = Int32.MinValue;

        [SerializeField]
        protected bool _allowUndo = false;
        
        private IHaveSerializedProperty _propertyOwner;
        private IHaveVersionedSerializedProperty _versionedProperty;

        [SerializeField, ReadOnly]
        private GameObject target;

        [SerializeField]
        private long ownTimeInMillisForCacheRefresh  = 250;

        [SerializeField]
        private bool overrideCacheRefreshRate = false;

        /// <summary>
        /// With _useCache the owner is looked up once and kept, with its versioned interface if it
        /// has one; without it every access searches the hierarchy again. Subclasses overriding
        /// this getter never fill _versionedProperty.
        /// </summary>
        protected virtual IHaveSerializedProperty SerializedProperty
        {
            get
            {
                if (_useCache)
                {
                    if (_propertyOwner == null)
                    {
                        _propertyOwner = this.GetComponentInParentPerformance<IHaveSerializedProperty>();
                        if (_propertyOwner is IHaveVersionedSerializedProperty versioned)
                        {
                            _versionedProperty = versioned;
                        }
                        target = _propertyOwner.gameObject;
                    }

                    return _propertyOwner;
                }
                return this.GetComponentInParentPerformance<IHaveSerializedProperty>();
            }

        }

        protected abstract string GetStringValue();

        protected abstract PropertyType Conversion { get; }

        protected string PropertyPath
        {
            get { return _propertyPath; }
        }

        protected void OnEnable()
        {
            _readOnceObject = null;
        }

        /// <summary>
        /// CalculateKeys fills _parts, which every read iterates, and the stopwatch starts here so
        /// the first refresh interval is measured from Awake.
        /// </summary>
        protected void Awake()
        {
            CalculateKeys();

            cacheRefreshStopwatch = new Stopwatch();
            cacheRefreshStopwatch.Start();
        }

        private object PropertyObject
        {
            get
            {
                return SerializedProperty?.Property;
            }
        }

        private void Save()
        {
            SerializedProperty?.SaveProperty();
        }
        
        protected String GetProperty()
        {
            return ConvertToInput(GetPropertyAs<object>());
        }
        
        private Stopwatch cacheRefreshStopwatch;
        private long timeToRefresh;

        /// <summary>
        /// Tries the cache by version, then by time, and only otherwise walks the path. With a 250
        /// ms interval, a read at 0 ms serves a call at 100 ms from cache, while a call at 300 ms
        /// restarts the stopwatch and rereads. T must match the stored runtime type: a boxed int
        /// read as float throws InvalidCastException.
        /// </summary>
        protected T GetPropertyAs<T>()
        {
            if (_readVersioned)
            {
                if (_readOnceObject != null)
                {
                    // With no versioned owner the right side is Int32.MaxValue while
                    // _lastVersionRead holds Int32.MinValue, so this shortcut never applies and
                    // only the timer throttles.
                    if ( _lastVersionRead == (_versionedProperty?.SerializedPropertyVersion ?? Int32.MaxValue))
                    {
                        return ((T)_readOnceObject);
                    }
                }
            }
            
            timeToRefresh = overrideCacheRefreshRate ? ownTimeInMillisForCacheRefresh : timeInMillisForCacheRefresh;
            // A null result is never served from cache, so a path resolving to null is reread on
            // every call.
            if (cacheRefreshStopwatch.ElapsedMilliseconds < timeToRefresh && _readOnceObject != null)
            {
                return ((T)_readOnceObject);
            }

            cacheRefreshStopwatch.Reset();
            cacheRefreshStopwatch.Start();

            var measurement = Performance.StartMeasurement("property.getpropertyas");
            var val = PropertyObject;
            if (val == null)
            {
                Performance.StopMeasurement(measurement);
                throw new UnityException("Didn't find serialized property in a parent: ");
            }
            
            if (_useCache)
            {
                if (_cacheInitialized)
                {
                    val = ReadFromCache(val);
                }
                else
                {
                    // The cache is rebuilt from scratch and marked ready only if every segment
                    // resolved; when "a.b" meets a null a, b adds no entry, the count is 1 of 2,
                    // and the next read tries again.
                    _fieldCache.Clear();
                    foreach (var part in _parts)
                    {
                        val = ReadAndAddToCache(val, part);
                    }
                    _cacheInitialized = _fieldCache.Count == _parts.Count;
                }
            }
            else
            {
                foreach (var part in _parts)
                {
                    val = ReadNormal(val, part);
                }
            }

            _readOnceObject = val;
            lastGetTime = Performance.StopMeasurement(measurement);
            _lastVersionRead = _versionedProperty?.SerializedPropertyVersion ?? Int32.MinValue;

            if (val != null)
            {
                return (T)val;
            }

            return default (T);
        }
        private string _previousPathPart;

        private IReadOnlyList<string>_parts;
        private IList<string> _keys;
        private bool _cacheInitialized;

        private void CalculateKeys()
        {
            _previousPathPart = _propertyPath;
            _parts = _propertyPath.Split('.');
            _keys = new string[_parts.Count];
            var progressive = "";
            
            var index = 0;
            foreach (var part in _parts)
            {
                progressive += part + "_";
                _keys[index] = progressive;
                index++;
            }
        }

        /// <summary>
        /// Applies each cached accessor in order to the owner's current Property object, so only
        /// the member lookup is skipped and values are fresh.
        /// </summary>
        private object ReadFromCache(object obj)
        {
            var result = obj;
            foreach (var info in _fieldCache)
            {
                result = info.GetValue(result);
            }
            return result;
        }
        
        /// <summary>
        /// A null object returns null without adding an entry, which leaves the cache short and not
        /// initialized.
        /// </summary>
        private object ReadAndAddToCache(object obj, string path)
        {
            if (obj == null)
            {
                return null;
            }
            
            var field = obj.GetType().GetField(path);
            if (field != null)
            {
                _fieldCache.Add(new FieldPropertyInfo(field));
            }
            else
            {
                var prop = obj.GetType().GetProperty(path);
                if (prop != null)
                {
                    _fieldCache.Add(new FieldPropertyInfo(prop, obj));
                }
            }
            return _fieldCache.Last().GetValue(obj);
        }
        
        /// <summary>
        /// Tries a field, then a property of the same name, returning null if neither exists; a
        /// field holding null also falls through to the property lookup.
        /// </summary>
        private object ReadNormal(object obj, string path)
        {
            var result = obj.GetType().GetField(path)?.GetValue(obj);
            if (result == null)
            {
                var p = obj.GetType().GetProperty(path);
                if (p == null)
                {
                    return null;
                }
            
                result = p?.GetValue(obj);
            }
            return result;
        }

        /// <summary>
        /// A field wins over a property of the same name; with _allowUndo the write goes through
        /// CommandManager as a CommandProperty. Throws if neither member exists, and a property
        /// without a public setter is left unchanged.
        /// </summary>
        private void WritePart(object obj, string path, object value)
        {
            var measurement = Performance.StartMeasurement("property.writepart");
            
            var field = obj.GetType().GetField(path);
            if (field != null)
            {
                if (_allowUndo)
                {
                    CommandManager.Execute(new CommandProperty(SerializedProperty, field, obj, value));
                    return;
                }
                else
                {
                    field.SetValue(obj, value);
                    return;
                }
            }

            var property = obj.GetType().GetProperty(path);
            if (property == null)
            {
                throw new UnityException("Can't write path " + _propertyPath + " at " + path +  " for object of type " + obj.GetType().Name);
            }


            if (property.GetSetMethod() != null)
            {
                if (_allowUndo)
                {
                    CommandManager.Execute(new CommandProperty(SerializedProperty, property, obj, value));
                }
                else
                {
                    property.SetValue(obj, value);
                }
                
                
            }
            Performance.StopMeasurement(measurement);
        }

        /// <summary>
        /// Converts input value to property value and applies it using the path as property locator.
        /// </summary>
        public void ApplyToProperty()
        {
            var measurement = Performance.StartMeasurement("property.applytoproperty");

            var value = ConvertedInput();

            // owners[0] is the root Property object and owners[i] is the value read at parts[i -
            // 1], so the last owner holds the final segment.
            var parts = _propertyPath.Split('.');
            var val = PropertyObject;
            var owners = new List<object> {val};

            if (val == null)
            {
                throw new UnityException("Didn't find serialized property in a parent");
            }
            
            var progressive = "";
            for (int i = 0; i < parts.Length - 1; i++)
            {
                progressive += parts[i] + "_";
                val = ReadNormal(val, parts[i]);
                owners.Add(val);
            }
            WritePart(val, parts.Last(), value);
            
            // Writes each owner back into its parent, last to first: for "pos.x" the new x is set
            // on pos, then pos is written into root.pos, so changes to a struct read as a boxed
            // copy are kept.
            for (var i = owners.Count - 1; i > 0; i--)
            {
                WritePart(owners[i - 1], parts[i - 1], owners[i]);
            }

            Save();
            Performance.StopMeasurement(measurement);
        }
        
        /// <summary>
        /// Converts property value to input value
        /// </summary>
        /// <returns></returns>
        private string ConvertToInput(object value)
        {
            if (value == null)
            {
                return "";
            }
            
            switch (Conversion)
            {
                case PropertyType.Bool:
                    return (bool)value == false ? "False" : "True";
                case PropertyType.Float:
                    return value.ToString();
                case PropertyType.Int:
                    return value.ToString();
                case PropertyType.String:
                    return value.ToString();
                case PropertyType.Color:
                    return JsonUtility.ToJson(value);
                default:
                    return value.ToString();
            }
        }
        
        /// <summary>
        /// Converts input value to property value
        /// </summary>
        /// <returns></returns>
        private object ConvertedInput()
        {
            string value = GetStringValue();
            switch (Conversion)
            {
                case PropertyType.Bool:
                    // Any text other than exactly "True", including "true", becomes false.
                    return value == "True";
                case PropertyType.Float:
                    // float.Parse and int.Parse throw FormatException on empty or malformed text,
                    // so subclasses returning "" cannot write with these conversions.
                    return float.Parse(value);
                case PropertyType.Int:
                    return int.Parse(value);
                case PropertyType.String:
                    return value;
                case PropertyType.Color:
                    return StudioSerializerUtility.FromJSon<Color>(value);
                default:
                    return null;
            }
        }

    }
}
