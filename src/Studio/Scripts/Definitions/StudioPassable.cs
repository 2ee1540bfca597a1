/*
 * A ScriptableObject check whose Pass returns false unless a subclass overrides it.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions
{
    public class StudioPassable : ScriptableObject
    {
        public virtual bool Pass()
        {
            return false;
        }
    }
}
