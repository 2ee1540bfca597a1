/*
 * An inspector-serialized ScriptableObject base with two events that subclasses raise through
 * protected helpers. One event carries an added item's string value and the other signals a
 * removal. Count stays 0 unless a subclass overrides it.
 */
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions.Generics;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class ScriptableSource : SerializedScriptableObject, ICountable
    {
        public event OnValuableAdded OnAddValuable;
        public event OnChangeableDataSourceChanged OnRemoveItem;
        protected void TriggerValuableAdded(string value)
        {
            OnAddValuable?.Invoke(value);
        }

        protected void TriggerItemRemoved()
        {
            OnRemoveItem?.Invoke();
        }

        public virtual int Count { get; }
    }
}
