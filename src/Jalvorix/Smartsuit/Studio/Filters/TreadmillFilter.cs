/*
 * Pins the actor's hips to a fixed point on each frame so that motion plays in place. AfterFrame
 * writes position to the hips, minus the calibration's center-of-mass offset when useCOM is set.
 * When vertical lock is off, it runs Monkey.Floor and then keeps the hips' resulting height.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using Monkey = Jalvorix.Smartsuit.Monkey;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public class TreadmillFilter : Filter
    {
        [FilterParam(Title = "Lock vertical", SupportsLive = true)]
        public bool LockVertical = false;
        
        
        Transform hips;

        [FilterParam(Title = "Position", SupportsLive = true)]
        public Vector3 position = new Vector3(0, 1.0f, 0);
        
        private bool LockHorizontal = true;

        [InjectFilter] private ICalibrationProvider calibrationProvider;
        
        [FilterParam(Title = "Use Center of Mass", SupportsLive = true)]
        public bool useCOM = true; 

        public override Color GetCurveColor(int i)
        {
            return Jalvorix.Colors.Filter.TreadmillColor;
        }
        
        private Monkey Monkey;

        protected override void Start()
        {
            base.Start();
            hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
            Monkey = new Monkey(hips);
        }

        public override bool IsPreprocessable
        {
            get { return false; }
        }

        protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame)
        {
            Weight(NormalizedTime, 0);
            // For example, position (0,1,0) with an offset of (0.02,0.1,0) gives a target of
            // (-0.02,0.9,0).
            Vector3 com = useCOM ? calibrationProvider.Calibration.CenterOfMassOffset() : Vector3.zero;
            Vector3 setPosition = position-com;

            Vector3 currentPosition = hips.transform.position;

            if (!LockVertical)
            {
                Monkey.Floor();
                // The height is read after Monkey.Floor, so whatever that call does to the hips
                // height is kept.
                setPosition.y = hips.transform.position.y;
            }

            // LockHorizontal is initialised true and this class never assigns it, so x and z come
            // from the target.
            if(!LockHorizontal)
            {
                setPosition.x = currentPosition.x;
                setPosition.z = currentPosition.z;
            }

            hips.transform.position = setPosition;

            Debug.DrawRay(setPosition, Vector3.forward, Color.cyan);
        }

        public override bool ResetCurves()
        {
            return base.ResetCurves();
        }
    }
}
