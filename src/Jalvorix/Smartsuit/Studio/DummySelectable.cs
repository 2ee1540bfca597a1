/*
 * A placeholder selectable that is always valid, sits at the origin and values as the constant
 * "1", with a new element id per instance.
 */
using System;
using Studio.Scripts.Definitions.Valuables;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class DummySelectable : ISelectable, IValuable
    {
        public string AsValue()
        {
            return "1";
        }

        public Vector3 SelectablePosition
        {
            get { return Vector3.zero; }
        }

        public bool ValidSelectable { get; } = true;
        public string ElementUid { get; } = Guid.NewGuid().ToString();
    }
}
