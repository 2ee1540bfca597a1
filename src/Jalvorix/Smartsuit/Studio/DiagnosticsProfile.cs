/*
 * Wraps a bin, an actor or a right or left glove as a selectable value. Its identifier comes from
 * the first non-null member, checked in that order, or a fixed placeholder when all are null. It
 * always reports position zero and a valid selection.
 */
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class DiagnosticsProfile : IValuable, ISelectable
    {
        public Bin bin;
        public SmartsuitStudioActorValuable actor;
        public SmartGloves gloveRight;
        public SmartGloves gloveLeft;
        
        public Vector3 SelectablePosition => Vector3.zero;
        public bool ValidSelectable => true;
        public string ElementUid => AsValue();

        public string AsValue()
        {
            if (bin != null) return bin.ElementName;
            if (actor != null) return actor.hubID;
            if (gloveRight != null) return gloveRight.ElementName;
            if (gloveLeft != null) return gloveLeft.ElementName;
            return "DiagnosticsProfileEmpty";
        }
    }
}
