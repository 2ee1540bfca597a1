/*
 * Estimates whole-body translation from the suit's per-sensor readings and moves the hip bone to
 * match. Each incoming frame, FrameReceived feeds every MagicSensor its new timing, gyro-derived
 * velocity, acceleration and rotation through NewFrame. It then runs MagicUpdate, which integrates
 * sensor positions, decides which sensors are held in place (locked), and solves the hip as a
 * weighted average of the hip position each sensor implies. Sensor structs read their tunables
 * through the static instance I, so Start must run before the first frame arrives. LateUpdate
 * draws debug output and calls ResetMagic when the hip becomes NaN or the centre of gravity leaves
 * the border radius.
 */
using Studio.Scripts.Definitions.Performance;
using System;
using UnityEngine;
using UnityEngine.Events;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit;
namespace Jalvorix.Smartsuit.Extra
{
    /// <summary>
    /// Component driven by the linked suit: frames arrive through FrameReceived, and Unity calls
    /// LateUpdate and OnGUI. The MagicSensor array is kept index-aligned with the sensors of the
    /// current frame.
    /// </summary>
    public class MagicMode : SmartsuitLinked<Smartsuit>
    {
        /// <summary>
        /// Single live instance, set in Start. The static bridge properties and plot dereference
        /// it, so they fail if they run before Start.
        /// </summary>
        public static MagicMode I;
        /// <summary>
        /// Lifetime in seconds of the debug rays drawn through DrawRay. LateUpdate rewrites it each
        /// frame to 1/FPS, clamped to the 0–1 range.
        /// </summary>
        static float debugtime = 0.9f;

        /// <summary>
        /// The actor cast in Start. It supplies bones, the centre of gravity, calibration and FPS.
        /// </summary>
        SmartsuitMagicActor ssactor;
        SmartsuitTransparency transparency;
        Monkey monkey;
        /// <summary>
        /// Copy of currentState taken in FrameReceived before the sensors are updated.
        /// </summary>
        Frame previousState;

        /// <summary>
        /// Routes a value to the on-screen graph of the live instance, which OnGUI draws.
        /// </summary>
        static void plot( float value, Color color )
        {
            I.graph.plot( value, color );
        }

        public static void DrawRay( Vector3 start, Vector3 direction, Color color )
        {
            Debug.DrawRay( start, direction, color, debugtime );
        }

        /// <summary>
        /// Mass percentages indexed by bone index. SetupAddrs copies one into weightpct for every
        /// sensor that is not on the hips or chest.
        /// </summary>
        static float[] bodymasspct = new float[] {
            16, 9.88f, 9.88f, 4.65f, 4.65f, 1.45f, 1.45f, 
            16f, 16f, 0.3f, 7, 1.4f, 1.4f, 
            2.7f, 2.7f, 1.6f, 1.6f, 
            0.66f, 0.66f, 1.45f, 1.45f};

        [Header( "Locking" )]
        public bool LockingOnAccel = true;
        public bool LockingOnStatic = true;
        public bool LockingOnGround = true;

        [Header( "Sensor controls" )]
        public int samplesBeforeControl = 10;

        /// internal static member bridge for the sensor structs
        static float _gravityBias { get { return I.gravityBias; } }
        /// <summary>
        /// Scale applied to the raw gyro difference in MagicSensor.Velocity. Example: a raw
        /// difference of 0.05 at scale 10 gives 0.5.
        /// </summary>
        static float _velocityScale { get { return I.velocityScale; } }
        /// <summary>
        /// A sensor frame counts as "no motion" only when its acceleration magnitude is below this
        /// value and its speed is above SpeedControlThreshold.
        /// </summary>
        public float AccelControlThreshold = 0.1f;
        
        public float SpeedControlThreshold = 0.1f;
        static float _accelcontrolThresh { get { return I.AccelControlThreshold; } }
        static float _speedcontrolThresh { get { return I.SpeedControlThreshold; } }
        public float velocityScale = 10;
        /// <summary>
        /// Speed above which a sensor's lock is cancelled at the end of MagicSensor.UpdatePosition.
        /// MagicUpdate uses the same value as the speed cap for locking on acceleration.
        /// </summary>
        public float lockThreshold = 0.55f;
        static float _lockthresh { get { return I.lockThreshold; } }
        [Range( 0.1f, 2 )]
        public float snap = 0.6f;
        static float _snap { get { return I.snap; } }
        /// <summary>
        /// Count of consecutive no-motion frames a sensor tolerates before UpdatePosition starts
        /// bleeding its velocity back to zero.
        /// </summary>
        static int _samplesBeforeControl { get { return I.samplesBeforeControl; } }

        [Header( "Body controls" )]
        public bool useAverageOfAll = true;
        
        public bool doMove = true;
        /// <summary>
        /// Largest allowed relative difference between the predicted and the actual
        /// centre-of-gravity step before a hip override can trigger. Example: 0.5 lets the actual
        /// step range from 0.5 to 1.5 times the predicted one.
        /// </summary>
        public float VelocityPctMaxChange = 0.5f;
        public bool doFootLocking = true;
        /// <summary>
        /// Number of MagicUpdate frames after a hip override during which another override cannot
        /// fire.
        /// </summary>
        public int lockOverrideCooldown = 8;
        /// <summary>
        /// Locking on acceleration only happens while the body's vertical velocity is below this
        /// value.
        /// </summary>
        float CogVelocityThresh = 1;
        /// <summary>
        /// Gain passed to MagicSensor.TargetVelocity. It scales how strongly each sensor's velocity
        /// zero is pulled toward the motion of the solved position.
        /// </summary>
        public float errorCorrection = 1;
        /// <summary>
        /// Lerp factor for MagicSensor.ResetPosition after each solve. A value of exactly 1 snaps
        /// every sensor onto its bone attachment point.
        /// </summary>
        public float resetPosition = 1;
        /// <summary>
        /// Lock power given to a sensor whenever MagicUpdate locks it. It weights that sensor's
        /// vote in the hip average.
        /// </summary>
        public float lockPower = 48;

        [Header( "Inertia" )]
        public float ThreshLocalSpeed = 1f;
        [Serializable]
        public struct ContactPoint
        {
            /// <summary>
            /// A child transform of the sensor's bone. Its motion is measured relative to the
            /// centre of gravity.
            /// </summary>
            public Transform transform;
            /// <summary>
            /// The raw posiiton in bodyspace of the keypoint
            /// </summary>
            public Vector3 bodySpacePosition;
            /// <summary>
            /// the raw velocity in body space of the keypoint
            /// </summary>
            public Vector3 bodySpaceVelocity;
            /// <summary>
            /// The smoothed velocity in the body space of the foot keypoint
            /// </summary>
            public Vector3 bodySpaceVelocitySmoothed;

            /// <summary>
            /// The radial component of motion relative to the center of gravity
            /// </summary>
            public Vector3 RadialComponent;

            /// <summary>
            /// Velocity with the component along the position-from-centre-of-gravity removed, which
            /// leaves the tangential part.
            /// </summary>
            public Vector3 OrbitComponent;
            Vector3 smoothVel;
            /// <summary>
            /// The change in distance of the keypoint for the last frame
            /// </summary>
            public float deltaDistance;
            public float oldDeltaDistance;

            /// <summary>
            /// Smooths toward newvelocity with Unity's SmoothDamp. The frame step comes from
            /// Time.deltaTime, and the deltaTime argument is used only as the smoothing time.
            /// </summary>
            public void SetSmoothVelocity( Vector3 newvelocity, float deltaTime )
            {
                bodySpaceVelocitySmoothed =
                Vector3.SmoothDamp( bodySpaceVelocitySmoothed, newvelocity, ref smoothVel, deltaTime );
            }

            public void UpdatePosition( Vector3 centerofgravity, float deltaTime, bool debugdraw = false )
            {
                // Positions are stored relative to the centre of gravity, so moving the whole body
                // does not show up as contact motion.
                Vector3 position = transform.position - centerofgravity;
                // Finite-difference velocity. Example: a change of 0.01 over 0.005 s gives 2
                // units/s. The orbit and radial parts below always use this raw value, even when
                // the guard rejects it.
                Vector3 velocity = (position - bodySpacePosition) / deltaTime;

                if( velocity.magnitude < 10 )//some sensors go crazy, so we eat them with this dirty if. 
                {
                    bodySpaceVelocity = velocity;
                }

                OrbitComponent = Vector3.ProjectOnPlane( velocity, position );
                // Subtracting the full velocity from its tangential part leaves the negated
                // component along position.
                RadialComponent = Vector3.ProjectOnPlane( velocity, position ) - velocity;
                oldDeltaDistance = deltaDistance;
                // The radial magnitude signed by its dot with position. Because RadialComponent is
                // negated, the value is positive when the point moves toward the centre of gravity
                // and negative when it moves away.
                deltaDistance = RadialComponent.magnitude * Mathf.Sign( Vector3.Dot( RadialComponent, position ) );


                // Must be stored after the velocity is computed, because the next call differences
                // against it.
                bodySpacePosition = position;
                // Smoothing time is ten frame steps. Example: at 0.01 s per frame it is 0.1 s.
                SetSmoothVelocity( velocity, deltaTime * 10 );

            }

            public void DebugDraw()
            {
                Vector3 pos = transform.position;
                // The orbit ray is scaled to a tenth so it stays readable next to the radial ray.
                DrawRay( pos, RadialComponent, Color.green );
                DrawRay( pos, OrbitComponent * 0.1f, Color.magenta );
            }
        }

        /// <summary>
        /// This data is stored per tracker since the calculations are in unity space (if we switch to SIU we will save all of these parameters across all trackers) 
        /// </summary>
        [Serializable]
        public struct MagicSensor
        {
            /// <summary>
            /// the sensor number of the tracker (byte)
            /// </summary>
            public byte addr;
            /// <summary>
            /// Free-text status field. Nothing in this file writes it.
            /// </summary>
            public string status;

            /// <summary>
            /// Last microsecond stamp, kept as an int. SetTime differences against it.
            /// </summary>
            int _timestamp;
            /// <summary>
            /// The time between the last reading and the second last
            /// </summary>
            public float deltaTime;
            /// <summary>
            /// The acceleration in x y z unity space
            /// </summary>
            public Vector3 Acceleration;
            /// <summary>
            /// The raw value of the UpperVelocity calculation at this instance
            /// </summary>
            Vector3 rawVelCurrent;
            /// <summary> 
            /// The value of the UpperVelocity calculation nulled to 0 (No upward motion at this sensor)
            /// </summary>
            Vector3 rawVelZero;
            /// <summary>
            /// The value of the position of the tracker accounting for magic motion in world space
            /// </summary>
            public Vector3 position;
            /// <summary>
            /// The raw position of the tracker before magic calculations are applied, in relation to the body size
            /// </summary>
            Vector3 zeroPosition;//magicpos
            /// <summary>
            /// The sensor's Unity-space position from the latest frame, stored by NewFrame.
            /// </summary>
            Vector3 rawPosition;//synctrackerpos
            /// <summary>
            /// The previous position of the tracker. incorporates magic motion on the y axis
            /// </summary>
            public Vector3 previousPosition;
            /// <summary>
            /// Position before the latest UpdatePosition. MagicUpdate uses it to draw trajectory
            /// segments.
            /// </summary>
            public Vector3 oldposition;
            Quaternion quaternion;
            /// <summary>
            /// Rotation from the previous frame's orientation to the current one, in Unity space.
            /// UpdateAngularVelocity turns it into degrees per second.
            /// </summary>
            public Quaternion quatDelta;

            /// <summary>
            /// Not read or written by the code in this file.
            /// </summary>
            public int shame;
            public bool locked;
            /// <summary>
            /// Eased toward weightpct on every UpdatePosition, and set to the class's lockPower
            /// when MagicUpdate locks the sensor. MagicUpdate weights the hip average by this value
            /// whether or not the sensor is locked.
            /// </summary>
            public float lockPower;
            /// <summary>
            /// Hip position implied by this sensor, written each MagicUpdate.
            /// </summary>
            public Vector3 offsetTohip;

            /// <summary>
            /// Set to 5 when a hip override keeps a lock instead of cancelling it. DrawMagic shows
            /// a green marker while it is above 0.
            /// </summary>
            public int LockOverride;
            public float weightpct;
            bool lockstored;
            /// <summary>
            /// World point the sensor is held to while locked. Its height is snapped to the snap
            /// grid.
            /// </summary>
            public Vector3 lockposition;
            public float Error;
            /// <summary>
            /// Bone collider and its lowest contact point. When present, it replaces the bone
            /// offset as the lock anchor.
            /// </summary>
            public Physics.ColliderandPoint collider;

            public Transform bone;
            /// <summary>
            /// Sensor attachment point in the bone's local space. TransformPoint turns it into the
            /// world point the skeleton places the sensor at.
            /// </summary>
            public Vector3 offset;

            /// <summary>
            /// Consecutive frames whose acceleration was below the threshold while the speed was
            /// above it. This is velocity that acceleration does not explain, and UpdatePosition
            /// decays it.
            /// </summary>
            public int noMotion;
            public float noMotionTime;
            /// <summary>
            /// Consecutive quiet frames on each Unity axis. NewFrame updates them, and nothing else
            /// in this file reads them.
            /// </summary>
            public int noXmotion;
            public int noYmotion;
            public int noZmotion;


            public ContactPoint[] contactPoints;


            Vector3 smoothtargetvel;

            /// <summary>
            /// Ring buffer that delays the velocity corrections when SimulateErrorDelay is
            /// positive. AddError creates it with 10 entries on first use.
            /// </summary>
            public Vector3[] errorBuffer;
            public int currentError;
            public int getError;

            /// <summary>
            /// Runs only for bones with fewer than three children. Sensors with more contact points
            /// keep stale contact data.
            /// </summary>
            public void UpdateContactPoints( Vector3 cog )
            {
                if( contactPoints.Length < 3 )
                    for( int i = 0; i < contactPoints.Length; i++ )
                    {
                        // The last argument is true for addresses 3, 131, 36 and 100, the same set
                        // MagicUpdate uses for contact locking.
                        contactPoints[i].UpdatePosition( cog, deltaTime, addr == 3 || addr == 131 || addr == 36 || addr == 100 );
                    }
            }

            public Vector3 Lowestpoint()
            {
                // Sentinel height. With no contact points the method returns (0, 1000000, 0), so
                // such a sensor never wins the lowest-sensor search in MagicUpdate.
                Vector3 lowestpoint = new Vector3( 0, 1000000, 0 );
                for( int i = 0; i < contactPoints.Length; i++ )
                {
                    if( contactPoints[i].bodySpacePosition.y < lowestpoint.y )
                    {
                        lowestpoint = contactPoints[i].bodySpacePosition;
                    }
                }
                return lowestpoint;
            }
            /// <summary>
            /// Returns true at the first contact point showing a ground strike. The body must be
            /// falling faster than 0.1 and the contact's signed radial change must be positive
            /// after flipping sign since the last frame. Its velocity must point against the body's
            /// with a dot product below −0.7, the change must exceed 0.1, and the point must be
            /// more than 0.6 from the centre of gravity.
            /// </summary>
            public bool TestMyContacts( Vector3 bodyVelocity )
            {

                for( int i = 0; i < contactPoints.Length; i++ )
                {
                    bool movingdown = bodyVelocity.y < -0.1f;

                    Vector3 _bodyVelocity = bodyVelocity;
                    Vector3 _contactPosition = contactPoints[i].bodySpacePosition;
                    _bodyVelocity.y = 0;
                    _contactPosition.y = 0;
                    float dot = Vector3.Dot( _bodyVelocity, _contactPosition );

                    bool contactgoingout = contactPoints[i].deltaDistance > 0;

                    float bodycontactdot = Vector3.Dot( contactPoints[i].bodySpaceVelocity, bodyVelocity );

                    float deltaDelta = Mathf.Abs( contactPoints[i].deltaDistance - contactPoints[i].oldDeltaDistance );
                    bool inversesign = Mathf.Sign( contactPoints[i].deltaDistance ) != Mathf.Sign( contactPoints[i].oldDeltaDistance );

                    float localMag = contactPoints[i].bodySpacePosition.magnitude;
                    if( movingdown && contactgoingout && inversesign
                       && bodycontactdot < -0.7f
                       && deltaDelta > 0.1f
                       && localMag > 0.6f
                       )
                    {
                        Vector3 _position = contactPoints[i].transform.position;
                        Debug.DrawRay( _position, -bodyVelocity, Colors.Orange, 1f );
                        Debug.DrawRay( _position, contactPoints[i].RadialComponent,
                            Colors.Orange, 1f );
                        Debug.DrawRay( _position, contactPoints[i].bodySpaceVelocity,
                            Colors.Red, 1f );

                        return true;
                    }
                }
                return false;
            }

            public void DrawContactPoints()
            {
                for( int i = 0; i < contactPoints.Length; i++ )
                {
                    contactPoints[i].DebugDraw();
                }
            }

            /// <summary>
            /// Outputs the min, max, and average of all contact point speeds + average static delta
            /// </summary>
            public Vector4 MinMaxContacts()
            {
                // Bones with three or more children return min 10000 and max 0. MagicUpdate's min
                // and max searches then ignore them, and their zero average delta keeps them out
                // of avgLocalSpeed.
                if( contactPoints.Length < 3 )
                {
                    float min = 10000;
                    float max = 0;
                    float average = 0;
                    float totalDelta = 0;
                    int totalsamples = 0;
                    for( int i = 0; i < contactPoints.Length; i++ )
                    {
                        float mag = contactPoints[i].bodySpaceVelocity.magnitude;
                        if( mag < min )
                        {
                            min = mag;
                        }

                        if( mag > max )
                        {
                            max = mag;
                        }

                        average += mag;
                        totalDelta += contactPoints[i].deltaDistance;
                        totalsamples++;
                    }
                    // Returns (min speed, max speed, mean speed, mean signed radial change).
                    // Example: speeds 1 and 3 with deltas 0.2 and −0.1 give (1, 3, 2, 0.05).
                    return new Vector4( min, max, average / totalsamples, totalDelta / totalsamples );
                }

                else return new Vector4( 10000, 0, 0, 0);
            }
            /// <summary>
            /// Gets a NED velocity value and normalizes the nulled correct value to it. 
            /// </summary>
            public Vector3 Velocity
            {
                get
                {
                    // Velocity is the gyro reading minus a moving zero, scaled and converted from
                    // NED to Unity space. Lowering rawVelZero raises the velocity by the same
                    // amount times velocityScale.
                    return ReferenceSpace.NED2Unity( (rawVelCurrent - rawVelZero) * _velocityScale );
                }
            }

            /// <summary>
            /// Same correction as TargetVelocity, but eased by SmoothDamp over time t instead of
            /// stepped by deltaTime. It has no NaN or no-motion guard.
            /// </summary>
            public void SmoothTargetVelocity(Vector3 target, float t)
            {
                Vector3 offset = ReferenceSpace.Unity2NED( (target - Velocity) );
                // Error is an exponential average that moves halfway to the newest offset
                // magnitude on each call.
                Error = Mathf.Lerp( Error, offset.magnitude, 0.5f );
                rawVelZero = Vector3.SmoothDamp(rawVelZero, rawVelZero - offset,ref smoothtargetvel, t);
            }

            void AddError(Vector3 error)
            {
                if( errorBuffer == null || errorBuffer.Length == 0 )
                {
                    errorBuffer = new Vector3[10];
                }
                // Advances the write slot, then picks the slot SimulateErrorDelay entries behind
                // it. Example: length 10, write slot 2 and delay 3 give read slot (10 + 2 − 3) %
                // 10 = 9. Until the buffer fills, reads return zero vectors.
                currentError = (currentError + 1) % errorBuffer.Length;
                getError = (errorBuffer.Length + currentError - MagicMode.I.SimulateErrorDelay) % errorBuffer.Length;
                errorBuffer[currentError] = error;
            }

            Vector3 GetError()
            {
                return errorBuffer[getError];
            }

            /// <summary>
            /// Corrects the sensor's velocity towards the target velocity
            /// </summary>
            public void TargetVelocity( Vector3 target, float t )
            {
                Vector3 offset = ReferenceSpace.Unity2NED( (target - Velocity) );
                Error = Mathf.Lerp(Error, offset.magnitude, 0.5f);
                if( float.IsNaN( offset.x ) )
                {
                    Debug.Log( "Target velocity not set" ); return;
                }
                // After more than five no-motion frames the correction is skipped.
                // UpdatePosition's velocity reset handles those frames instead.
                if( noMotion > 5 ) return;
                // With a delay set, the correction applied now is the one computed
                // SimulateErrorDelay calls earlier.
                if( I.SimulateErrorDelay > 0 )
                {
                    AddError( offset * t * deltaTime);
                    rawVelZero -= GetError();
                    return;
                }
                rawVelZero -= offset * t * deltaTime;
            }

            /// <summary>
            /// Clearing lockstored makes the next lock capture a fresh anchor point.
            /// </summary>
            public void CancelLock()
            {
                locked = false;
                lockstored = false;
            }
            /// <summary>
            /// Calculates the new position of the sensor accounting
            /// for magic motion, using the normalized velocity to begin calculations
            /// </summary>
            public void UpdatePosition()
            {
                oldposition = position;
                // The decay rate grows the longer the quiet spell lasts. Example: with
                // samplesBeforeControl at 10 and noMotion at 30, rawVelZero moves 20% of the way
                // to the current reading.
                if( noMotion > _samplesBeforeControl )
                {
                    ResetVelocity( ((noMotion - _samplesBeforeControl) / 100f) );
                }
                Vector3 vel = Velocity;
                // Upward bias per frame, scaled by 1/deltaTime. Example: a bias of 0.01 at 0.01 s
                // adds 0.01 to the vertical velocity.
                vel.y += _gravityBias / deltaTime / 100;
                // A locked sensor does not integrate velocity. Instead it is pulled toward its
                // stored anchor.
                if( locked )
                {
                    Vector3 worldLock = bone.TransformPoint(offset);

                    if( lockstored )
                    {
                        if( collider.collider )
                        {
                            
                            // A collider's lowest point can slide as the bone turns. Its
                            // horizontal drift is added to the anchor so the lock follows the
                            // rolling contact without changing height.
                            Vector3 old = collider.worldPoint;
                            collider.UpdateToLowestPoint();
                            worldLock = collider.worldPoint;
                            Vector3 delta = worldLock - old;
                            delta.y = 0;
                            lockposition+=delta;
                        }
                        
                        Vector3 worldPos = worldLock - lockposition;
                        // Moves position by ten times the frame step times the gap between the
                        // skeleton's anchor and the stored lock. Example: at 0.01 s that is 10% of
                        // the gap per frame.
                        position = position - worldPos * deltaTime * 10;

                        if( collider.collider )
                        collider.UpdateToLowestPoint();
                        var lockpos = lockposition;
                        Debug.DrawRay( lockpos, Vector3.down * 0.1f, Color.yellow, 0.25f );
                        Debug.DrawLine( lockpos, position, Color.magenta, 0.25f );

                        Debug.DrawRay( position, Vector3.up * 0.1f, Color.magenta, 0.5f );
                        Debug.DrawRay( lockpos, Vector3.down * 0.1f, Color.cyan, 0.5f );

                    }
                    else
                    {
                        // On the first locked frame the anchor is taken from the collider's lowest
                        // point if there is a collider, otherwise from the bone offset.
                        if( collider.collider )
                        {
                            collider.UpdateToLowestPoint();
                            worldLock = collider.worldPoint;
                        }
                        lockposition = worldLock;
                        lockstored = true;

                        Debug.DrawRay( worldLock, Vector3.down, Color.red, 1 );
                    }

                    // Example with snap 0.6: y of 0.35 rounds to 0.6, y of 0.2 rounds to 0, and
                    // negative results clamp to 0.
                    lockposition.y = Mathf.Max(0, Mathf.Round(lockposition.y / _snap) * _snap);
                }
                else if(!locked && lockstored)
                {
                    Debug.DrawRay( lockposition, Vector3.down * 0.1f, Color.green, 0.1f );
                    lockstored = false;
                }
                else
                {
                    // In the free branch the bias is added a second time, so an unlocked sensor
                    // rises by twice the per-frame bias.
                    vel.y += _gravityBias / deltaTime / 100;
                    position += vel * deltaTime;
                }
                // Runs after every branch, so a fast sensor loses its lock within the same update
                // that set it.
                if( Speed > _lockthresh )
                {
                    CancelLock();
                }

                // Mathf.Lerp clamps the factor to 1. At 0.02 s or more lockPower jumps straight to
                // weightpct, and at 0.005 s it moves a quarter of the way.
                lockPower = Mathf.Lerp( lockPower, weightpct, deltaTime*50);
            }

            public void ResetVelocity(float t = 1)
            {
                // Vector3.Lerp clamps t to 1, so the large values passed by Reset and SetTime snap
                // the zero onto the current reading and make Velocity zero.
                rawVelZero = Vector3.Lerp( rawVelZero, rawVelCurrent, t);
            }

            public void ResetPosition(float t = 1)
            {
                Vector3 newpos = bone.TransformPoint( offset );
                // Only an exact 1 snaps. Any other value blends toward the bone attachment point.
                if( t == 1 )
                {
                    position = newpos;
                    return;
                }
                position = Vector3.Lerp( position, newpos, t );
            }

            public void Reset()
            {
                ResetPosition();
                lockstored = false;
                // Clears velocity and sets a 5 ms step so the first frame after a reset has a
                // valid time step.
                ResetVelocity( 1000f);
                oldposition = position;
                deltaTime = 0.005f;
            }

            public Vector3 BodyPosition()
            {
                return bone.TransformPoint( offset );
            }
            public void SetTime( uint microseconds )
            {
                int time = (int)microseconds;

                int delta = time - _timestamp;
                // Microseconds become seconds, clamped to the 0.005–0.1 s range. Example: a gap of
                // 20000 µs gives 0.02 s. A backwards stamp produces a negative gap, which clamps
                // to 0.005.
                deltaTime = Mathf.Clamp( delta / 1000000f, 5 / 1000f, 1 / 10f );

                // A stamp earlier than the last one, as when a recording loops, zeroes the
                // velocity.
                if( time < _timestamp )
                {
                    ResetVelocity( 10000f);
                }
                _timestamp = time;
            }

            public Quaternion Rotation
            {
                get { return ReferenceSpace.NED2Unity( quaternion ); }
            }

            /// <summary>
            /// Preps a new sensor frame for calculations
            /// </summary>
            public void NewFrame( MCU mcu )
            {
                SetTime( mcu.microseconds );
                Acceleration = ReferenceSpace.NED2Unity( mcu.acceleration );
                rawVelCurrent = mcu.gyro;
                
                // A gyro reading more than 1 away from the zero resets the zero completely, so the
                // derived velocity restarts at zero.
                if( Vector3.Distance( rawVelCurrent, rawVelZero ) > 1 )
                {
                    rawVelZero = rawVelCurrent;// reset
                }
                // Rotation still returns the previous frame's quaternion here, so this line must
                // come before quaternion is overwritten.
                quatDelta = ReferenceSpace.NED2Unity( mcu.quaternion ) * Quaternion.Inverse( Rotation );

                UpdateAngularVelocity();
                quaternion = mcu.quaternion;
                rawPosition = mcu.UnityPosition;
                // Low acceleration combined with noticeable speed counts as a no-motion frame. Any
                // other combination clears both counters.
                if( Acceleration.magnitude < _accelcontrolThresh && (Speed) > _speedcontrolThresh )
                {
                    noMotion++; noMotionTime += deltaTime;
                }
                else
                {
                    noMotion = 0; noMotionTime = 0;
                }


                if( Mathf.Abs( Acceleration.x ) < _accelcontrolThresh )
                {
                    noXmotion++;
                }

                else
                {
                    noXmotion = 0;
                }

                if( Mathf.Abs( Acceleration.y ) < _accelcontrolThresh )
                {
                    noYmotion++;
                }

                else
                {
                    noYmotion = 0;
                }

                if( Mathf.Abs( Acceleration.z ) < _accelcontrolThresh )
                {
                    noZmotion++;
                }

                else
                {
                    noZmotion = 0;
                }
                
            }

            public float Speed
            {
                get
                {
                    return Velocity.magnitude;
                }
            }

            public float Roationspeed
            {
                get
                {
                    Vector3 deltarot = AngularVelocity;
                    // Takes the largest signed component, so fast negative rotations count as low.
                    return Mathf.Max( deltarot.x, Mathf.Max( deltarot.y, deltarot.z ) );
                }
            }

            public Vector3 AngularVelocity;

            Vector3 previousAngular;
            /// <summary>
            /// Each chosen unit axis is rotated by quatDelta and one component is zeroed before
            /// normalizing. The signed angle to the original axis in degrees, divided by deltaTime,
            /// gives degrees per second per axis. Example: a 1° step over 0.01 s is 100°/s, and
            /// with the 25% blend from zero it reports 25.
            /// </summary>
            void UpdateAngularVelocity()
            {
                Vector3 yAxis = new Vector3( 1, 0, 0 );
                Vector3 xAxis = new Vector3( 0, 1, 0 );
                Vector3 zAxis = new Vector3( 0, 0, 1 );
                Vector3 qz = quatDelta.eulerAngles;
                Vector3 nx = quatDelta * xAxis;
                Vector3 ny = quatDelta * zAxis;
                Vector3 nz = quatDelta * yAxis;
                nx.x = 0;
                ny.y = 0;
                nz.z = 0;
                nx.Normalize();
                ny.Normalize();
                nz.Normalize();
                float anglex = Vector3.Angle( nx, xAxis) * Mathf.Sign(Vector3.Dot(nx, zAxis));
                float angley = Vector3.Angle( ny, zAxis ) * Mathf.Sign( Vector3.Dot( ny, yAxis ) );
                float anglez = Vector3.Angle( nz, yAxis ) * Mathf.Sign( Vector3.Dot( nz, xAxis ) );
                Vector3 delta = new Vector3( anglex, angley, anglez ) / deltaTime;
                // Moves a quarter of the way from the last estimate, which damps frame-to-frame
                // jitter.
                delta = Vector3.Lerp( previousAngular, delta, 0.25f );
                
                previousAngular = delta;
                AngularVelocity = delta;
            }
        }

        /// <summary>
        /// Spring that smooths the carried centre of gravity. ResetMagic teleports it, and
        /// MagicUpdate moves it each frame when doSpring is on.
        /// </summary>
        public SmoothingSpring springPosition;

        public override void LinkEnabled()
        {
            base.LinkEnabled();
            // ResetMagic runs whenever raw playback finishes a loop, so a looping recording
            // restarts from a clean state.
            RawPlayback.OnFinishLoop += ResetMagic;
        }

        public override void LinkDisabled()
        {
            base.LinkDisabled();
            // Unsubscribes so a disabled component no longer resets on loop end.
            RawPlayback.OnFinishLoop -= ResetMagic;
        }

        /// <summary>
        /// Vertical velocity bias added in MagicSensor.UpdatePosition and read through
        /// _gravityBias.
        /// </summary>
        public float gravityBias;
        public bool DisplaySensors, DisplayVelocities, DisplayAccelerations, DisplayAngular, 
            DispalyLocals;
        public bool DisplayTrajectories,
            DisplayWeights;
        [Header( "Extras" )]
        public float border = 2.5f;
        [Space]
        public MagicSensor[] sensors = new MagicSensor[4];

        public bool doSpring = true;

        /// <summary>
        /// The index of the sensor with the lowest contact point
        /// </summary>       
        int LowestSensor;
        public bool LowestChanged;

        graphTexture graph;
        /// <summary>
        /// Sets the shared instance first, because everything using the static bridge depends on
        /// it. The cast throws if the linked actor is not a SmartsuitMagicActor.
        /// </summary>
        void Start()
        {
            I = this;
            graph = new graphTexture( 256, 256, -1, 8, Color.clear);
            ssactor = (SmartsuitMagicActor)actor;
            ssactor.Clear();
            transparency = transform.GetComponentInChildrenPerformance<SmartsuitTransparency>();
            monkey = new Monkey( transform );
        }
        [ContextMenu( "Setup" )]
        void SetupAddrs()
        {
            // Rebuilds the array from the current frame. Any previous per-sensor state is
            // discarded.
            sensors = new MagicSensor[currentState.sensors.Length];

            for( int i = 0; i < currentState.sensors.Length; i++ )
            {
                sensors[i].addr = currentState.sensors[i].addr;
                // Default weight. The default case below overwrites it from the mass table.
                sensors[i].weightpct = 12f;
                switch( sensors[i].addr )
                {
                    case (0):
                        {
                            
                            // Addresses 0, 128, 32 and 96 get fixed offsets on the hips or chest
                            // and keep the default weight.
                            sensors[i].offset = new Vector3( -0.15f, 0.15f, -0.04f );
                            sensors[i].bone = ssactor.Bone( HumanBodyBones.Hips );
                            break;
                        }
                    case (128):
                        {
                            sensors[i].offset = new Vector3( 0.15f, 0.15f, -0.04f );
                            sensors[i].bone = ssactor.Bone( HumanBodyBones.Hips ); ;
                            break;
                        }
                    case (32):
                        {
                            sensors[i].offset = new Vector3( -0.15f, -0.1f, -0.08f);
                            sensors[i].bone = ssactor.Bone( HumanBodyBones.Chest );
                            break;
                        }
                    case (96):
                        {
                            sensors[i].offset = new Vector3( 0.15f, -0.1f, -0.08f );
                            sensors[i].bone = ssactor.Bone( HumanBodyBones.Chest );
                            break;
                        }
                    default:
                        {
                            int boneIndex = Smartsuit.boneIndexforAddr( sensors[i].addr );
                            sensors[i].bone = ssactor.Bone( (HumanBodyBones)(boneIndex) );
                            if( sensors[i].bone && sensors[i].bone.childCount > 0 )
                            {
                                // The offset is placed halfway along the bone toward its first
                                // child, then pushed back in z by a quarter of the vertical size.
                                // Example: a child at (0, 0.4, 0) gives (0, 0.2, −0.05).
                                sensors[i].offset = sensors[i].bone.GetChild( 0 ).localPosition / 2;
                                sensors[i].offset.z -= Mathf.Abs( sensors[i].offset.y ) / 4f;
                            }
                            // boneIndex indexes the 21-entry mass table and must stay below 21.
                            sensors[i].weightpct = bodymasspct[boneIndex];
                            break;
                        }
                }
                // A bone with a collider anchors its locks to the collider's lowest point instead
                // of the offset.
                Collider col = sensors[i].bone.GetComponentPerformance<Collider>();
                if( col )
                {
                    sensors[i].collider = new Physics.ColliderandPoint();
                    sensors[i].collider.collider = col;
                    sensors[i].collider.UpdateToLowestPoint();
                }



                // Each child of the sensor's bone becomes one contact point.
                sensors[i].contactPoints = new ContactPoint[sensors[i].bone.childCount];
                for( int j = 0; j < sensors[i].contactPoints.Length; j++ )
                {
                    sensors[i].contactPoints[j].transform = sensors[i].bone.GetChild( j );
                }
            }
        }

        /// <summary>
        /// the value of the slowest sensor
        /// </summary>
        float minLocalSpeed;
        /// <summary>
        /// the value of the fastest sensor
        /// </summary>
        float maxLocalSpeed;
        /// <summary>
        /// the value of the averaged sensor speed
        /// </summary>
        float avgLocalSpeed;

        float maxLocalspdvel;
        float maxLocalSmoothSpeed;

        
        /// <summary>
        /// Copied from RawPlayback each LateUpdate. It stretches debug line lifetimes so they last
        /// the same when playback is slowed.
        /// </summary>
        float playbackSpeed = 1;

        /// <summary>
        /// The centre of gravity carried from the previous MagicUpdate. It is the base for the
        /// prediction and the velocity estimate.
        /// </summary>
        Vector3 prevCog;
        Vector3 predictCog;
        /// <summary>
        /// Counts down once per MagicUpdate. While it is above zero, no hip override can fire.
        /// </summary>
        int lockoverridecooldown; 
        public enum MotionState { Static = 0, Accellerating = 1, InMotion = 2, Decellerating = 3 }
        /// <summary>
        /// Vertical motion state machine advanced near the end of MagicUpdate. Acceleration-based
        /// and contact-based locking are blocked while it is Accellerating.
        /// </summary>
        public MotionState jump = MotionState.Static;
        MotionState State;
        Vector4 motionState;
        /// <summary>
        /// The hip position
        /// </summary>
        Vector3 HipPosition;
        Vector3 BodyVelocity;
        Vector3 VelocityDelta;
        Vector3 BodyAcceleration;

        /// <summary>
        /// Number of frames each sensor's velocity correction is held back through its error
        /// buffer. 0 applies corrections immediately.
        /// </summary>
        public int SimulateErrorDelay;

        float MagicSpeed;
        void LateUpdate()
        {
            // A NaN hip, for example from a zero-weight average in MagicUpdate, triggers a full
            // reset before anything else reads it.
            if( float.IsNaN( HipPosition.x ) ) ResetMagic();
            Vector3 cog = ssactor.CenterOfGravity();

            if( !doMove )
            {
                // With movement off, the hip is placed so the centre of gravity sits one unit
                // above the origin.
                Vector3 reletivePosition = ssactor.Bone( HumanBodyBones.Hips ).position - cog;
                HipPosition = Vector3.up + reletivePosition;
                ssactor.Bone( HumanBodyBones.Hips ).position = HipPosition;
            }

            DrawMagic();

            playbackSpeed = RawPlayback.PlaybackSpeedS;
            // Debug rays last one frame of the actor's rate. Example: 60 FPS gives about 0.017 s.
            debugtime = Mathf.Clamp01( 1 / ssactor.FPS );
            
            if( Input.GetKeyDown( KeyCode.C ) )
            {
                ssactor.Calibrate();
            }

            if( Input.GetKeyDown( KeyCode.X ) )
            {
                ssactor.Clear();
            }

            // Leaving the border radius counts as drift, so the solver starts over.
            if(cog.magnitude > border  )
                ResetMagic();
        }

        Vector3 smoothVelocity;
        Vector3 smoothvelvel;


        public override void FrameReceived( ref Frame hub )
        {
            base.FrameReceived( ref hub );
            // An empty frame is ignored so MagicUpdate never runs without sensors.
            if( hub.sensors.Length == 0 )
            {
                Debug.Log( "Hub has no sensors" );
                return;
            }
            // A change in sensor count rebuilds all sensor state to match the new frame.
            if( hub.sensors.Length != sensors.Length )
            {
                Debug.Log( "Resetting sensors because count changed" );
                SetupAddrs();
            }
            previousState = currentState;
            // Loops over currentState, which is assumed to match sensors one-to-one after the
            // count check.
            for( int i = 0; i < currentState.sensors.Length; i++ )
            {

                sensors[i].NewFrame( currentState.sensors[i] );
            }

            // Runs once every sensor has new timing and velocity, because the solve reads all of
            // them together.
            MagicUpdate();

            if( realSensorPositions )
            {
                for( int i = 0; i < currentState.sensors.Length; i++ )
                {
                    Vector3 position = currentState.sensors[i].UnityPosition;
                    Quaternion rot = currentState.sensors[i].UnityQuaternion;

                    Debug.DrawRay( position, rot * Vector3.forward, Color.blue );
                    Debug.DrawRay( position, rot * Vector3.up, Color.green );
                    Debug.DrawRay( position, rot * Vector3.right, Color.red );
                }
            }

            // Holding Z keeps resetting on every frame.
            if( Input.GetKey( KeyCode.Z ) ) ResetMagic();
        }


        /// <summary>
        /// Solves the body's translation for one frame. Each sensor is first integrated and voted
        /// for locking. Then the hip is found as a weighted average of the sensors' implied hips,
        /// checked against a prediction from the last velocity, and the result is fed back as a
        /// velocity target to every sensor.
        /// </summary>
        private void MagicUpdate()
        {
            
            minLocalSpeed = float.MaxValue;
            maxLocalSpeed = 0;
            avgLocalSpeed = 0;
            // Uses the smoothed maximum from the previous frame, because the current maximum is
            // not known until the loop runs.
            bool isLocalSmooth = ThreshLocalSpeed > maxLocalSmoothSpeed;
            Vector3 avg = Vector3.zero;
            Vector3 angularVel = Vector3.zero;

            // Sensor 0's time step is used for the whole body.
            float deltaTime = sensors[0].deltaTime;
            int totalsamples = 0;

            float bodyspeed = BodyVelocity.magnitude;
            // Writes the stored hip back onto the hips bone. The chained assignment leaves
            // HipPosition unchanged.
            HipPosition = ssactor.Bone( HumanBodyBones.Hips).position = HipPosition;

            Vector3 cog = ssactor.CenterOfGravity();
            // Offset from hip to centre of gravity, held fixed for this frame. It converts between
            // hip positions and centre-of-gravity positions below.
            Vector3 cogoffset = cog - HipPosition;
            // Advances the graph one column per 5 ms of data. Example: a 0.02 s frame advances 4
            // columns.
            int SkipLines = Mathf.RoundToInt(deltaTime / 0.005f);
            for( int i = 0; i < SkipLines; i++ )
            {
                graph.advance();
            }
            int totallocked = 0;
            float avgdelta = 0;
            int totaldelta = 0;


            float lowestY = 10000;
            int newlowest = LowestSensor;

            for( int i = 0; i < sensors.Length; i++ )
            {
                byte addr = sensors[i].addr;

                // Contact points must update before Lowestpoint reads them below.
                sensors[i].UpdateContactPoints( cog );

                sensors[i].UpdatePosition();

                Vector3 lowestpoint = sensors[i].Lowestpoint();
                if( lowestpoint.y < lowestY )
                {
                    lowestY = lowestpoint.y;
                    newlowest = i;
                }

                // Hip position this sensor implies: the current hip shifted by how far the
                // sensor's solved position sits from its skeleton attachment. Example: a sensor
                // 0.1 ahead of its bone point implies a hip 0.1 ahead.
                Vector3 sensortobody = HipPosition - sensors[i].BodyPosition() + sensors[i].position;
                if( DisplayTrajectories && Vector3.Distance( sensors[i].oldposition, sensors[i].position ) < 0.1f )
                    Debug.DrawLine( sensors[i].oldposition, sensors[i].position, Color.yellow * 0.5f, 3 );
                Vector3 sensortoprevbody = HipPosition - sensortobody;


                Vector4 contactVelocities = sensors[i].MinMaxContacts();
                if( minLocalSpeed > contactVelocities[0] )
                {
                    minLocalSpeed = contactVelocities[0];
                }
                if( maxLocalSpeed < contactVelocities[1] )
                {
                    maxLocalSpeed = contactVelocities[1];
                }

                // Only sensors whose contacts are on average moving toward the centre of gravity
                // add to the average speed.
                if( contactVelocities[3] > 0 )
                {
                    avgLocalSpeed += contactVelocities[2];
                }

                // Average signed radial change across the contact-tracked addresses 3, 131, 36 and
                // 100.
                if( addr == 3 || addr == 131 || addr == 36 || addr == 100 )
                {
                    avgdelta += contactVelocities[3];
                    totaldelta++;
                }

                
                sensors[i].offsetTohip = sensortobody;

                bool velocityunderthreshold = sensors[i].Speed < _lockthresh;

                // Only indices 3 to 18 can lock, which also keeps the i − 1 and i − 2 lookups
                // below inside the array.
                if( i > 2 && i < 19 )
                {
                    if( addr == 3 || addr == 131 || addr == 36 || addr == 100 )
                    {
                        // Only the previous frame's lowest sensor can lock on a detected ground
                        // strike, and never while the jump state is Accellerating.
                        if( i == LowestSensor && sensors[i].TestMyContacts( BodyVelocity ) && jump != MotionState.Accellerating )
                        {
                            sensors[i].lockPower = lockPower;
                            sensors[i].locked = true;
                            
                        }

                        // Locks when this sensor's acceleration is under 70% of both sensors just
                        // before it in the array. Example: neighbours at 2.0 and 1.5 require less
                        // than 1.05.
                        if( LockingOnAccel && velocityunderthreshold
                           && (sensors[i].Acceleration.magnitude) < sensors[i - 1].Acceleration.magnitude * 0.7f
                           && (sensors[i].Acceleration.magnitude) < sensors[i - 2].Acceleration.magnitude * 0.7f
                           )
                        {
                            sensors[i].lockPower = lockPower;
                            Debug.DrawRay( sensors[i].position, Vector3.left * 0.1f, Color.red );
                            if( doFootLocking && BodyVelocity.y < CogVelocityThresh && jump != MotionState.Accellerating ) sensors[i].locked = true;
                            

                        }

                        // When every contact point moved slowly last frame, each eligible sensor
                        // locks.
                        if( LockingOnStatic && isLocalSmooth )
                        {
                            sensors[i].locked = true;
                            sensors[i].lockPower = lockPower;
                        }

                        // The lowest point is relative to the centre of gravity, so adding last
                        // frame's centre-of-gravity height gives its world height. Below zero
                        // means under the floor.
                        float heightOffGround = lowestpoint.y + prevCog.y;
                        float inclineAngle = Mathf.Acos( Vector3.Dot( BodyVelocity, Vector3.down ) ) * Mathf.Rad2Deg / 90;

                        if( LockingOnGround && heightOffGround < 0 )
                        {
                            Vector3 lockpos = lowestpoint + prevCog;
                            Debug.DrawRay( lockpos, Vector3.down, Color.cyan, debugtime );
                            Debug.DrawRay( lockpos, BodyVelocity, Color.blue, debugtime );
                        }
                        if( LockingOnGround && BodyVelocity.y < 0 && heightOffGround < 0 )
                        {
                            sensors[i].locked = true;
                            // Lock power scales with how deep the point sits below the floor, and
                            // never lowers an existing power. Example: a depth of 0.05 with
                            // lockPower 48 gives 2.4.
                            sensors[i].lockPower = Mathf.Max(sensors[i].lockPower, lockPower * Mathf.Abs(heightOffGround));
                        }
                    }


                }

                if( sensors[i].locked )
                {
                    totallocked++;
                }
                avg += sensortobody;
                totalsamples++;
            }

            // Updated after the loop, so the contact test above used the previous frame's lowest
            // sensor.
            if( newlowest != LowestSensor )
            {
                LowestSensor = newlowest;
                LowestChanged = true;
            }
            else
            {
                LowestChanged = false;
            }

            // Divides by the full sensor count, including sensors that added nothing.
            avgLocalSpeed /= sensors.Length;

            if( totalsamples > 0 )
            {
                avg /= totalsamples;
                angularVel /= totalsamples;

                Vector3 weightedHipSum = Vector3.zero;
                float weightSum = 0;
                
                    for( int i = 0; i < sensors.Length; i++ )
                    {
                        // Weight is lock power scaled down linearly by speed. Example: lockPower
                        // 12 at speed 2 gives 9.6, and speeds of 10 or more give 0.
                        float t = sensors[i].lockPower * Mathf.Clamp01( (10 - sensors[i].Speed) / 10f );
                        if( t > 0 )
                        {
                            weightedHipSum += sensors[i].offsetTohip * t;
                            weightSum += t;
                        }

                    }
                
                // The new hip is the lock-power-weighted average of each sensor's implied hip
                // position. If no sensor has positive weight, weightSum stays 0 and the result is
                // NaN. LateUpdate catches the NaN on its next call and resets.
                HipPosition = weightedHipSum / weightSum;

                MagicSpeed = BodyVelocity.magnitude;
            }
            else
            {
                HipPosition += BodyVelocity * deltaTime;
                BodyVelocity = Vector3.zero;
                MagicSpeed = 0;
            }
            // Holding Space zeroes the body velocity, so the prediction below equals last frame's
            // centre of gravity.
            if( Input.GetKey( KeyCode.Space ) )
            {
                BodyVelocity = Vector3.zero;
            }



            // Predicted centre of gravity if the body kept last frame's velocity.
            predictCog = prevCog + BodyVelocity * deltaTime;
            // Centre of gravity implied by the newly solved hip.
            Vector3 carryPosition = HipPosition + cogoffset;
            

            #region When hip gets teleported, we bough back with a hint of the old body velocity.

            //When our body teleports forwards o velocity ahead, its position will be.
            //Lets lock in the opposite direction relative to the teleportation delta.

            if( DisplayTrajectories )
            Debug.DrawLine( prevCog, carryPosition, Color.cyan, 3f / playbackSpeed );

            Vector3 deltaVelocity = predictCog - prevCog;
            Vector3 backwards = carryPosition - prevCog;
            float anglealignment = Vector3.Dot( deltaVelocity.normalized, backwards.normalized );
            float alignmentThreshold = 0.705f;//45 degrees in each direction
            bool keepInBoundLocks = !Input.GetKey(KeyCode.L);

            bool hipOverride = false;
            float predictedStep = deltaVelocity.magnitude;
            float actualStep = backwards.magnitude;
            // Relative step mismatch. Example: a predicted step of 0.02 and an actual step of
            // 0.035 give |1.75 − 1| = 0.75, above the default 0.5.
            float velAlignment = Mathf.Abs(1 / predictedStep * actualStep - 1);
            // An override needs the cooldown to have expired and at least one lock, because a
            // lock-driven solve is what can jerk the hip.
            if( lockoverridecooldown <= 0 && totallocked > 0 )
            {
                if( velAlignment > VelocityPctMaxChange || anglealignment < alignmentThreshold )
                {
                    // Overrides only apply when the smoothed body speed exceeds 0.25, so a body at
                    // rest is never pushed along the prediction.
                    if( smoothVelocity.magnitude > 0.25f )
                    {
                        Debug.DrawLine( predictCog, carryPosition, Color.red, 3f / playbackSpeed );
                        // The hip jumps to the predicted centre of gravity. The locks are then
                        // kept as overrides rather than cancelled, because hipOverride is set and
                        // keepInBoundLocks is cleared.
                        carryPosition = predictCog;
                        HipPosition = predictCog - cogoffset;

                        keepInBoundLocks = false;
                        hipOverride = true;
                        lockoverridecooldown = lockOverrideCooldown;
                    }
                }
            }

            if( lockoverridecooldown > 0 )
            {
                lockoverridecooldown--;
            }
            #endregion

            // Body velocity from the final centre of gravity, measured against last frame's
            // carried one.
            Vector3 bodyvelocity = (HipPosition + cogoffset - prevCog) / deltaTime;

            prevCog = carryPosition;

            // When doSpring is on, this placement is overwritten by the spring at the end of the
            // method.
            if( doMove )
            {
                ssactor.Bone( HumanBodyBones.Hips ).position = HipPosition;
            }
            
            // Smoothed with a 0.02 s smoothing time and a speed cap of 25, using the sensor time
            // step.
            smoothVelocity = Vector3.SmoothDamp( smoothVelocity, bodyvelocity, ref smoothvelvel, 0.02f, 25, deltaTime );
            // Both deltas must be computed before BodyVelocity is overwritten, because they read
            // last frame's value. BodyAcceleration is old minus new.
            VelocityDelta = smoothVelocity - BodyVelocity;
            BodyAcceleration = BodyVelocity - bodyvelocity;
            BodyVelocity = bodyvelocity;
            

            Vector3 maxUpward = Vector3.zero;
            int numOfLocked = 0;
            float minsensory = 100000;
            for( int i = 0; i < sensors.Length; i++ )
            {
                // Velocity of the solved position since the previous frame. TargetVelocity pulls
                // the sensor's velocity toward it before position is pulled back to the skeleton.
                Vector3 offsetvelocity = (sensors[i].position - sensors[i].previousPosition) / sensors[i].deltaTime;
                
                

                sensors[i].TargetVelocity( offsetvelocity, errorCorrection);
                sensors[i].previousPosition = sensors[i].position;
                // Runs after previousPosition is stored, so the next frame's displacement is
                // measured from the position before this pull.
                sensors[i].ResetPosition( resetPosition);


                if(sensors[i].locked)
                {
                    if(minsensory > sensors[i].position.y)
                    {
                        minsensory = sensors[i].position.y;
                    }
                    numOfLocked++;
                }
                
            }

            if( numOfLocked > 0 )
            {
                // Locks more than 0.1 above the lowest locked sensor are dropped. Example: with
                // the lowest at 0.02, any lock above 0.12 goes.
                float lowestCheck = minsensory + 0.1f;
                for( int i = 0; i < sensors.Length; i++ )
                {
                    if( sensors[i].locked )
                    {
                        // When keepInBoundLocks is false, every locked sensor is treated as out of
                        // bounds. Holding L or a hip override on this frame causes this.
                        if( lowestCheck < sensors[i].position.y || !keepInBoundLocks )
                        {
                            if( hipOverride )
                            {
                                sensors[i].LockOverride = 5;
                            }
                            else
                            {
                                sensors[i].CancelLock();
                            }
                            // Keeps the count to the locks that remain, which the jump state below
                            // reads.
                            numOfLocked--;
                        }
                    }
                }
            }
            // Static goes to Accellerating when rising faster than 0.9 with no locks.
            // Accellerating goes to InMotion when vertical speed is within ±0.1, and InMotion goes
            // to Decellerating when falling faster than 0.1. Decellerating returns to Static when
            // no longer falling or any lock remains. The else-if chain allows one transition per
            // frame.
            if( jump == MotionState.InMotion && BodyVelocity.y < -0.1f )
            {
                jump = MotionState.Decellerating;
            }

            else if( jump == MotionState.Accellerating && BodyVelocity.y < 0.1f && BodyVelocity.y > -0.1f )
            {
                jump = MotionState.InMotion;
            }
            else if( jump == MotionState.Decellerating )
            {
                if( BodyVelocity.y > -0.1f || numOfLocked > 0 )
                {
                    jump = MotionState.Static;
                }
            }
            else if( jump == MotionState.Static && BodyVelocity.y > 0.9f && numOfLocked == 0 )
            {
                jump = MotionState.Accellerating;
            }

            // Eases the maximum contact speed with a 0.1 s smoothing time and a change rate capped
            // at 1 per second. Next frame's static-lock test reads it.
            maxLocalSmoothSpeed = Mathf.SmoothDamp( maxLocalSmoothSpeed, maxLocalSpeed, ref maxLocalspdvel, 0.1f, 1f, deltaTime );//prevents outbursts.

            #region Lock Removal
            // Runs after the solve, so locks set this frame still affected this frame's hip and
            // prediction checks.
            if( !doFootLocking )
            {
                for( int i = 0; i < sensors.Length; i++ )
                {
                    sensors[i].CancelLock();
                }
            }
            #endregion

            if( doSpring )
            {
                Vector3 oldpos = springPosition.getPosition();
                Vector3 newpos = springPosition.MoveTowards( deltaTime, carryPosition);

                Vector3 newvel = springPosition.getVelocity();
                if( DisplayTrajectories )
                Debug.DrawLine( oldpos,newpos, Color.blue, 3 / playbackSpeed );
                // The spring output is a centre of gravity, so cogoffset is removed to place the
                // hip.
                ssactor.Bone( HumanBodyBones.Hips ).position = newpos - cogoffset;
            }
        }

        public bool realSensorPositions;
        /// <summary>
        /// Draws per-sensor debug rays and arcs from the current state without changing it. The
        /// only exception is the transparency mask, which is set from each sensor's locked flag.
        /// </summary>
        private void DrawMagic()
        {
            Vector3 cog = ssactor.CenterOfGravity();
            for( int i = 0; i < sensors.Length; i++ )
            {
                Vector3 position = sensors[i].position;
                float lockPower = sensors[i].lockPower;
                Quaternion rot = sensors[i].Rotation;
                Vector3 vel = sensors[i].Velocity;
                Vector3 acc = sensors[i].Acceleration;
                Vector3 angular = sensors[i].AngularVelocity;
                
                if( sensors[i].locked && sensors[i].collider.collider )
                {
                    Debug.DrawLine( sensors[i].collider.worldPoint, sensors[i].lockposition, Color.yellow );
                }

                if( transparency )
                {
                    int boneindex = Smartsuit.boneIndexforAddr( sensors[i].addr );
                    // Marks the bone as locked for the transparency display, indexed by the bone
                    // index derived from the address.
                    transparency.magneticMask[boneindex] = sensors[i].locked;
                }

                if( DispalyLocals )
                    if( sensors[i].addr == 3 || sensors[i].addr == 131 || sensors[i].addr == 36 || sensors[i].addr == 100 )
                        sensors[i].DrawContactPoints();

                if( DisplayVelocities )
                    Debug.DrawRay( position, vel, Color.Lerp( Color.grey, Color.magenta, lockPower / 100 ) );


                if( DisplayAngular )
                    
                {
                    Draw.Arc(position, Vector3.right, (rot * -Vector3.up), 0.08f, angular.x, Color.red, 12);
                    Draw.Arc(position, Vector3.up, (rot * (Vector3.back)), 0.08f, angular.y, Color.green, 12);
                    Draw.Arc(position, Vector3.forward, (rot * -Vector3.up), 0.08f, angular.z, Color.cyan, 12);
                }

                if( DisplayAccelerations )
                    Debug.DrawRay( position, acc, Colors.AlphaChange( Color.yellow, 0.8f ));
                if( sensors[i].locked )
                {
                    Debug.DrawRay( position, Vector3.right * 0.1f, Color.red );
                }
                if( sensors[i].LockOverride > 0 )
                {
                    Debug.DrawRay( position, Vector3.right * -0.1f, Color.green );
                }

                if( DisplaySensors )
                {
                    Debug.DrawRay( position, rot * Vector3.forward * 0.15f, Color.cyan );
                    Debug.DrawRay( position, rot * Vector3.up * 0.15f, Color.green );
                }
            }

            if( transparency )
            {
                transparency.Refresh();
            }

            if( DisplayVelocities )
            {
                Debug.DrawRay( cog, BodyVelocity, Color.magenta );
                Debug.DrawRay( cog, smoothVelocity, Color.yellow );
                Debug.DrawRay( cog, BodyAcceleration, Color.green );
                if( doSpring )
                {
                    Debug.DrawRay( springPosition.getPosition(), springPosition.getVelocity().normalized, Color.black );
                }
            }
        }

        /// <summary>
        /// Puts the hips at one unit up and resets every sensor onto its bone. Body velocities and
        /// the jump state are cleared and the spring is moved to the new hip.
        /// </summary>
        void ResetMagic()
        {
            Debug.LogWarning( "Magic Reset" );
            ssactor.Bone( HumanBodyBones.Hips ).position = Vector3.up;
            for( int i = 0; i < sensors.Length; i++ )
            {
                byte addr = sensors[i].addr;
                sensors[i].Reset();
                // Addresses 131 and 3 start locked, which anchors the first frames after a reset.
                sensors[i].locked = (addr == 131 || addr == 3);
            }
            HipPosition = ssactor.CenterOfGravity();
            BodyVelocity = Vector3.zero;
            smoothVelocity = Vector3.zero;
            smoothvelvel = Vector3.zero;
            jump = MotionState.Static;
            springPosition.Teleport( HipPosition, true );
            // Blocks hip overrides for 30 solve frames while the body settles.
            lockoverridecooldown = 30;
        }

        public void Calibrate()
        {
        }

        /// <summary>
        /// Draws a button that resets the solve and the sensor graph at a fixed screen position.
        /// </summary>
        void OnGUI()
        {
            GUILayout.BeginArea( new Rect( Screen.width / 2 - 200, 0, 200, 100 ) );
            if( GUILayout.Button( "0 Position" ) )
            {
                ResetMagic();
            }
            GUILayout.EndArea();
            graph.drawGUI( new Rect( 150, 0, 256, 256 ) );
        }
    }
}
