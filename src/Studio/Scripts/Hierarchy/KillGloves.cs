/*
 * Removes from the serialized DataSourceSmartGloves the gloves exposed by the ISmartGlovesProvider
 * that GetComponentInParentPerformance finds; the lookup is repeated on each call.
 */
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Hierarchy {
    public class KillGloves : MonoBehaviour {
        [SerializeField]
        private DataSourceSmartGloves _gloves;

        public void RemoveGloves() {
            _gloves.Remove(this.GetComponentInParentPerformance<ISmartGlovesProvider>().Gloves);
        }
    }
}
