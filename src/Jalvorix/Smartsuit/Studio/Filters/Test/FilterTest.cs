/*
 * Empty MonoBehaviour: its Start and Update have no body, so attaching it does nothing.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters.Test
{
    public class FilterTest : MonoBehaviour
    {
        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
