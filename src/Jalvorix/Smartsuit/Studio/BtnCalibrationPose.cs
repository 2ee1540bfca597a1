/*
 * Looks up an actor the same way the A-pose button does. Only when none is found does it start the
 * global A-pose, with zero delay while Shift is held and otherwise after timer seconds, passing
 * false as the second argument.
 */
using static Jalvorix.Smartsuit.BodyModel;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    public class BtnCalibrationPose : MonoBehaviour {
        public SmartsuitStudioActor actor;
        public float timer = 1;
        public IActorProvider panel;
        public bool clearApose;

        public void DoPose(int pose) {
            panel = this.GetComponentInParentPerformance<IActorProvider>();
            if (panel != null && !actor) {
                actor = panel.Actor;
            }

            if (actor == null) {
                ActorTPoser.I.StartAPose(Input.GetButton("Shift") ? 0 : timer, false);
            }
        }
    }
}
