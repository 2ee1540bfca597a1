/*
 * Draws debug gizmos for an actor, using only what an IMachineLearningFilterGizmoData exposes.
 * Each call draws a cube on each foot, red when the data reports that foot down and white
 * otherwise. When UseBrain is set, it also draws a spinning cyan cube above the head. For each
 * heel and ball it then draws a bar whose height shows the predicted contact value, with blue
 * markers at the threshold and at the maximum. Gizmo ids combine the actor's HubID with the role,
 * and with the foot name where present, so each shape gets its own id per actor.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public class MachineLearningFilterGizmo
    {
        public static void Draw(IMachineLearningFilterGizmoData data)
        {
            // Fetched outside the UseBrain branch because both the contact bars and the foot cubes
            // use them.
            var leftFoot = data.FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot);
            var rightFoot = data.FilteredActor.Actor.Bone(HumanBodyBones.RightFoot);

            // brain
            if (data.UseBrain)
            {
                global::GizmoDrawer.GizmoTransform brainGizmoTransform = new global::GizmoDrawer.GizmoTransform();
                brainGizmoTransform.position = data.FilteredActor.Actor.Bone(HumanBodyBones.Head).position + Vector3.up * 0.4f;
                // Spins about world up at 60 degrees per second of real time over a fixed
                // 45-degree tilt on each axis, so repeated calls animate it.
                brainGizmoTransform.rotation = Quaternion.AngleAxis(Time.realtimeSinceStartup * 60, Vector3.up) * Quaternion.Euler(45, 45, 45);
                brainGizmoTransform.scale = Vector3.one * 0.07f;
                global::GizmoDrawer.DrawGizmo("MachineLearningFilterGizmo_" + data.FilteredActor.Actor.HubID + "_usebrain", brainGizmoTransform, Color.cyan, global::GizmoDrawer.Shape.Cube);

                // contact prediction
                var mlp = data.GetBodyModelParam();
                var leftBall = data.FilteredActor.Actor.Bone(HumanBodyBones.LeftToes);
                var rightBall = data.FilteredActor.Actor.Bone(HumanBodyBones.RightToes);

                // The left bars are offset 0.2 along the foot's right axis and the right bars
                // along its negative, mirroring the two sides. Ball bars sit at the toes but use
                // the foot's axis.
                DrawContactGizmo(data, "heel", leftFoot, leftFoot.right * 0.2f, mlp.LeftHeel);
                DrawContactGizmo(data, "ball", leftBall, leftFoot.right * 0.2f, mlp.LeftBall);
                DrawContactGizmo(data, "heel", rightFoot, -rightFoot.right * 0.2f, mlp.RightHeel);
                DrawContactGizmo(data, "ball", rightBall, -rightFoot.right * 0.2f, mlp.RightBall);
            }

            // foot contact
            var leftFootGizmoTransform = new global::GizmoDrawer.GizmoTransform();
            leftFootGizmoTransform.position = leftFoot.position;
            leftFootGizmoTransform.rotation = leftFoot.rotation;
            leftFootGizmoTransform.scale = Vector3.one * 0.1f;

            var rightFootGizmoTransform = new global::GizmoDrawer.GizmoTransform();
            rightFootGizmoTransform.position = rightFoot.position;
            rightFootGizmoTransform.rotation = rightFoot.rotation;
            rightFootGizmoTransform.scale = Vector3.one * 0.1f;

            global::GizmoDrawer.DrawGizmo("MachineLearningFilterGizmo_" + data.FilteredActor.Actor.HubID + "_leftfoot", leftFootGizmoTransform, data.FootLeftDown ? Color.red : Color.white, global::GizmoDrawer.Shape.Cube);
            global::GizmoDrawer.DrawGizmo("MachineLearningFilterGizmo_" + data.FilteredActor.Actor.HubID + "_rightfoot", rightFootGizmoTransform, data.FootRightDown ? Color.red : Color.white, global::GizmoDrawer.Shape.Cube);
        }

        /// <summary>
        /// The bar's height is 0.3 × value, centred at half that height. For example, value 0.8
        /// gives height 0.24 centred at y 0.12, so it spans y 0 to 0.24. A PredictThreshold of 0.5
        /// puts its marker at y 0.15, and the top marker at 0.3 stands for a value of 1.
        /// </summary>
        private static void DrawContactGizmo(IMachineLearningFilterGizmoData data, string name, Transform foot, Vector3 footOffset, float value)
        {
            // predicted contact strength
            var predictionGizmoTransform = new global::GizmoDrawer.GizmoTransform();
            predictionGizmoTransform.position = foot.position + footOffset;
            predictionGizmoTransform.rotation = Quaternion.identity;
            // Overwrites the foot-derived height so the bar stands on world y 0; only x and z
            // follow the foot plus offset.
            predictionGizmoTransform.position.y = 0.3f * value / 2;
            predictionGizmoTransform.scale = new Vector3(0.05f, 0.3f * value, 0.05f);
            // Above the threshold the bar is full magenta; otherwise the colour is multiplied by
            // 0.5, which halves alpha as well as RGB.
            global::GizmoDrawer.DrawGizmo("MachineLearningFilterGizmo_" + data.FilteredActor.Actor.HubID + "_" + foot.name + "_" + name + "_prediction", predictionGizmoTransform, value > data.PredictThreshold ? Color.magenta : Color.magenta * 0.5f, global::GizmoDrawer.Shape.Cube);

            // value needed before predictions are trusted
            predictionGizmoTransform.scale = new Vector3(0.06f, 0.01f, 0.06f);
            predictionGizmoTransform.position.y = data.PredictThreshold * 0.3f;
            global::GizmoDrawer.DrawGizmo("MachineLearningFilterGizmo_locomotionfilter_" + data.FilteredActor.Actor.HubID + "_" + foot.name + "_" + name + "_prediction_trust", predictionGizmoTransform, Color.blue, global::GizmoDrawer.Shape.Cube);

            // highest prediction possible gizmo
            predictionGizmoTransform.position.y = 0.3f;
            global::GizmoDrawer.DrawGizmo("MachineLearningFilterGizmo_locomotionfilter_" + data.FilteredActor.Actor.HubID + "_" + foot.name + "_" + name + "_prediction_max", predictionGizmoTransform, Color.blue, global::GizmoDrawer.Shape.Cube);
        }
    }
}
