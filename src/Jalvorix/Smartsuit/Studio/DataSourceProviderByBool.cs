/*
 * Switches a list's data between two sources by a bool. Callbacks registered here are remembered,
 * and Follow moves all of them from the old source to the new one. Each frame, LateUpdate checks
 * for a flip; when one happens, it moves the callbacks and forces a notify so the lists reload.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Provides one of two sources, picked by a bool. Lists registered for changes follow the
    /// switch: they are moved to the new source and told the data changed.
    /// </summary>
    public class DataSourceProviderByBool<T, D> : DataSourceProvider<T>, IChangeableDataSource<T>
        where T : IValuable
        where D : StudioDataSource<T>
    {
        public BoolReference condition;
        [SerializeField] private D _sourceOnTrue;
        [SerializeField] private D _sourceOnFalse;

        /// <summary>
        /// Every callback registered here, kept so the callbacks can be moved when the source
        /// switches.
        /// </summary>
        readonly List<OnChangeableDataSourceChanged> callbacks = new List<OnChangeableDataSourceChanged>();
        /// <summary>
        /// The source the callbacks currently sit on.
        /// </summary>
        D registeredTo;

        public override StudioDataSource<T> Source => condition.Value ? _sourceOnTrue : _sourceOnFalse;

        /// <summary>
        /// new hides the base method. Because the class lists IChangeableDataSource&lt;T&gt; again,
        /// calls through that interface also reach this version.
        /// </summary>
        public new void RegisterOnChange(OnChangeableDataSourceChanged callback)
        {
            callbacks.Add(callback);
            // Follow runs first so that registeredTo matches the condition's current source.
            Follow();
            registeredTo?.RegisterOnChange(callback);
        }

        public new void UnregisterOnChange(OnChangeableDataSourceChanged callback)
        {
            callbacks.Remove(callback);
            registeredTo?.UnregisterOnChange(callback);
        }

        void LateUpdate()
        {
            if ((D)Source != registeredTo)
            {
                Follow();
                registeredTo?.ForceNotify();
            }
        }

        void Follow()
        {
            var current = (D)Source;
            if (current == registeredTo)
                return;
            foreach (var callback in callbacks)
            {
                registeredTo?.UnregisterOnChange(callback);
                current?.RegisterOnChange(callback);
            }
            registeredTo = current;
        }
    }
}
