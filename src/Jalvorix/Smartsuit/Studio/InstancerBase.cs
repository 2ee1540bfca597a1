/*
 * Base component for instancers that report how many entries they hold; Count is zero unless a
 * subclass overrides it.
 */
using Sirenix.OdinInspector;

namespace Jalvorix.Smartsuit.Studio
{
    public class InstancerBase : SerializedMonoBehaviour
    {
        public virtual int Count { get; }
    }
}
