/*
 * Abstract ScriptableObject base for assets that answer a yes/no condition through Pass.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public abstract class CompareStateScriptableObject : ScriptableObject
    {
        public abstract bool Pass();
    }
}
