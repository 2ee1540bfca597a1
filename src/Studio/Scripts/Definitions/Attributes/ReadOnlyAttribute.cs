/*
 * A Unity PropertyAttribute with no members, meaningful only by being applied to a field.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Attributes
{
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
