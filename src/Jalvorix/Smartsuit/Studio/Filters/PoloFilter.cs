/*
 * Drives one hand from a club sensor. Each frame it finds the highest-numbered sensor on that
 * hand's chain, shows a sword prop and hand poses for the chosen hand, and rotates that hand so
 * its prop anchor follows the sensor's world orientation. The world rotation comes from a
 * Locomotion2Filter when one is present. Props and poses are reset to none and straight when the
 * filter is disabled, removed or destroyed.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio.Filters {
    public class PoloFilter : Filter {
        /// <summary>
        /// 0 selects the left hand and 1 the right.
        /// </summary>
        [FilterParam(Title = "Hand", Options = new string[] {"Left", "Right"}, SupportsLive = true)]
        public int hand = 1;

        public override bool IsPreprocessable {
            get { return false; }
        }

        private Transform club;
        private Transform LeftAnchor;
        private Transform RightAnchor;

        int clubindex;
        private int chainlength;

        private Transform Lefthand {
            get { return FilteredActor.Kinematic.LeftArm.end; }
        }

        private Transform Righthand {
            get { return FilteredActor.Kinematic.RightArm.end; }
        }

        private PropSocket Prophand {
            get { return hand == 0 ? PropSocket.LeftHand : PropSocket.RightHand; }
        }

        /// <summary>
        /// Rotation from the Locomotion2Filter, or identity when there is none.
        /// </summary>
        Quaternion World {
            get { return GetFilterOfType<Locomotion2Filter>()?.GetWorld() ?? Quaternion.identity; }
        }

        protected override void Start() {
            base.Start();
            LeftAnchor = FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().GetLeftAnchor();
            RightAnchor = FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().GetRightAnchor();
        }

        /// <summary>
        /// Splits each address into a chain (addr / 32) and a bone (addr % 32); for example, 100
        /// gives chain 3, bone 4. Keeps the frame index of the highest bone on chain 1 for the left
        /// hand or chain 3 for the right, stores that bone number in chainlength, and returns -1
        /// when nothing matches.
        /// </summary>
        int Indexofclubsensor(ref Frame frame) {
            int sensor = 0;
            int baseaddr = hand == 0 ? 1 : 3;
            int protindex = -1;

            for (int i = 0; i < frame.Size; i++) {
                byte addr = frame.sensors[i].addr;
                int bone = Mathf.RoundToInt(addr % 32);
                int chain = Mathf.RoundToInt((addr - bone) / 32);

                if (chain == baseaddr && bone > sensor) {
                    sensor = bone;
                    protindex = i;
                }
            }

            chainlength = sensor;

            return protindex;
        }

        protected override void AfterFrame(float time, int currentFrame, Frame frame) {
            clubindex = Indexofclubsensor(ref frame);

            // Skips the frame when no club sensor index above 0 was found.
            if (clubindex > 0) {
                club = Prophand == PropSocket.LeftHand ? LeftAnchor : RightAnchor;

                // Sensor orientation brought into world space and turned 90 degrees about X.
                Quaternion clubworld = World * frame.sensors[clubindex].UnityQuaternion * Quaternion.Euler(90f,0f,0f);

                // Resets the hand's local rotation before the anchor is measured, so the
                // correction starts from a neutral hand, then sets props and poses for that hand.
                switch (hand) {

                    case 0:
                        Lefthand.localRotation = Quaternion.identity;
                        FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.LeftHand, PropType.Sword);      
                        FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.RightHand, PropType.None);
                        FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().SetLeftHandPose("Polo", 1f);
                        FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().SetRightHandPose("Straight", 1f);
                        break;
                    case 1:
                        Righthand.localRotation = Quaternion.identity;
                        FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.RightHand, PropType.Sword);
                        FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.LeftHand, PropType.None);
                        FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().SetLeftHandPose("Straight", 1f);
                        FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().SetRightHandPose("Polo", 1f);
                        break;
                    default:
                        Debug.Log("Handness is broken.");
                        break;
                }

       
                // Rotation taking the anchor's current world rotation to the club rotation;
                // applying it to the hand in world space turns the hand by the same amount.
                var delta = clubworld * Quaternion.Inverse(club.rotation);

                if (hand == 0) {
                    Lefthand.rotation = delta * Lefthand.rotation;
                } else {
                    Righthand.rotation = delta * Righthand.rotation;
                }


            }
        }


        public override bool ResetCurves() {
            return base.ResetCurves();
        }

        public override void OnFilterDisabled() {
            OnRemove();
        }

        protected override void OnDestroy() {
            OnRemove();
        }

        /// <summary>
        /// Clears both props and sets both hands straight; shared by disable and destroy.
        /// </summary>
        protected override void OnRemove() {
            FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.LeftHand, PropType.None);
            FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.RightHand, PropType.None);
            FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().SetLeftHandPose("Straight", 1f);
            FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>().SetRightHandPose("Straight", 1f);
        }
    }
}
