/*
 * Empty ScriptableObject base type that the store assets derive from.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class SourceStore : ScriptableObject
    {
    }
}
