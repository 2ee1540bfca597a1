/*
 * A button that calibrates the actor it finds: the assigned one, or else the Actor of the nearest
 * IActorProvider among its parents.
 */
using static Jalvorix.Smartsuit.BodyModel;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;


namespace Jalvorix.Smartsuit.Studio {
    [RequireComponent(typeof(Button))]
    public class BtnApose : StudioButton {
        public SmartsuitStudioActor actor;
        public float timer = 1;
        private IActorProvider panel;
        public bool clearApose;
        public bool kalmanInit;

        public override void OnClick(Button clicker) {
            panel = this.GetComponentInParentPerformance<IActorProvider>();
            if (panel != null && !actor) {
                actor = panel.Actor;
            }

            // With no actor, the global A-pose starts at once while Shift is held, and otherwise
            // after timer seconds. With an actor, clearApose or the special control clears the
            // pose instead of calibrating.
            if (actor == null) {
                ActorTPoser.I.StartAPose(Input.GetButton("Shift") ? 0 : timer, kalmanInit);
            } else {
                if (clearApose || StudioInput.SpecialControl()) {
                    actor.ClearAPose();
                } else {
                    actor.Calibrate();
                }
            }
        }
    }
}
