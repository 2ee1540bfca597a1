/*
 * Calibrates one actor's skeleton from T-pose frames and places its hip for playback and live
 * display. Awake creates the BodyCalibration, and Start initializes it for the actor and finds the
 * hand activators, so both must run before any frame arrives. A T-pose frame sets the reference
 * and the world rotation. After that, AfterFrame applies the calibration to every frame and
 * positions the hip, while LateUpdate can force the calibrated pose for preview. The world
 * rotation is shared between actors through static fields, one for live actors and one for
 * playback actors.
 */
namespace Jalvorix.Smartsuit.Studio.Filters
{
    using System;
    using Commands;
    using Jalvorix.Smartsuit.Networking;
    using Studio;
    using UnityEngine;
    using global::Studio.Scripts.Definitions.Performance;

    [Serializable]
    public class CalibrationFilter : Filter, ICalibrationProvider, IFilterFeatures
    {
        //-----------------------------------------------------
        [SerializeField] private SensorBodyModel bodymodel;

        public  BodyCalibration calibration;
        /// <summary>
        /// Pose handed to the calibration before both SetReference and AssumePose.
        /// </summary>
        private BalancedAvatar.AvatarPose  mypose = new BalancedAvatar.AvatarPose("Default"); 

        public BodyCalibration Calibration => calibration;
        
        private  IHandActivator   lefthand;
        private  IHandActivator   righthand;

        /// <summary>
        /// Set by a T-pose frame so that the next AfterFrame switches the hands back to relaxed
        /// once, then cleared.
        /// </summary>
        private bool aftertpose=false;
        //-----------------------------------------------------
        #region FILTER PARAMETERS

        [FilterParam(Title = "Display Pose", SupportsLive = true)]
        public bool testPose = false;

        public bool SetTest
        {
            set { testPose = value; }
            get { return testPose; }
        }

        public void SetSettings(BodyCalibration.LimitSettings settings)
        {
            calibration.limitsettings = settings;
        }

        public BodyCalibration.LimitSettings GetSettings()
        {
            return calibration.limitsettings;
        }
        #endregion
        
        private void gethands()
        {
            lefthand = FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>();
            righthand = FilteredActor.Actor.GetComponentInChildrenPerformance<IHandActivator>();
            
        }
        
        /// <summary>
        /// true gives both hands the "straight" pose at weight 1, false gives them "relaxed".
        /// gethands must have run first, or the activator fields are null.
        /// </summary>
        private void sethands(bool straight)
        {



            var pose = straight ? "straight" : "relaxed";

            lefthand.SetLeftHandPose( pose , 1);
            righthand.SetRightHandPose( pose , 1);



        }
        


        public override bool IsPreprocessable => false;

        public override void Awake()
        {
            base.Awake();
            calibration = new BodyCalibration();
        }

        protected override void Start()
        {
            calibration.Init(FilteredActor.Actor);
            gethands();
            
            testPose = false;
        }

        public override Color GetCurveColor(int i)
        {
            return Color.gray;
        }

        public override bool ResetCurves()
        {
            return base.ResetCurves();
        }

        /// <summary>
        /// Filled on the first read of Hip, so the bone lookup runs once per filter.
        /// </summary>
        private Transform _hip;

        public Transform Hip
        {
            get
            {
                if (_hip == null)
                {
                    _hip = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
                }

                return _hip;
            }
        }

        protected override void OnCommandAck(IRequest request, byte command)
        {
            base.OnCommandAck(request, command);

            var actorName = FilteredActor.Actor.name;
            if (request.Actor() == FilteredActor.Actor)
            {
                Debug.Log(actorName);
                SmartsuitCommandMSG msg = (SmartsuitCommandMSG) command;

                if (msg == SmartsuitCommandMSG.SetPosition)
                {
                    Debug.Log($"SetPosition {actorName}");
                }
                else
                {
                    Debug.Log($"{((SmartsuitCommandMSG) command).ToString()} for {actorName}");
                }
            }
            else
            {
                Debug.Log($"Command not for{actorName}");
            }
        }

        /// <summary>
        /// Static, so every CalibrationFilter instance reads and writes the same two rotations: one
        /// for live actors, one for playback actors.
        /// </summary>
        static protected Quaternion SharedWorld_Playback = Quaternion.identity;
        static protected Quaternion SharedWorld_Live = Quaternion.identity;

        protected override void OnTPoseFrame(CalibrationPoseFrame tPoseFrame)
        {
            base.OnTPoseFrame(tPoseFrame);

            var frame = tPoseFrame.Frame;
            var pose = tPoseFrame.pose.ToBodyPose();


            calibration.SetPose(mypose);
            sethands(true);
            calibration.SetReference(ref frame, pose);
            
            FilteredActor.Actor.SetPostureChanged();
            // ShareRotation runs after SetReference, so actor 0 publishes the world rotation from
            // this reference, and other actors replace their own with the stored one.
            ShareRotation();
           
            this.testPose = false;
            aftertpose = true;
 
        }

        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
           
            calibration.Apply(ref frame);
            if (aftertpose)
            {
                sethands(false);
                aftertpose = false;
            }
            
            // On frame 0, or while there is no T-pose reference, a playback actor's hip goes to
            // its original recorded position and the method returns early. Live actors fall
            // through to the positioning below.
            if(currentFrame == 0 || !calibration.HasReference ) {
                if(FilteredActor.Actor.isPlayback)
                { 

                    Vector3 originalPosition = HipPositionOriginal(time);
                    // Kept for later frames, which reuse its x and z while y follows the
                    // calibrated hip. For example, an original of (2, 1, 5) keeps x 2 and z 5. A
                    // live actor instead gets x equal to ActorIndex, so actor 2 stands at x 2 with
                    // y and z unchanged.
                    _originalPosition = originalPosition;
                    if(currentFrame ==0)UnityEngine.Debug.DrawLine(originalPosition,Vector3.zero,Color.magenta,10.0f);
                    Hip.position = originalPosition;
                    return;
                }

            }
            
            //we use the original position stored per frame to use the position of the actor
            if(FilteredActor.Actor.isPlayback)
                Hip.position = new Vector3(_originalPosition.x, Hip.position.y, _originalPosition.z);
            else //this calibration is for the live actor if it's not playback
            Hip.position = new Vector3(ActorIndex, Hip.position.y, Hip.position.z);

        }
       
        protected override void LateUpdate()
        {
            base.LateUpdate();
            // Runs when Display Pose is on, or for a live actor while the T-pose countdown runs.
            // The hip then shifts by ActorIndex along x, so actor 3 moves 3 units, and previewed
            // actors stand side by side.
            if (testPose||(FilteredActor.Actor.isLive && ActorTPoser.I.countingDown))
            {
               
               
                calibration.SetPose(mypose);
                
                calibration.AssumePose();
                sethands(false);
                Hip.position += new Vector3(ActorIndex, 0, 0);
          
            }
        }

        private Vector3 _originalPosition;

      
        void ShareRotation()
        {
            // Actor 0 publishes its world rotation, and every other actor copies the value for its
            // mode. If another actor's T-pose is handled before actor 0's, it takes whatever is
            // stored, which is identity at start.
            if (ActorIndex == 0)//first actor is referent one
            {
                if (FilteredActor.Actor.isLive)
                {
                    SharedWorld_Live = calibration.world;
                }
                else
                {
                    SharedWorld_Playback = calibration.world;
                }
            }
            else//others take that rotation as ref
            {
                calibration.world = FilteredActor.Actor.isLive ? SharedWorld_Live : SharedWorld_Playback;
            }
        }
    }
}
