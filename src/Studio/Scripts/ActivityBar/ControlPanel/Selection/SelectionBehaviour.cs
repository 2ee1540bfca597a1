/*
 * Stores a selection in a component, so child views can find it in their parents.
 */
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Studio.Scripts.ActivityBar.ControlPanel.Selection
{
    public abstract class SelectionBehaviour<T> : MonoBehaviour, IHaveSelection<T> where T : IValuable
    {
        public T Selection { get; set; }
    }
}
