/*
 * Turns per-sensor inertial readings into a body (hip) position and leg pose for a humanoid actor.
 * Init must run first: it binds the actor, allocates one RichSensor per BodyAddress, calls Reset
 * to place every sensor at its bone, lock the feet and build the link graph, and then creates the
 * address-to-index map. Each Update then advances time and runs every sensor's NewFrame, which
 * rotates and integrates acceleration. It averages the foot sensors' hip estimates into
 * BodyPosition and refreshes each sensor from the posed bones. Finally it damps sensors against
 * linked neighbours, ranks feet against the landing zone and repositions contact points.
 * resetCooldown, the address map and the sensor position cache are shared by most steps.
 */
using System;
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;


namespace Jalvorix.Smartsuit
{
	using Studio.Filters;

	/// <summary>
	/// A value type: assigning or passing it copies every scalar field, but the arrays (Sensors,
	/// Contacts, maps, caches) stay shared, so callers must update it through a field or ref, and
	/// use Copy for an independent sensor array.
	/// </summary>
	[Serializable]
	public struct SensorBodyModel
	{
		/// <summary>
		/// An address packs a branch in multiples of 32 and a link number in the low five bits,
		/// e.g. LeftShin 2 is branch 0 link 2 and RightArm 98 is branch 3 link 2. Size is the count
		/// of listed sensors (4+5+1+5+4 = 19), not an address, and the Spine_Index entries alias
		/// the chest values.
		/// </summary>
		public enum BodyAddress
		{
			LeftHip		=  0,
			LeftThigh,
			LeftShin,
			LeftFoot,

			LeftChest	= 32,
			LeftShoulder,
			LeftArm,
			LeftForeArm,
			LeftHand,
			
			Head = 64,

			RightChest = 96,
			RightShoulder,
			RightArm,
			RightForeArm,
			RightHand,

			RightHip	= 128,
			RightThigh,
			RightShin,
			RightFoot,

			/// <summary>
			/// Size sets the length of Sensors in Init, so changing the body layout means changing
			/// this count too.
			/// </summary>
			Size = 19,
			Spine_Index_3 = LeftChest, Spine_Index_7 = RightChest
		}

		/// <summary>
		/// Unity cord representation
		/// </summary>
		public Quaternion		World;

		/// <summary>
		/// Frame timestamps; UpdateTime keeps the last two to derive _deltaTime.
		/// </summary>
		private float				_currentTime;
		private float				_previousTime;

		/// <summary>
		/// Actor and Kinematic are read through this, so every method that touches bones needs Init
		/// to have set it.
		/// </summary>
		private FilteredActor       _filteredActor;

		public Vector3 BodyVelocity;
		public Vector3 BodyPosition;
		public Vector3 BodyAcceleration;

		public Vector3 CenterOfGravity;
		/// <summary>
		/// Number of locked foot sensors counted in the most recent Update; lock tests read it
		/// through the body copy.
		/// </summary>
		public int CurrentLocks;
		
		private Vector3 _previousVelocity;
		private Vector3 _nextFreeVelocity;
		private Vector3 _lowestVelocityLockable;
		/// <summary>
		/// The next four are indices into Sensors; SensorStatistics and UpdateSensors write them
		/// and lock tests compare them with a sensor's own index.
		/// </summary>
		public int SlowestLockable;
		public int LowestSensor;
		public int NearestToSupport;
		public int ForwardLockable;
		
		private float _flyingTime;
		/// <summary>
		/// Floor height written by Lift and zeroed by Reset; GetLeveledPosition subtracts it and
		/// AdaptSensorsToModelPosition passes it to every sensor's StepLift.
		/// </summary>
		private float _commonLevel;
		private float _reLevelVelocity;
		private float _frameLift;
		public Vector3  LandingZone;
		public Vector3  SupportedZone;
		public Vector4 LandingSpace;
		public bool ReleaseLocks;
		
		/// <summary>
		/// Per-update counters: InitValues zeroes both, SensorsWeightSum counts weighted sensors
		/// and those running on the model, and DetermineNewBodyPosition compares the two.
		/// </summary>
		private int _isUsingModel;
		private int _hasPriority;
		
		private float _deltaTime;

		/// <summary>
		/// Ramps up by _deltaTime per LinkDampSensors call, capped at 1, while a tracker is
		/// attached, and is forced to 0 otherwise; it scales the tracker pull and UpdateTracker's
		/// blend.
		/// </summary>
		private float VP_weight;
		public Vector3 trackerError;

		/// <summary>
		/// Static, so the sensor picked in OnGUI is shared by every body model; Draw uses it to
		/// highlight one sensor.
		/// </summary>
		public static int Cursorselect;

		public BodyModelParam Param;

		/// <summary>
		/// Standard gravity in m/s²; sensor accelerations are held in g units and multiplied by
		/// this before integration.
		/// </summary>
		private const float G = 9.80665f;
		
		private Studio.SmartsuitStudioActor Actor => _filteredActor.Actor;
		
		/// <summary>
		/// Indexed by the bone index from Smartsuit.boneIndexforAddr, not by sensor address or
		/// array slot; SensorWeight returns 0 past its end.
		/// </summary>
		private static readonly float[] BodyWeight = {
			5, 8, 8, 9, 9, 10, 10, 0, 5, 0, 0.5f, 3, 3, 3, 3, 2, 2, 1, 1, 0, 0
		};

		/// <summary>
		/// Per-sensor state kept inside Sensors; its methods mutate the array element only when
		/// called as Sensors[i].Method().
		/// </summary>
		[Serializable]
		public struct RichSensor
		{
			public byte     Addr;
			/// <summary>
			/// Example: Addr 35 gives Link 3 and Branch (35-3)/32 = 1.
			/// </summary>
			public int      Link { get { return Addr%32;}}
			public int      Branch { get { return (Addr-Link)/32;}}

			public HumanBodyBones humanBodyBone;
			
			/// <summary>
			/// Cleared by every NewFrame and filled with comma-separated tags by the lock
			/// decisions; OnGUI shows it with the other public fields.
			/// </summary>
			public string   events;
			public enum State
			{
				Unknown,
				Flat,
				Lifting,
				Swing,
				SwingBack,
				FrontDown,
				LeftDown,
				RightDown
			}

			public State state;
			public int   inState;
			public bool  locked;
			public bool  floored;
			public bool  usingModel;
			/// <summary>
			/// x scales the horizontal axes and y the vertical axis when hip estimates are averaged
			/// in SensorsWeightSum; NewFrame rebuilds it each frame.
			/// </summary>
			public Vector2 weight;
			public bool  overflowing;
			private bool endOverflow;
			public Vector3 modelVelocity;
			public Vector3 modelAcceleration;
			public Vector3 Velocity;
			public float   speed;
			public float   level;
			public int     slowpoints;
			public float   distanceToLanding;

			public Vector3 Position;
			public Vector3 NextPosition;
			public Vector3 UnAlignedPosition;
			public Vector3 BoneOffset;
			public Vector3 hipOffset;

			public Vector3 gyro;
			public Vector3 acceleration;
			private Vector3 magnetometer;
			
			public Quaternion   UnityQuaternion;

			public Quaternion   RotationVelocity;
			public Quaternion   RotationAcceleration;

			/// <summary>
			/// Counts frames of agreement between model and measured motion; newFrameUpdateTrust
			/// clears usingModel once it reaches 10.
			/// </summary>
			public int trustpoints;

			public Vector3  BonePosition { get { return UnAlignedPosition + BoneOffset;}}

			private Vector3 boneSpaceMainAxis;

			public float    Flatness;
			public float	FlatDelta;

			/// <summary>
			/// Both cooldowns count down in UpdateModelVelocity (lock at 10×dt, unlock at 5×dt,
			/// clamped to 0..1), and Lock and TestForLocking wait for exactly 0; from 1.0 at dt
			/// 0.01 that takes 10 and 20 frames.
			/// </summary>
			private float   ImpactCooled, ImpactOnLocked;
			public float lockCooldown, UnlockCooldown;

			public Vector3  localCollisionPoint;
			public Vector3  worldCollisionPoint;

			public Vector3  targetWorldCollisionPoint;

			public Vector3  BodyPosition;
			public Vector3  BodyVelocity, BodyAcceleration;

			public Vector3  monkeyPosition;
			private bool monkeysliding;

			public Vector3  GyroAccel;
			public Vector3  DeltaSmoothed;
			public float    gyro_accel_delta;
			public MonkeyData  MonkeyModel;
			private float	deltaTime;

			/// <summary>
			/// Fed the world acceleration each frame; its probability drives _probabilityPoints,
			/// which doubles the sensor weight after more than 10 consecutive hits.
			/// </summary>
			public ProbabilityFunction probabilityFunction;
			public int        _probabilityPoints;

			/// <summary>
			/// Only the two foot sensors take part in locking.
			/// </summary>
			public bool Lockable => IsFoot;

			private int modelControlCount;
			
			#region Naming

			public BodyAddress bodyAdress => (BodyAddress)Addr;

			public bool IsShoulder => (
				bodyAdress == BodyAddress.RightShoulder) ||
			  (bodyAdress == BodyAddress.LeftShoulder);

			public bool IsArm => (
				(bodyAdress == BodyAddress.RightArm) ||
				(bodyAdress == BodyAddress.LeftArm)  ||
				(bodyAdress == BodyAddress.RightForeArm) ||
				(bodyAdress == BodyAddress.LeftForeArm));

			public bool IsHand => (
				(bodyAdress == BodyAddress.RightHand) ||
				(bodyAdress == BodyAddress.LeftHand)
				);

			public bool IsHead  => (bodyAdress == BodyAddress.Head);

			public bool IsChest => (bodyAdress == BodyAddress.RightChest) || (bodyAdress == BodyAddress.LeftChest);

			public bool IsHip   => (bodyAdress == BodyAddress.RightHip) || (bodyAdress == BodyAddress.LeftHip);

			public bool IsTorso => IsHip || IsChest || IsShoulder;

			public bool IsLeg => (
			bodyAdress == BodyAddress.RightThigh) ||
			(bodyAdress == BodyAddress.RightShin) ||
			  (bodyAdress == BodyAddress.LeftThigh) ||
			  (bodyAdress == BodyAddress.LeftShin);

			public bool IsFoot => (
				(bodyAdress == BodyAddress.RightFoot) ||
			  (bodyAdress == BodyAddress.LeftFoot)
			);
			
			public bool IsLowerBody => (IsHip || IsLeg || IsFoot);

			public bool IsUpperBody => (IsChest || IsShoulder || IsArm || IsHand);
			
			#endregion

			/// <summary>
			/// Clears orientation and motion; Stop also reseats the collision point and returns the
			/// state to Unknown.
			/// </summary>
			public void Init()
			{
				level       = 0;
				UnityQuaternion      = Quaternion.identity;
				RotationAcceleration = Quaternion.identity;
				RotationVelocity     = Quaternion.identity;
				Stop();
			}

			/// <summary>
			/// modelAcceleration is set to down and trustpoints to -50; while locked and not
			/// overflowing, trust then rises by 1 per frame and needs 60 frames to reach 10, unless
			/// a +10 match or a reset to 0 comes first. MonkeySlide(1) snaps the collision point to
			/// the sensor's contact offset.
			/// </summary>
			public void Stop()
			{
				modelVelocity     = Vector3.zero;
				modelAcceleration = Vector3.down;
				trustpoints = -50;

				Velocity     = Vector3.zero;
				acceleration = Vector3.zero;

				BodyVelocity     = Vector3.zero;
				BodyAcceleration = Vector3.zero;

				MonkeySlide(1.0f);
				monkeydrop = 0;
				state      = State.Unknown;
			}

			private void SetDeltaTime(float deltaTime)
			{
				this.deltaTime = deltaTime;
			}
			
			/// <summary>
			/// Derives orientation, rotation rates and world acceleration, and updates the
			/// probability count.
			/// </summary>
			private void newFrameUpdateAcceleration(Quaternion world, Vector3 input_accel, Quaternion quat)
			{
				var prevQuat      = UnityQuaternion;
				// The NED quaternion is converted to Unity axes and then placed in the calibrated
				// world frame.
				UnityQuaternion = world * ReferenceSpace.NED2Unity(quat);

				var rotationDelta = Quaternion.Inverse(prevQuat) * UnityQuaternion;

				// RotationVelocity is the rotation over one frame and RotationAcceleration the
				// change in that rotation; AccelerationInPoint reads the latter.
				RotationAcceleration = Quaternion.Inverse(RotationVelocity) * rotationDelta;
				RotationVelocity = rotationDelta;
				
				const float g = 1.01f;

				// The raw acceleration is rotated by the sensor quaternion, converted to Unity
				// axes and into world, and then has a constant 1.01 (in the reading's g units)
				// removed downward.
				acceleration = world * ReferenceSpace.NED2Unity(quat * input_accel) + Vector3.down * g;

				probabilityFunction.Update(acceleration);

				bool isFoot = humanBodyBone == HumanBodyBones.LeftFoot || humanBodyBone == HumanBodyBones.RightFoot;
				
				var prob = probabilityFunction.probability;
				// Feet need probability above 0.911 and other sensors above 0.9995; one miss
				// zeroes the count.
				if ((isFoot && (prob > 0.911f)) || ((!isFoot) && (prob > 0.9995f)))
				{
					_probabilityPoints++;
				}
				else
				{
					_probabilityPoints = 0;
				}
			}


			/// <summary>
			/// Decides whether a sensor is driven by its own integration or by the bone model.
			/// </summary>
			private void newFrameUpdateTrust()
			{
				// An overflow switches to the model and restarts trust; this frame then falls into
				// the reset branch below.
				if (overflowing && !usingModel)
				{
					usingModel = true;
					trustpoints = 0;
				}
				
				
				if (!overflowing && locked)
				{
					trustpoints++;
				}
				else if (!overflowing && Vector3.Distance(modelAcceleration, acceleration) < 0.5f)
				{
					trustpoints+=10;
				}
				else
				{
					trustpoints = 0;
				}
				
				// A single frame whose model and measured accelerations are within 0.5 adds 10, so
				// usingModel clears at once from zero trust.
				if (usingModel && trustpoints >= 10)
				{
					usingModel = false;
				}
				
			}

			private void newFrameUpdateGyro(Vector3 newGyro, float gyrolimit)
			{
				gyro = newGyro;
			}

			/// <summary>
			/// Called once per frame, before UpdateSelfBody and UpdateModelVelocity, which use the
			/// deltaTime and positions set here.
			/// </summary>
			public void NewFrame(MCU sensor, float deltaTime, Quaternion World)
			{
				SetDeltaTime(deltaTime);

				byte addr = sensor.addr;
				Addr = addr;
				
				events = "";
				monkeysliding = false;
				
				#region State Update
				
				overflowing = sensor.AccelOverflow;
				// Captured before newFrameUpdateAcceleration overwrites acceleration, because the
				// trapezoid step needs both samples.
				var prevAccel = acceleration;
				
				newFrameUpdateAcceleration(World, sensor.acceleration, sensor.quaternion);
				newFrameUpdateTrust();
				newFrameUpdateGyro(sensor.gyro, 1.5f);

				// Address-based weight, doubled when the probability count exceeds 10.
				weight = Vector2.one * SensorWeight(addr);
				if (_probabilityPoints > 10)
				{
					weight *= 2;
				}
				
				#endregion

			#region Position-Inertial
			// Trapezoid integration in m/s²: with both samples (0,1,0) g and dt 0.01, velocity
			// gains 9.80665×2×0.01/2 ≈ 0.098 m/s upward.
			Vector3 acc0= acceleration * G, acc1 = prevAccel * G;
			Vector3 prevVelocity = Velocity;
			Velocity = Velocity + (acc0 + acc1) * deltaTime / 2.0f;
			// NextPosition starts from the model-aligned Position, while UnAlignedPosition keeps
			// accumulating its own integrated track.
			NextPosition = Position +  1 * (Velocity + prevVelocity) * deltaTime / 2.0f + (acc0 + acc1) * deltaTime * deltaTime / 2.0f;
			UnAlignedPosition +=  1 * (Velocity + prevVelocity) * deltaTime / 2.0f  + (acc0 + acc1) * deltaTime * deltaTime / 2.0f;
			#endregion

				if (state == State.Unknown)
				{
					// Feet start Flat and every other sensor starts Swing. This happens only while
					// the state is still Unknown.
					if (addr == (int)BodyAddress.LeftFoot || addr == (int)BodyAddress.RightFoot)
					{
						state = State.Flat;
					}
					else
					{
						state = State.Swing;
					}
				}
			}


			/// <summary>
			/// Forced calls set the lock and start the matching cooldown (default 1.0). Unforced
			/// calls lock only when UnlockCooldown is exactly 0 and unlock only when lockCooldown
			/// is 0, otherwise they do nothing.
			/// </summary>
			public void Lock(bool setlock, bool force = true, float cooldownvalue = 1.0f)
			{
				if (force)
				{
					locked = setlock;
					
					if (setlock)
					{					
						lockCooldown   = cooldownvalue;
					}
					else
					{
						UnlockCooldown = cooldownvalue;
					}
				}
				else
				{
					// Unforced path: the opposite cooldown has to run out first, which keeps a
					// lock from flipping straight back.
					if (setlock && UnlockCooldown == 0.0f)
					{
						lockCooldown = cooldownvalue;
						locked = true;
					}
					else
						if (!setlock && lockCooldown == 0)
						{
							UnlockCooldown = cooldownvalue;
							locked = false;
						}
				}
			}

			/// <summary>
			/// Body is a copy, so it is only read. i is this sensor's index, to compare with the
			/// body's chosen indices. When locked, unlock tests run in order and the first match
			/// unlocks, tags events and returns. When unlocked with no unlock cooldown, two
			/// independent lock chains run, and both may fire.
			/// </summary>
			public void TestForLocking(SensorBodyModel Body, int i)
			{
				if (!Lockable) { return;}
				
				// distanceToLanding comes from SensorStatistics, so this uses the previous
				// statistics pass.
				bool near = distanceToLanding < 0.25f;

				if (locked)
				{
					// Horizontal part only, used below to tell a foot moving along the ground.
					var localVelocity = Velocity;
					localVelocity.y = 0.0f;

					// ReleaseLocks overrides every other rule.
					if (Body.ReleaseLocks)
					{
						Lock(false, true);
						events += "globalunlock,";
						return;
					}

					// Unlocks when the sensor's own body estimate rises faster than 0.25 m/s while
					// decelerating sharply downward and the whole body is also accelerating down.
					if ((lockCooldown == 0.0f
						&& BodyVelocity.y > 0.25f
						&& BodyVelocity.magnitude > 1.0f
						&& BodyAcceleration.y < -2.0f
						&& Body.BodyAcceleration.y < 0.0f))
					{
						Lock(false, true);
						events += "bodyvelocitydrop,";
						return;
					}
					else
						if (Velocity.y > 2.0f && overflowing)
						{
							Lock(false, true);
							events += "overflowunlock1,";
							return;
						}
						else
							if (lockCooldown == 0.0f
								&& ImpactCooled > 0f
								&&  Velocity.y > 0.2f
								&& overflowing)
							{
								Lock(false, true);
								events += "overflowunlock2,";
								return;
							}
							else
							if (Body.CurrentLocks > 1
								&& speed > 0.25f
								&& lockCooldown == 0.0f
								&& BodyAcceleration.y < 0
								&& Velocity.y < 1)
							{
								// && binds tighter than ||: unlock if almost still and not the
								// nearest-to-support foot, or moving horizontally over 0.4 and not
								// the forward foot.
								if (Velocity.magnitude <= 0.4f && Body.NearestToSupport != i || (localVelocity.magnitude > 0.4f && Body.ForwardLockable != i))
								{
									Lock(false, true);
									events += "scndUnlock,";
									return;
								}
							}

					// monkeyError is scaled by 100 in Monkey, so 4.0 here means the locked contact
					// has drifted 4 cm from the measured position.
					if (monkeyError.magnitude > 4.0f && lockCooldown == 0 && speed > 0.5f)
					{
						Lock(false, true);
						events += "spring3unlock,";
						return;
					}
					else
						if ((ImpactOnLocked == 1.0f)
							&& modelVelocity.magnitude > 0.1f
							&& lockCooldown == 0f

						&& Body.BodyVelocity.y > 0)
						{
							Lock(false, true);
							events += "unlockedimpact";
							return;
						}
						else
							if (lockCooldown == 0.0f && BodyAcceleration.magnitude > 40f && Velocity.magnitude > 1)
							{
								Lock(false, true);
								events += "bodyaccel, ";
								return;
							}
				}
				else
					if (!locked && UnlockCooldown == 0)
					{
						// all sensors except the locking balls behave the same here.
						
						bool same = (worldCollisionPoint.y - targetWorldCollisionPoint.y) < 0.1f;
						
						// same allows at most 0.1 of height above the target level; any amount
						// below passes. Taken together, the grouped terms require a body with no
						// locks and a sensor slower than 0.4 m/s with an impact recorded.
						if (
							((Body.CurrentLocks == 0 && Body.SlowestLockable == i) || (Body.CurrentLocks > 0))
							&& (ImpactCooled > 0.0f && Velocity.magnitude < 0.4f && UnlockCooldown == 0 && Body.CurrentLocks == 0)
							&& Velocity.y < 0.5f
							&& near
							&& same)
						{
							Lock(true, true);
							events += "lockA,";
						}
						else
							if ((Body.CurrentLocks == 0 && slowpoints >= 5)
							    && same
								){
								// A slow lock gets a short 0.1 cooldown and drops the integrated
								// velocity, so the foot starts still.
								Lock(true, true);
								events += "slowLockB,";
								lockCooldown = 0.1f;
								Velocity = Vector3.zero;
							}
							else
								if (speed < 0.25f
								    && gyro.magnitude < 0.5f
								    && near
								    && same
								    && BodyAcceleration.magnitude < 1.0f)
								{
									Lock(true, true);
									events += "noMotion,";
									// Lock just set the cooldown to 1.0, so this leaves 0.1.
									lockCooldown*=0.1f;
								}

						// Second chain, checked even if the first one locked; a repeated
						// Lock(true, true) restarts the cooldown at 1.0.
						if (
							((ImpactCooled > 0.0f || speed < 0.5f)
							&& Body.SlowestLockable == i)
							&& near
							&& slowpoints >= 6
							&& same
							&& monkeyError.magnitude < 0.666f)
						{
							Lock(true,true);
							// The tag records the drift in centimetres with two decimals.
							events += "secndlock "+monkeyError.magnitude.ToString("0.00")+",";
						}
						else
							if (Position.y < level - 0.8f
								&& Body.SlowestLockable == i)
							{
								Lock(true, true);
								events += "floorLockC,";
							}
							else
								if (Body.NearestToSupport == i
								&& Velocity.magnitude > 0.5f 
								&& UnlockCooldown == 0.0f 
								&& distanceToLanding < 0.1f
								&& same
								&& speed < 0.5f
								&& Velocity.magnitude < 1.0f
								&& Velocity.y < 0.2f)
								{
									// Lets the nearest-to-support foot take over while still
									// moving slightly, if it is almost on the landing point.
									Lock(true,true);
									events  += "takesupport,";
								}
								else
									if (Body.CurrentLocks == 0
										&& overflowing
										&& Velocity.y < 0 
										&& speed < 1f
										&& Velocity.y < 0
										&& gyro.magnitude < 2.0f)
									{
										Lock(true, true);
										events += "overflowdroplock";
									}
					}
			}

			/// <summary>
			/// Derives this sensor's own guess of the body: hip position from NextPosition minus
			/// its hip offset plus cogOffset, then velocity by differencing. deltaTime must be
			/// positive. The acceleration is divided by sqrt(deltaTime): with dt 0.01 a velocity
			/// change of 0.1 gives 1.0.
			/// </summary>
			public void UpdateSelfBody(Vector3 cogOffset)
			{
				Vector3 prevPosition = BodyPosition;
				BodyPosition = NextPosition - hipOffset + cogOffset;
				Vector3 bV = (BodyPosition - prevPosition) / deltaTime;

				BodyAcceleration = (bV - BodyVelocity) / Mathf.Sqrt(deltaTime);
				BodyVelocity = bV;

			}

			/// <summary>
			/// position is the sensor point on the posed skeleton. Velocity and acceleration are
			/// differenced against the previous Position, which is why Position is written last.
			/// </summary>
			public void UpdateModelVelocity(Vector3 position, bool force, bool somelocks)
			{
				var d = Vector3.Distance(position, Position);
				var v = (position - Position) / deltaTime;
				
				
				// The same sqrt(deltaTime) scaling as UpdateSelfBody; modelControlCount counts
				// consecutive frames below 0.5.
				modelAcceleration = (v - modelVelocity) / Mathf.Sqrt(deltaTime);
				modelVelocity = v;

				if (modelAcceleration.magnitude < 0.5f)
				{
					modelControlCount++;
				}
				else
				{
					modelControlCount = 0;
				}

				// A forced update eases a locked foot's collision point toward the model at a rate
				// of 5×dt per frame.
				if (force)
				{
					if (locked)
					{
						MonkeySlide(deltaTime*5.0f);
					}
				}

				// The slower of model and integrated speed; each frame under 0.5 adds a slowpoint,
				// and any faster frame resets the count.
				var newspeed = Mathf.Min(modelVelocity.magnitude, Velocity.magnitude);
				if ((newspeed < speed && newspeed < 0.5f) || newspeed < 0.5f)
				{
					slowpoints++;
				}
				else
				{
					slowpoints = 0;
				}

				speed = newspeed;

				// Cooldowns count down here, so locks can only change again after this has run for
				// enough frames.
				lockCooldown   = Mathf.Clamp01(lockCooldown - deltaTime * 10.0f);
				UnlockCooldown = Mathf.Clamp01(UnlockCooldown - deltaTime * 5.0f);
				
				Position = position;
			}

			/// <summary>
			/// Vertical speed of the collision point while locked; it is seeded when unlocked and
			/// reduced by gravity each frame.
			/// </summary>
			private float monkeydrop;
			public Vector3 monkeyError;
			/// <summary>
			/// Tracks the world point where this sensor's lowest collider point touches.
			/// currentPosition is the sensor point and position the lowest point, so v is their
			/// offset. set forces reseating, as in Reset. The result feeds monkeyPosition and
			/// monkeyError.
			/// </summary>
			public void Monkey(Vector3 currentPosition, Vector3 position, bool @set)
			{
				// displacement from approximation
				var v = position - currentPosition;

				// The previous local offset turned by the current orientation, so delta below is
				// the offset change caused by motion of the collider point.
				Vector3 prevglocal = UnityQuaternion * localCollisionPoint;
				localCollisionPoint =  Quaternion.Inverse(UnityQuaternion) * v;
				
				// Unlocked or forced: the collision point follows the sensor, pushed one step
				// ahead by its velocity.
				if (!locked || @set)
				{
					worldCollisionPoint = 
						   Position + v + Velocity * deltaTime;
					
					monkeydrop = Velocity.y - G * deltaTime;
				}
				else
				{
					// monkey model
					Vector3 delta = v - prevglocal;
					// Locked: only the horizontal change is applied, so the contact point keeps
					// its height apart from the fall below.
					worldCollisionPoint.x += delta.x;
					worldCollisionPoint.z += delta.z;
					

					// Gravity in m/s² times deltaTime lowers monkeydrop each frame.
					monkeydrop -=   G * deltaTime;

					// Example: level 0, y 0.05, monkeydrop -0.5, dt 0.01 gives max(0, 0.045) =
					// 0.045; at or below the level it eases to the level instead.
					if (worldCollisionPoint.y > level && monkeydrop < 0.0f)
					{
						worldCollisionPoint.y =  Mathf.Max(level, worldCollisionPoint.y + monkeydrop * deltaTime);
					}
					else
					{
						worldCollisionPoint.y = Mathf.Lerp(worldCollisionPoint.y, level, deltaTime*5.0f);
					}
				}

				// The sensor position implied by the collision point; its gap from Position, times
				// 100, is the centimetre error used by the lock tests.
				monkeyPosition = worldCollisionPoint - v;

				monkeyError = (Position - monkeyPosition) * 100;

				// The target point is the collision point placed at this sensor's level.
				targetWorldCollisionPoint = worldCollisionPoint;
				targetWorldCollisionPoint.y = level;
			}

			/// <summary>
			/// t is a blend fraction: 1 snaps the collision point to the sensor's contact offset
			/// and smaller values move part of the way; the target keeps its height.
			/// </summary>
			public void MonkeySlide(float t)
			{
				Vector3 v = Position + UnityQuaternion * localCollisionPoint;
				worldCollisionPoint = Vector3.Lerp(worldCollisionPoint, v, t);

				targetWorldCollisionPoint.x = worldCollisionPoint.x;
				targetWorldCollisionPoint.z = worldCollisionPoint.z;

				monkeysliding = true;
			}

			/// <summary>
			/// Shifts every height by the same lift so relative offsets survive a level change.
			/// </summary>
			public void StepLift(float newlevel, float lift)
			{
				worldCollisionPoint.y += lift;
				Position.y += lift;
				BodyPosition.y += lift;
				monkeyPosition.y +=lift;
				
				targetWorldCollisionPoint.y = newlevel;
				
				level = newlevel;
			}

			/// <summary>
			/// Approximates the acceleration at a world point from the change in rotation rate
			/// acting on its lever arm, plus the linear acceleration scaled by deltaTime.
			/// </summary>
			public Vector3 AccelerationInPoint(Vector3 point)
			{
				Vector3 localpoint = point - Position;
				var verticalAcceleration = ((RotationAcceleration*localpoint) - localpoint) / Mathf.Sqrt(deltaTime);
				
				return verticalAcceleration + acceleration * deltaTime;
			}
			
			public SensorLink[] ConnectedSensors;
			
			/// <summary>
			/// Id is an index into Sensors, and -1 means no neighbour, which LinkDampSensors and
			/// Draw skip. Joint is the bone where the two meet, and Slack is drawn as a circle
			/// radius.
			/// </summary>
			public struct SensorLink
			{
				public int Id;
				public HumanBodyBones Joint;
				public float Slack;

				public SensorLink(int id, HumanBodyBones joint, float slack)
				{
					this.Id = id;
					Joint = joint;
					Slack = slack;
				}
			}

			/// <summary>
			/// Contact bookkeeping filled by UpdateSensors for feet, hips and hands.
			/// </summary>
			public struct MonkeyData
			{
				public Vector3 Position;
				public Vector3 previousRelativeConctact;
				public Vector3 Contact;
				public Vector3 Velocity;
				public Vector3 Acceleration;
			}
		}
		
		
		/// <summary>
		/// A named point on a bone that can be held to the floor; the body keeps its own copies
		/// from ContactPointHelper.
		/// </summary>
		[Serializable]
		public struct ContactPoint
		{
			public string	Label;
			public Transform bone;
			public Vector3 Offset;
			public float radius;
			
			/// <summary>
			/// Returns the origin when no bone is assigned.
			/// </summary>
			public Vector3 WorldPoint()
			{
				if (bone)
				{
					return bone.TransformPoint(Offset);
				}

				return Vector3.zero;
			}

			public int right;
			/// <summary>
			/// Kept as 0 or 1; DealWithContacts and Locking write it.
			/// </summary>
			public float locked;
			public Vector3 Position;

			public Vector3 Velocity;

			public Vector3 localhitoffset;
			/// <summary>
			/// One-shot: SetModelPosition uses the floor for one call and then clears it.
			/// </summary>
			public void SetFloor(float level) {floor=true;this.level=level;}
			
			private float level;
			private bool  floor;
			
			/// <summary>
			/// t is a blend fraction per call: unlocked points jump to the bone, locked ones lerp
			/// by t, and a pending floor pulls the height to level plus radius.
			/// </summary>
			public void SetModelPosition(float t)
			{
				
				if (locked == 0.0f)
				{
					Position = WorldPoint();
				}
				else
				{
					Position = Vector3.Lerp(Position, WorldPoint(), t);
				}

				if (floor)
				{
					Position.y = Mathf.Lerp(Position.y , level + radius, t);
				}

				// Stores the bottom of the contact sphere in bone space.
				if (bone)

				{
					Vector3 localFeedback = new Vector3(Position.x, Position.y - radius, Position.z);
					localhitoffset        = bone.InverseTransformPoint(localFeedback);
				}

				floor = false;
 			}

			private int _locking;
			/// <summary>
			/// More than 5 consecutive set calls are needed; the sixth true call locks, and any
			/// false call resets the count and unlocks.
			/// </summary>
			public void Locking(bool @set)
			{
				if (@set)
				{
					_locking++;
				}
				else
				{
					_locking=0;
				}

				locked = _locking > 5 ? 1 : 0;
			}
		}

		/// <summary>
		/// Null when the actor has no bone for this address; the collider lookup goes through the
		/// project's GetComponentPerformance helper.
		/// </summary>
		private Collider ColliderOfSensor(int addr)
		{
			Transform bone = Actor.Bone((HumanBodyBones)Smartsuit.boneIndexforAddr(addr));
			if (bone)
			{
				return bone.GetComponentPerformance<Collider>();
			}

			return null;
		}

		private int GetSensorIndex(BodyAddress address)
		{
			return GetSensorIndex((int)address);
		}
		
		/// <summary>
		/// Linear search for the first sensor with this address; -1 when none matches.
		/// </summary>
		private int GetSensorIndex(int addr)
		{
			for (int i = 0; i < Sensors.Length; ++i)
			{
				if (Sensors[i].Addr == addr)
				{
					return i;
				}
			}
			return -1;
		}
		public RichSensor[] Sensors;
		public ContactPoint[]	Contacts;
		private ProbabilityFunction[]  _contactProbabilities;

		/// <summary>
		/// Both foot indices come from the address map, seeded in Init and refreshed by
		/// UpdateSensors.
		/// </summary>
		private int Leftfootindex
		{
			get { return GetIndexOfAddress(BodyAddress.LeftFoot);}
		}
		
		private int Rightfootindex
		{
			get { return GetIndexOfAddress(BodyAddress.RightFoot);}
		}

		private void DampFrom(int index, ref bool[] reach)
		{
			bool[] connections = new bool[Sensors.Length];
		}

		
		/// <summary>
		/// Optional per-slot calibration, indexed like Sensors; UpdateSensors applies its World
		/// rotation and straighness reads its up axis.
		/// </summary>
		public BodyCalibration.SensorCalibration[]  Calibrations;
		
		/// <summary>
		/// Order matters: the actor is needed by Reset and the hip lookup, and the index map is
		/// created after Reset, so that first Reset reads sensor positions straight from bones.
		/// </summary>
		public void Init(FilteredActor filter, Vector3 position)
		{
			_filteredActor = filter;
			
			// An existing array of the right length is kept, so serialized sensor data survives,
			// but each element is re-initialised.
			if (Sensors == null || Sensors.Length != (int)BodyAddress.Size)
			{
				Sensors = new RichSensor[(int)BodyAddress.Size];
			}

			for (int i = 0; i < Sensors.Length; i++)
			{
				Sensors[i].Init();
			}

			// Contacts stays null when the actor has no ContactPointHelper, and every contact loop
			// checks for that.
			Contacts = _filteredActor.Actor.GetComponentInChildrenPerformance<ContactPointHelper>()?.CopyContactPoints();

			if (Contacts != null)
			{
				_contactProbabilities = new ProbabilityFunction[Contacts.Length];
			}

			_deltaTime = 0.01f;
			BodyPosition  = position;
			World = Quaternion.identity;
			Reset(BodyPosition);
			
			_hips = _filteredActor.Actor.Bone(HumanBodyBones.Hips);
			
			InitIndexOfAddressMap();
			// Seeds the foot slots before any frame arrives; UpdateSensors then overwrites them
			// from the addresses it sees.
			SetIndexOfAddress(3, BodyAddress.LeftFoot);
			SetIndexOfAddress(8, BodyAddress.RightFoot);
		}

		/// <summary>
		/// Zeroes the per-update counters; Update calls it right after UpdateTime.
		/// </summary>
		private void InitValues()
		{
			_isUsingModel = 0;

			_hasPriority = 0;
		}

		/// <summary>
		/// The most recent frame passed to Update.
		/// </summary>
		public Frame  _frame;
		private Transform _hips;
		/// <summary>
		/// Set to 1 by Reset; while positive, UpdateTime uses a fixed 0.01 step and Update stops
		/// motion. It decays by 10×dt, so ten updates at 0.01.
		/// </summary>
		private float resetCooldown;

		/// <summary>
		/// Processes only as many sensors as both the frame and the array hold. hipZero is the
		/// current hip bone position, used to express each sensor's offset from the hips.
		/// </summary>
		private void UpdateSensors(Vector3 hipZero)
		{
			int size = Mathf.Min(_frame.Size, Sensors.Length);
			// Starts 100 above the hips so the first candidate always wins.
			float levelOfLowestSensor = hipZero.y + 100.0f;
			
			for (int i = 0; i < size; i++)
            {
                // Each sensor uses the body World rotation, combined with its calibration rotation
                // when one exists for that slot.
                var sensorWorldTransform = World;
                if (Calibrations != null && Calibrations.Length > i)
                {
                    sensorWorldTransform = World * Calibrations[i].World;
                }
                
                Sensors[i].NewFrame(_frame.sensors[i], _deltaTime, sensorWorldTransform);
                
				byte    addr     = Sensors[i].Addr;
				Vector3 position = PositionOfSensor(addr);
				// Precedence makes this (lower and a foot) or any hip or any hand, so hips and
				// hands always replace the lowest sensor.
				if ((levelOfLowestSensor > (position.y - Sensors[i].monkeyPosition.y)) && (Sensors[i].IsFoot) || Sensors[i].IsHip || Sensors[i].IsHand)
				{
					LowestSensor = i;
					levelOfLowestSensor = position.y;
				}
				
				// Keeps the map in step with the address the frame delivered for this slot.
				SetIndexOfAddress(i, Sensors[i].bodyAdress);
				// Fixed sensor-to-hip offset from the posed skeleton, used by hip estimates and
				// UpdateSelfBody.
				Sensors[i].hipOffset = position - hipZero;
				Sensors[i].UpdateSelfBody(Param.cogOffset);
				
				// contact point tricks
				
				if (Sensors[i].IsFoot || Sensors[i].IsHip || Sensors[i].IsHand)
				{
					// simulate shoe sommething
					Vector3 LowestMeshPointinBoneSpace = 
						Jalvorix.Physics.LowestPointOnCollider(ColliderOfSensor(addr));
					
					// on contact, prev and current previousRelativeConctact delta should match
					Vector3 delta = Sensors[i].UnityQuaternion *Sensors[i].MonkeyModel.previousRelativeConctact;
					
					// read position
					Vector3 v =  Sensors[i].MonkeyModel.Contact;
					// apply offset
					Vector3 error = v - delta;
					
					// Offset from the sensor to its lowest collider point.
					Vector3 rotatedColliderOffset = LowestMeshPointinBoneSpace - position; 
					v = error + rotatedColliderOffset;
					// After flattening and subtracting the offset again, the stored error keeps
					// the previous horizontal error, and its height becomes the sensor's height
					// above its lowest point: e.g. sensor at 0.10 and lowest point at 0.02 give
					// 0.08.
					v.y = 0.0f;
					
					error = v - rotatedColliderOffset;
					
					Vector3 deltaV = Sensors[i].MonkeyModel.Velocity;
					// Finite differences over _deltaTime give the contact's velocity and
					// acceleration; LinkDampSensors uses them for locked feet.
					Sensors[i].MonkeyModel.Velocity = (error-Sensors[i].MonkeyModel.Position) / _deltaTime;

					Sensors[i].MonkeyModel.Acceleration = (Sensors[i].MonkeyModel.Velocity - deltaV) / _deltaTime;

					Sensors[i].MonkeyModel.Contact   = v;
					Sensors[i].MonkeyModel.Position  = error;
					
					// Kept in sensor space so the next frame can rotate it by the new orientation.
					Sensors[i].MonkeyModel.previousRelativeConctact =
						Quaternion.Inverse(Sensors[i].UnityQuaternion) * rotatedColliderOffset;
	
				}
            }
		}

		/// <summary>
		/// Weighted hip estimate over all sensors. Locked sensors below their level lower it and
		/// pass that on, snap NextPosition to the contact position and get weights of x×6 and y×8,
		/// e.g. (1,1) becomes (6,8). Model-driven sensors get ×0.2.
		/// </summary>
		private Vector3 SensorsWeightSum(ref float lowestLevel, out int locks)
		{
			Vector3 weightedSum = Vector3.zero;
			Vector2 weights     = Vector2.zero;
			locks = 0;

			for (int i = 0; i < Sensors.Length; i++)
			{
				if (Sensors[i].locked && Sensors[i].worldCollisionPoint.y < Sensors[i].level)
				{
					Sensors[i].level = Sensors[i].worldCollisionPoint.y;
					if (Sensors[i].level < lowestLevel)
					{
						lowestLevel = Sensors[i].level;
					}
				}

				if (Sensors[i].locked)
				{
					Sensors[i].NextPosition = Sensors[i].monkeyPosition;
				}

				if (Sensors[i].locked)
				{
					Sensors[i].weight.y *= 8.0f;
					Sensors[i].weight.x *= 6.0f;
				}
				else if (Sensors[i].usingModel)
				{
					Sensors[i].weight *= 0.2f;
				}

				if (Sensors[i].weight.sqrMagnitude > 0.0f)
				{
					Vector3 hip = Sensors[i].NextPosition - Sensors[i].hipOffset;
					weightedSum += new Vector3(hip.x * Sensors[i].weight.x, hip.y * Sensors[i].weight.y, hip.z * Sensors[i].weight.x);
					weights += Sensors[i].weight;
					_hasPriority++;
				}

				if (Sensors[i].Lockable && Sensors[i].locked)
				{
					locks++;
				}

				if (Sensors[i].usingModel && Sensors[i].weight.sqrMagnitude > 0.0f)
				{
					_isUsingModel++;
				}
			}

			// Horizontal axes divide by the summed x weights and height by the summed y weights;
			// with no weighted sensor the divisions by zero give non-finite results.
			return new Vector3(weightedSum.x / weights.x, weightedSum.y / weights.y, weightedSum.z / weights.x);
		}

		/// <summary>
		/// 1 when the two calibrated up axes agree, falling linearly to 0 at 45°, e.g. 22.5° gives
		/// 0.5.
		/// </summary>
		private float straighness(int index1, int index2)
		{
			Vector3 up1 = Sensors[index1].UnityQuaternion * Calibrations[index1].up;
			Vector3 up2 = Sensors[index2].UnityQuaternion * Calibrations[index2].up;
			return Mathf.Clamp01(1.0f - Vector3.Angle(up1, up2) / 45.0f);
		}

		private float KneeMostStraight()
		{
			float left  = straighness(Leftfootindex - 1, Leftfootindex - 2);
			float right = straighness(Rightfootindex - 1, Rightfootindex - 2);
			// Left's share of the total: equal straightness gives 0.5, and both zero gives 0
			// because InverseLerp returns 0 when both ends match.
			return Mathf.InverseLerp(0.0f, left + right, left);
		}

		/// <summary>
		/// Averages the hip estimate implied by each foot's unaligned position and counts locked
		/// feet; lowestLevel is not changed. With no foot sensors the count is 0 and the division
		/// gives non-finite values.
		/// </summary>
		private Vector3 SensorsWeightSumUnaligned(ref float lowestLevel, out int locks)
		{
			Vector3 sum = Vector3.zero;
			locks = 0;
			int count = 0;

			for (int i = 0; i < Sensors.Length; i++)
			{
				if (Sensors[i].IsFoot)
				{
					Vector3 hip = Sensors[i].UnAlignedPosition - Sensors[i].hipOffset;
					sum += hip;
					count++;

					if (Sensors[i].locked)
					{
						locks++;
					}
				}
			}

			return sum / count;
		}
		
		/// <summary>
		/// The struct copy shares every array reference, so new Sensors and Contacts arrays are
		/// filled with element copies. Other arrays, including each sensor's ConnectedSensors, stay
		/// shared with the original.
		/// </summary>
		public SensorBodyModel Copy()
		{
			
			SensorBodyModel body = this;
			
			body.Sensors  = new RichSensor[Sensors.Length];
			body.Contacts = Contacts != null ? new ContactPoint[Contacts.Length] : null;
			System.Array.Copy(Sensors, body.Sensors, body.Sensors.Length);
			if (Contacts != null)
			{
				System.Array.Copy(Contacts, body.Contacts, body.Contacts.Length);
			}
			
			return body;
		}
		
		/// <summary>
		/// 256 entries cover every byte address; an unset entry reads as slot 0.
		/// </summary>
		private int[]   IndexAddressMap;
		
		private void InitIndexOfAddressMap()
		{
			IndexAddressMap = new int[256];
		}
		
		/// <summary>
		/// Only checks that the map exists; the index itself comes from the linear search. A result
		/// of 0 counts as failure unless the address itself is 0.
		/// </summary>
		public bool  TryGetIndexOfAdress(BodyAddress addr, out int index)
		{
			if (IndexAddressMap != null && IndexAddressMap.Length == 256)
			{
				index = GetSensorIndex(addr);
				
				if (index == 0 && (int) addr != 0)
				{
					return false;
				}
				
				return true;
			}

			index = -1;
			return false;
		}
		
		/// <summary>
		/// Throws if the map has not been created.
		/// </summary>
		public int   GetIndexOfAddress(BodyAddress addr)
		{
			return IndexAddressMap[(int) addr];
		}

		private void SetIndexOfAddress(int index, BodyAddress addr)
		{
			IndexAddressMap[(int)addr] = index;
		}

		/// <summary>
		/// Moves the body and the hip bone to position, substituting Vector3.up for NaN. It then
		/// re-initialises and reseats every sensor at its bone, locks both feet, rebuilds the link
		/// graph and starts resetCooldown.
		/// </summary>
		public void Reset(Vector3 position)
		{
			Debug.Log($"Bodymodel reset called {position} t{_currentTime}");

			if (float.IsNaN(position.x) || float.IsNaN(position.y) || float.IsNaN(position.z))
			{
				position = Vector3.up;
				Debug.Log($"Invalid reset position {position}");
			}
			
			_deltaTime = 0.01f;

			World = Quaternion.identity;

			var hips = _filteredActor.Actor.Bone(HumanBodyBones.Hips);
			
			_filteredActor.Actor.SetPostureChanged();

			Debug.DrawLine(BodyPosition,position, Color.magenta, 5.0f);
			BodyPosition = position;
			// The hip bone moves first so PositionOfSensor below reads the other bones relative to
			// the new position.
			hips.position = BodyPosition;
			
			_commonLevel = 0.0f;
			for (int i = 0; i < Sensors.Length; ++i)
			{
				byte    addr     = Sensors[i].Addr;
				Sensors[i].Init();
				
				Vector3 sensorPosition = PositionOfSensor(addr);
				Vector3 lowestPointOfMesh = Jalvorix.Physics.LowestPointOnCollider(ColliderOfSensor(addr));
				
				Sensors[i].Position = sensorPosition;
				Sensors[i].UnAlignedPosition = sensorPosition;
				
				// set forces the collision point to follow the sensor instead of the locked slide.
				Sensors[i].Monkey(sensorPosition, lowestPointOfMesh, true);
				
				Sensors[i].Flatness = 1.0f;

				// Forced lock with a 1.0 cooldown, so the feet stay planted for at least ten 0.01
				// steps.
				if (Sensors[i].Lockable)
				{
					Sensors[i].Lock(true);
				}

				Sensors[i].humanBodyBone = (HumanBodyBones)Smartsuit.boneIndexforAddr(addr);
			}
			
			// Runs after the loop because each link looks up other sensors by address.
			ConstructConnectionLinks();
			
			CenterOfGravity = BodyPosition + Param.cogOffset;
			BodyVelocity = Vector3.zero;
			BodyAcceleration = Vector3.zero;
			_flyingTime      = 0.0f;
			resetCooldown = 1.0f;
		}

		/// <summary>
		/// Fills each sensor's ConnectedSensors with neighbours and joint slack.
		/// </summary>
		private void ConstructConnectionLinks()
		{
			for (int i = 0; i < Sensors.Length; ++i)
			{
				byte currentaddress = Sensors[i].Addr;
				int  link           = Sensors[i].Link;
				int  branch         = Sensors[i].Branch;

				if (link > 0)
				{
					// Chain members link to the previous and next link in the same branch; e.g.
					// LeftThigh (1) links LeftHip (0) with slack 0.12 and LeftShin (2) with 0.04.
					var prevId = branch *32 + link-1;
					var nextId = branch*32 + link + 1;

					var prevIndex = GetSensorIndex(prevId);
					var nextIndex = GetSensorIndex(nextId);

					HumanBodyBones cHbb = (HumanBodyBones) Smartsuit.boneIndexforAddr(currentaddress);
					HumanBodyBones nHbb = (HumanBodyBones) Smartsuit.boneIndexforAddr(nextId);
					
					if (nextIndex > 0 && prevIndex >= 0)
					{
						Sensors[i].ConnectedSensors = new RichSensor.SensorLink[]
						{
							new RichSensor.SensorLink(prevIndex,  cHbb , (link == 1) ? (((branch == 0) || (branch==4))? 0.12f :0.06f) : 0.04f),
							new RichSensor.SensorLink(nextIndex,  nHbb, 0.04f)
						};
					}
					else
					if (prevIndex > 0)
					{
						// The last sensor in a chain, such as LeftFoot (3), has no next address
						// and keeps one link back with slack 0.04.
						Sensors[i].ConnectedSensors = new RichSensor.SensorLink[]
						{
							new RichSensor.SensorLink(prevIndex,  cHbb, 0.04f)
						};
					}
				}
				else
				{
					// Branch 2 is the head, tied to both shoulders with slack 0.15.
					if (branch == 2)
					{
						Sensors[i].ConnectedSensors = new[]
						{
							new RichSensor.SensorLink(GetSensorIndex(BodyAddress.LeftShoulder), HumanBodyBones.LeftShoulder, 0.15f),
							new RichSensor.SensorLink(GetSensorIndex(BodyAddress.RightShoulder), HumanBodyBones.RightShoulder, 0.15f)
						};
					}
					else
					{
						// Hip and chest roots get four entries, one of which is -1. For LeftHip
						// they resolve to LeftThigh (slack 0.12), LeftChest, -1 and RightHip; the
						// -1 entry is skipped wherever links are used.
						Sensors[i].ConnectedSensors = new[]
						{
							new RichSensor.SensorLink(currentaddress == (int) BodyAddress.RightChest ? -1 : GetSensorIndex( currentaddress == (int) BodyAddress.LeftHip ? 1: 0) ,  currentaddress == (int) BodyAddress.LeftHip ? HumanBodyBones.LeftUpperLeg : HumanBodyBones.Spine,  currentaddress == (int) BodyAddress.LeftHip ? 0.12f :0.06f),
							
							new RichSensor.SensorLink(currentaddress == (int) BodyAddress.RightHip ? -1 : GetSensorIndex( (int)BodyAddress.LeftChest + (currentaddress == (int) BodyAddress.LeftChest ? 1 : 0)),  		 currentaddress == (int) BodyAddress.LeftChest ? HumanBodyBones.LeftShoulder : HumanBodyBones.Chest,  0.06f),
							new RichSensor.SensorLink(currentaddress == (int) BodyAddress.LeftHip ? -1 : GetSensorIndex( (int)BodyAddress.RightChest + (currentaddress == (int) BodyAddress.RightChest ? 1 : 0)), 		  currentaddress == (int) BodyAddress.RightChest ? HumanBodyBones.RightShoulder : HumanBodyBones.Chest,  0.06f),
							
							new RichSensor.SensorLink(currentaddress == (int) BodyAddress.LeftChest  ? -1 : GetSensorIndex( (int)BodyAddress.RightHip + (currentaddress == (int) BodyAddress.RightHip  ? 1 : 0)),  currentaddress == (int) BodyAddress.RightHip ? HumanBodyBones.RightUpperLeg : HumanBodyBones.Spine,  currentaddress ==(int) BodyAddress.RightHip ? 0.12f :0.06f)
						};
					}
				}
			}
		}

		/// <summary>
		/// Logs only when Param.debug is set.
		/// </summary>
		private void Log(string str)
		{
			if (Param.debug){
			Debug.Log(str);
		}}

		private void UnlockAllSensors()
		{
			for (var i = 0; i < Sensors.Length; i++)
			{
				Sensors[i].locked = false;
			}
		}

		/// <summary>
		/// Share of a link error that sensor a takes against neighbour c. In the same branch, legs
		/// (0 and 4) favour the sensor nearer the root: LeftThigh vs LeftShin gives 1, the reverse
		/// 0. Other branches favour the outer sensor: LeftArm vs LeftShoulder gives 1.
		/// </summary>
		private float WeightOfSensor(int a, int c)
		{
			int      br      = a % 32, lr = c % 32;
			int      bi      = (a - br) / 32, li = (c - lr) / 32;
			bool     rightA  = bi == 0 || bi == 4, rightb  = li == 0 || li == 4;
			bool     rightAS = bi == 3 || bi == 4;
			bool     rightAH = bi == 1 || bi == 3;
			bool     leftAH  = bi == 2;
			bool     rightAF = br == 0 && lr == 0;
			
			bool Left_locked  = Sensors[Leftfootindex].locked;
			bool Right_locked = Sensors[Rightfootindex].locked;
			
			bool          lowestSensorIsPelvis = !Sensors[LowestSensor].IsFoot;

			// Link-0 roots skip this block, and feet locks do not change the answer here.
			if (bi == li && br > 0 && lr > 0) // same link type
			{
				if (rightA)
				{
					if (rightAS && Right_locked || !rightAS && Left_locked)
					{
						return br <= lr ? 1 : 0;
					}

					if (lowestSensorIsPelvis)
					{
						return br <= lr ? 1.0f : 0.0f;
					}
					
					return br <= lr ? 1 : 0;
				}
				else
				{
					return (br < lr) ? 0 : 1;
				}
			}

			// Both roots: same link with equal flags, or a non-foot lowest sensor, gives 0.5;
			// otherwise branches 1 and 3 give 1 and the rest 0.
			if (rightAF) // both are link roots
			{
				if (br == lr && rightA == rightb)
				{
					return 0.5f;
				}

				if (lowestSensorIsPelvis)
				{
					return 0.5f;
				}

				if (!rightAH)
				{
					return 0;
				}

				return 1;
			}

			// Remaining pairs: the head (branch 2) takes the whole error and everything else half.
			if (leftAH)
			{
				return 1;
			}

			return 0.5f;
		}

		/// <summary>
		/// Same signs keep the value nearer zero, e.g. (-0.2,-0.5) gives -0.2. Mixed signs or a
		/// zero average them, e.g. (0.3,-0.1) gives 0.1.
		/// </summary>
		private float shortest(float a, float b)
		{
			// both negative
			if (a < 0 && b < 0)
			{
				return Mathf.Max(a, b);
			}

			// both positive
			if (b > 0 && a > 0)
			{
				return Mathf.Min(a, b);
			}

			return (a + b) / 2f;
		}

		/// <summary>
		/// Looks the weight up by bone index and returns 0 for bones past the table.
		/// </summary>
		private static float SensorWeight(int addr)
		{
			if (Smartsuit.boneIndexforAddr(addr) < BodyWeight.Length)
			{
				return BodyWeight[Smartsuit.boneIndexforAddr(addr)];
			}

			return 0;
		}

		/// <summary>
		/// Body position with the shared floor level removed from its height.
		/// </summary>
		public Vector3 GetLeveledPosition()
		{
			return new Vector3(BodyPosition.x, BodyPosition.y - _commonLevel, BodyPosition.z);
		}

		/// <summary>
		/// Non-root sensors return the previous slot, so this relies on chains being stored in
		/// order. Hips and chests return their same-side counterpart; anything else returns itself.
		/// </summary>
		public int SensorParent(int index, int addr)
		{
			if (addr % 32 > 0)
			{
				return index - 1;
			}
			
			// Searches for the same-side hip or chest partner.
			for (int i = 0; i < Sensors.Length; ++i)
			{
				if (addr == (int)BodyAddress.LeftHip	   && Sensors[i].Addr == (int)BodyAddress.LeftChest) return i;
				if (addr == (int)BodyAddress.RightHip && Sensors[i].Addr == (int)BodyAddress.RightChest) return i;
				if (addr == (int)BodyAddress.LeftChest	   && Sensors[i].Addr == (int)BodyAddress.LeftHip) return i;
				if (addr == (int)BodyAddress.RightChest && Sensors[i].Addr == (int)BodyAddress.RightHip) return i;
			}

			return index;
		}

		/// <summary>
		/// Predicts where the centre of gravity reaches height 0 along its current velocity and
		/// compares it with the point straight below.
		/// </summary>
		private void CalculatePhysicsStats()
		{
			LandingZone = Jalvorix.Physics.ShootBallReachLevel(CenterOfGravity, BodyVelocity, 0.0f, false);
			SupportedZone = new Vector3(CenterOfGravity.x, 0.0f, CenterOfGravity.z);

			Vector3 midpoint = (LandingZone + SupportedZone) / 2.0f;
			float  dist = (LandingZone - SupportedZone).magnitude / 2.0f;
			
			// xyz is the midpoint and w half the distance: landing (1,0,0) and support (0,0,0)
			// give (0.5,0,0,0.5).
			LandingSpace  = new Vector4(midpoint.x,midpoint.y,midpoint.z, dist);
		
			
			// _nextFreeVelocity is the velocity after one more step of free fall, the blend target
			// when the body is airborne.
			_previousVelocity = BodyVelocity;
			_nextFreeVelocity = BodyVelocity;
			_nextFreeVelocity.y -= _deltaTime * G;
		}
		
		private void UpdateTime(float frametime)
		{
			_previousTime = _currentTime;
			_currentTime  = frametime;

			// Clamp01 turns backward or repeated timestamps into 0 and caps gaps at 1 s.
			_deltaTime = Mathf.Clamp01(_currentTime - _previousTime);

			// While resetting, a fixed 0.01 step replaces the measured one.
			if (resetCooldown > 0)
			{
				_deltaTime = 0.01f;
			}
		}
		
		/// <summary>
		/// Eases the floor from lowestLevel toward the target with 0.1 smoothing time and speed at
		/// most 10. The difference is the lift for this frame, applied to body and centre of
		/// gravity and passed to sensors by StepLift.
		/// </summary>
		private void Lift(float lowestLevel,float floorTargetLevel = 0.0f)
		{
			_commonLevel = Mathf.SmoothDamp(lowestLevel, floorTargetLevel, ref _reLevelVelocity,
			                                0.1f,10.0f, _deltaTime);

				
			_frameLift = (_commonLevel - lowestLevel);
			BodyPosition.y += _frameLift;
			CenterOfGravity.y += _frameLift;
		}
		
		/// <summary>
		/// The per-frame entry point. The order matters: sensors integrate before the body is
		/// placed, the skeleton moves before sensors read it back, and statistics for the next
		/// frame's lock decisions come after damping.
		/// </summary>
		public void Update(Frame newFrame, BodyModelParam param)
		{
			_frame = newFrame;
			Param = param;
	
			// Must run first, because every integration below uses _deltaTime.
			UpdateTime(_frame.timestamp);
			InitValues();

	
			var		hips     = _filteredActor.Actor.Bone(HumanBodyBones.Hips);
			int     locks    = 0;

			// Passed by ref but not changed by the unaligned sum, so it stays at _commonLevel.
			float	lowestLevel = _commonLevel;
			bool resetting  = resetCooldown > 0;
			
			UpdateSensors(hips.position);
			
			CalculatePhysicsStats();
			

			UpdateLocksFromProvider();
			
			// Only foot sensors shape the hip estimate here.
			var hipsum = SensorsWeightSumUnaligned(ref lowestLevel, out locks);
			CurrentLocks = locks;
			
			// A hip estimate with z exactly 0 switches DetermineNewBodyPosition to ballistic
			// motion.
			DetermineNewBodyPosition(hips, hipsum,  locks > 0, hipsum.z != 0);
	
			// While resetting, body and sensor motion is zeroed after placement so no velocity
			// builds up.
			if (resetting)
			{
				Stop();
			}
			
			// Sensors are pulled to the model when more than one foot is locked or a reset is
			// running.
			AdaptSensorsToModelPosition(locks > 1 || resetCooldown > 0, resetting);
			
			LinkDampSensors();
			
			SensorStatistics();
			ApplyKinematic();

			if (hips.position.y > 1.5f)
			{
				Debug.DrawLine(hips.position, Vector3.zero, Color.red, 30.0f);
			}

			UpdateContactPositionsToModelPosition();

			// Counts down at 10×dt, ten updates at the forced 0.01 step.
			resetCooldown = Mathf.Clamp01(resetCooldown - _deltaTime *10.0f);

			if (Param.trackerAttachedToBone != HumanBodyBones.LastBone)
			{
				var e = Param.trackerBonePosition - _filteredActor.Actor.Bone(Param.trackerAttachedToBone).position;
				// A lerp fraction of 1 means the tracker error is replaced, not smoothed.
				trackerError = Vector3.Lerp(trackerError, e, 1.0f);
			}
		}
		/// <summary>
		/// Blends toward a tracker error by VP_weight; with no weight, the stored error decays
		/// toward zero at _deltaTime per call.
		/// </summary>
		public void UpdateTracker(Vector3 error)
		{
			if (VP_weight > 0)
			{
				trackerError = Vector3.Lerp(trackerError, error, VP_weight);
			}
			else
			{
				trackerError = Vector3.Lerp(trackerError, Vector3.zero, _deltaTime);
			}
		}
		
		/// <summary>
		/// During a reset, contacts snap to the model with t 1; otherwise they follow at 10×dt per
		/// frame.
		/// </summary>
		private void UpdateContactPositionsToModelPosition()
		{
			if (Contacts == null)
			{
				return;
			}

			for (int j = 0; j < Contacts.Length; ++j)
			{
				Contacts[j].SetModelPosition(resetCooldown == 0 ? _deltaTime * 10.0f : 1.0f);
			}
		}
		
		/// <summary>
		/// Zeroes body motion and stops every sensor, tagging each with a stop event.
		/// </summary>
		private void Stop()
		{

			BodyAcceleration = Vector3.zero;
			BodyVelocity = Vector3.zero;
			_previousVelocity = Vector3.zero;


			for (int i = 0; i < Sensors.Length; i++)
			{
				Sensors[i].events+="stop,";
				Sensors[i].Stop();
			}
		}

		/// <summary>
		/// On a NaN position, the body falls back to Vector3.up with zero motion and a zero landing
		/// zone, and false tells DetermineNewBodyPosition not to move the hips.
		/// </summary>
		public bool SelfTest()
		{
			if (float.IsNaN(BodyPosition.x) || float.IsNaN(BodyPosition.y) || float.IsNaN(BodyPosition.z))
			{
				BodyPosition      = Vector3.up;
				BodyVelocity      = Vector3.zero;
				BodyAcceleration  = Vector3.zero;
				LandingZone       = Vector3.zero;
				return false;
			}
			
			return true;
		}

		public void Apply(bool doIK = true, float trackerFix = 0.0f)
		{
			var hips = _filteredActor.Actor.Bone(HumanBodyBones.Hips);
			
			// trackerFix scales how much of the tracker error is added to the hip placement.
			hips.position =  BodyPosition + trackerError*trackerFix;

			if (BodyPosition.y > 1.4)
			{
				Debug.DrawLine(Vector3.zero, BodyPosition, Color.red,10.0f);
			}

			if (doIK)
			{
				ApplyKinematic();
			}
		}

		public void ApplyKinematic()
		{
			ApplyKinematic(_filteredActor.Kinematic.Pelvis.position, Sensors[Leftfootindex].BonePosition,
				Sensors[Rightfootindex].BonePosition);
		}
		
		/// <summary>
		/// up runs from the hips toward the feet midpoint, the reference direction given to each
		/// leg's IK.
		/// </summary>
		public void ApplyKinematic(Vector3 hipposition, Vector3 leftfoot, Vector3 rightfoot)
		{
			var     up       = Vector3.up;

			up = (((leftfoot + rightfoot) / 2) - hipposition).normalized;

			_filteredActor.Kinematic.Pelvis.position =  hipposition;
			Kinematics.IKTools.Pose(_filteredActor.Kinematic.LeftLeg, leftfoot, up);
			Kinematics.IKTools.Pose(_filteredActor.Kinematic.RightLeg, rightfoot, up);
			Kinematics.IKTools.Pose(_filteredActor.Kinematic.LeftLeg, leftfoot, up);
		}
		
		/// <summary>
		/// First pass: each sensor compares where its bone says a shared joint is with where each
		/// linked neighbour says it is. It averages the gaps weighted by WeightOfSensor, plus a
		/// strong tracker pull on the tracked bone. Second pass applies the corrections, then
		/// pairwise constraints limit foot-to-foot and chest-to-foot drift.
		/// </summary>
		private void LinkDampSensors()
		{
			var AccelError = new Vector3[Sensors.Length];
			var PosError = new Vector3[Sensors.Length];
			
			var trackerAttached = !(Param.trackerAttachedToBone == HumanBodyBones.LastBone);
			// Ramp toward 1 at 1 per second while a tracker is attached.
			VP_weight = Mathf.Clamp01(VP_weight + _deltaTime);
			
			if (!trackerAttached) { VP_weight = 0.0f;}
			
    
                for (var i = 0; i < Sensors.Length; i++)
                {
                    // Starts from the sensor's own velocity with divider 1, so neighbours only
                    // shift it.
                    Vector3 WeightedAccel = Sensors[i].Velocity;
                    Vector3 WeightedPos = Vector3.zero;
			
                    float AccelWeightDivider = 1.0f;
                    float PosWeightDivider = 0.0f;
                    
                    var address = Sensors[i].Addr;
                    var sensorPos = Sensors[i].UnAlignedPosition;
                    var bonePos = _filteredActor.Actor.Bone(Sensors[i].humanBodyBone);
                    var pwPos = PositionOfSensor(address);
					
                    // Gap between the bone origin and the sensor point, stored for BonePosition
                    // and added to the unaligned position.
                    var offset = bonePos.position - pwPos;
                    Sensors[i].BoneOffset = bonePos.position - pwPos;
					
                    sensorPos +=  offset;
					
                    for (int j = 0; j < Sensors[i].ConnectedSensors.Length; j++)
                    {
                        int jsid = Sensors[i].ConnectedSensors[j].Id;
                        if (jsid >= 0)
                        {
                            var boneJoint = _filteredActor.Actor.Bone(Sensors[i].ConnectedSensors[j].Joint);

                            if (boneJoint == null)
                            {
                                Debug.Log(Sensors[i].ConnectedSensors[j].Joint+" is not set "+j+" of "+Sensors[i].humanBodyBone);
                            }
                            else
                            {
                                var boneToJoint = boneJoint.position - bonePos.position;
                                var pw      = PositionOfSensor(Sensors[jsid].Addr);
                                var connectedToJoint = boneJoint.position - pw;
                                
                                var connectedJoint = Sensors[jsid].UnAlignedPosition + connectedToJoint;
                                // Both sides predict the shared joint; the gap between the
                                // predictions is the error to share.
                                var dt      = (sensorPos + boneToJoint) - connectedJoint;
								
                                var W = WeightOfSensor(Sensors[i].Addr, Sensors[jsid].Addr);
                                // With a tracker, weights move toward 0.5: 0 becomes 0.167 and 1
                                // becomes 0.833.
                                if (trackerAttached) { W = (W * 2.0f + 0.5f) / 3.0f;}
                                
                                WeightedPos += dt * W;

                                PosWeightDivider += W;
                                
                                // Neighbour's velocity adjusted by the difference between the two
                                // model velocities.
                                Vector3 v3 = Sensors[jsid].Velocity - Sensors[jsid].modelVelocity + Sensors[i].modelVelocity;
                                WeightedAccel += v3 * W;
                                AccelWeightDivider += W;
                            }
                        }
                    }

                    if (Param.trackerAttachedToBone == Sensors[i].humanBodyBone)
                    {
                        Vector3 sensorPoint = PositionOfSensor(Sensors[i].Addr);
                        Vector3 bonePoint = _filteredActor.Actor.Bone(Sensors[i].humanBodyBone).position;
                        Vector3 dist = sensorPoint - bonePoint;
                        
                        Vector3 joint = Param.trackerBonePosition + dist;
                        
                        
                        Vector3 d = Sensors[i].UnAlignedPosition - joint;
						
                        // Weight up to 50, far above link weights of at most 1, so the tracker
                        // dominates once VP_weight ramps up.
                        var W = VP_weight * 50f;
                        WeightedPos+= d *W;
                        PosWeightDivider += W;
                    }

                    if (AccelWeightDivider > 0)
                    {
                        AccelError[i] = WeightedAccel / AccelWeightDivider;
                    }

                    if (PosWeightDivider > 0)
                    {
                        PosError[i] = WeightedPos / PosWeightDivider;
                    }
                }

			for (int index = 0; index < Sensors.Length; index++)
			{
				if (Sensors[index].Lockable)
				{
					// Locked feet follow their contact velocity and are held to a derived floor,
					// but only while the lowest sensor is a foot.
					if (Sensors[index].locked && Sensors[LowestSensor].IsFoot)
					{
						Sensors[index].Velocity =  Sensors[index].MonkeyModel.Velocity;
						
						// Height of the unaligned position minus height above the lowest point,
						// i.e. the floor under this foot.
						float unlockedLevel = Sensors[index].UnAlignedPosition.y - Sensors[index].MonkeyModel.Position.y;

						if (Param.SnapSpacing > 0)
						{
							// Rounds to the grid: 0.13 with spacing 0.25 gives round(0.52) = 1, so
							// 0.25.
							unlockedLevel = Mathf.RoundToInt(unlockedLevel / Param.SnapSpacing) * Param.SnapSpacing;
						}
						
						Sensors[index].level = unlockedLevel;
						
						
						
						// SnapLocking places the foot height at once; otherwise it eases at 10×dt
						// per frame.
						if (Param.SnapLocking)
						{
							Sensors[index].UnAlignedPosition.y = Sensors[index].level + Sensors[index].MonkeyModel.Position.y;
						}
						else
						{
							Sensors[index].UnAlignedPosition.y = Mathf.Lerp(Sensors[index].UnAlignedPosition.y,Sensors[index].level +Sensors[index].MonkeyModel.Position.y,10.0f*_deltaTime);
						}
					}
					else
					{
						// when unlocked, merge with error post filtering
						Sensors[index].Velocity.y = Mathf.Lerp(Sensors[index].Velocity.y, Sensors[index].modelVelocity.y, _deltaTime);
						// Free feet take only the vertical part of the link correction.
						Sensors[index].UnAlignedPosition.y -= PosError[index].y;
					}
				}
				else
				{
					// Other sensors blend velocity toward the model at 10×dt and take the full
					// correction.
					Sensors[index].Velocity = Vector3.Lerp(Sensors[index].Velocity, Sensors[index].modelVelocity, _deltaTime*10.0f); 
					Sensors[index].UnAlignedPosition -= PosError[index];
				}
			}

			// The feet may drift apart by up to 0.14 before hard clamping, and changes of 0.01 or
			// less are ignored.
			ConstrainMotionOf(Leftfootindex, Rightfootindex, maximum:0.14f, minimum:0.01f);
			// Chest-to-foot pairs move only the foot (slaveB), and a locked foot moves one tenth
			// as much.
			ConstrainMotionOf(GetIndexOfAddress(BodyAddress.RightChest), Rightfootindex, maximum:0.1f, minimum:0.01f, slaveB:true);
			ConstrainMotionOf(GetIndexOfAddress(BodyAddress.LeftChest), Leftfootindex, maximum:0.1f, minimum:0.01f, slaveB:true);
			
			
		}

		/// <summary>
		/// err is how much the pair's relative offset differs between model positions and unaligned
		/// positions. Up to minimum is ignored and minimum is removed from the rest. Below maximum
		/// a dt-scaled share is corrected; above it err is clamped to the excess, e.g. dist 0.2
		/// with max 0.14 gives 0.06.
		/// </summary>
		void ConstrainMotionOf(int indexA, int indexB, float maximum = 0.15f, float minimum = 0f, bool IgnoreLocks = false, bool slaveB = false)
		{
			var diff = Sensors[indexA].Position - Sensors[indexB].Position;
			var diffAligned = Sensors[indexA].UnAlignedPosition - Sensors[indexB].UnAlignedPosition;
			
			Vector3 err   = diff - diffAligned;
			var     dist = err.magnitude;
			
			// With the default minimum of 0, an exact match returns here.
			if (dist  <=   minimum) {return;}
			if (minimum > 0) {  err -= err.normalized * minimum;}

			if (dist < maximum)
			{
				err *= _deltaTime;
			}
			else
			{
				err = Vector3.ClampMagnitude(err, dist - maximum);
			}

			if (slaveB)
			{
				if (Sensors[indexB].locked)
				{
					err /= 10.0f;
				}
				
				Sensors[indexB].UnAlignedPosition -= err;
			}
			else
			{
				// Equal lock states split the correction, so two unlocked sensors each move half.
				if (Sensors[indexA].locked == Sensors[indexB].locked) { err /= 2.0f; }

				if (IgnoreLocks || !Sensors[indexA].locked) { Sensors[indexA].UnAlignedPosition += err; }

				if (IgnoreLocks || !Sensors[indexB].locked) { Sensors[indexB].UnAlignedPosition -= err; }

				// Both locked: each still moves by the halved error, so a locked pair is corrected
				// too.
				if (Sensors[indexA].locked && Sensors[indexB].locked && !IgnoreLocks)
				{
					Sensors[indexA].UnAlignedPosition += err;
					Sensors[indexB].UnAlignedPosition -= err;
				}
			}
		}
		
		/// <summary>
		/// forceToModel and stop are passed through to every sensor; _flyingTime over 1 switches
		/// all sensors to the model unless locks are disabled.
		/// </summary>
		private void AdaptSensorsToModelPosition(bool forceToModel, bool stop)
		{
			for (var i = 0; i < Sensors.Length; i++)
			{
				if (_flyingTime > 1.0f && !Param.DontDoLocks)
				{
					Sensors[i].usingModel = true;
					Sensors[i].events+="flyoff,";
				}
				
				// Reads the posed bone positions, so DetermineNewBodyPosition has to place the
				// hips first.
				Sensors[i].UpdateModelVelocity(PositionOfSensor(Sensors[i].Addr), forceToModel, CurrentLocks > 0);

				// Applies the shared level and this frame's lift.
				Sensors[i].StepLift(_commonLevel, _frameLift);

				if (stop)	Sensors[i].Stop();
			}
		}

		/// <summary>
		/// Within 0.1 height both feet count as floored, otherwise only the lower one. When UseKeys
		/// is set, the parameter flags then overwrite the locks directly.
		/// </summary>
		private void UpdateLocksFromProvider()
		{
			int   leftFoot  = Leftfootindex, rightFoot = Rightfootindex;
			int[]   footIndex = new int[] {leftFoot, rightFoot};
			bool[] lockprediction = {Param.LeftFoot > 0, Param.RightFoot > 0};

			float verticalDifference = Sensors[footIndex[0]].Position.y - Sensors[footIndex[1]].Position.y;
			bool  evenGround         = Mathf.Abs(verticalDifference) < 0.1f;

			for (int i = 0; i < 2; i++)
			{
				int index = footIndex[i];
				// verticalDifference is left minus right: positive means the left foot is higher,
				// so only the right (i 1) is floored.
				Sensors[index].floored = evenGround || ((verticalDifference > 0) ? i != 0 : i == 0);
				
				if (Param.UseKeys)
				{
					Sensors[index].locked =	lockprediction[i] &&  Sensors[index].floored;
				}
			}
		}

		/// <summary>
		/// Ranks the feet: slowest within 0.45 of the landing zone, nearest to a point 10 ahead
		/// along horizontal motion, and nearest to landing. Indices keep their old values when no
		/// foot qualifies.
		/// </summary>
		private void SensorStatistics()
		{
			float lowestDistance = 100000.0f;
			float nosedist = 100000.0f;

			Vector3 ball = new Vector3(BodyVelocity.x, 0.0f, BodyVelocity.z);

			// With no horizontal velocity the direction is zero and the forward point is the
			// support point itself.
			Vector3 SupportOffset = SupportedZone + ball.normalized * 10.0f;
			// Magnitude about 173, so any nearby foot beats the starting value.
			_lowestVelocityLockable = Vector3.one * 100.0f;
			for (int i = 0; i < Sensors.Length; ++i)
			{
				Vector3 lh = (LandingZone - Sensors[i].targetWorldCollisionPoint);

				Sensors[i].distanceToLanding = lh.magnitude;

				if (Sensors[i].Lockable)
				{
					bool near = Sensors[i].distanceToLanding < 0.45;

					if (Sensors[i].Velocity.magnitude < _lowestVelocityLockable.magnitude && near)
					{
						_lowestVelocityLockable = Sensors[i].Velocity;
						SlowestLockable = i;
					}

					// Distance from each foot's collision point to that forward point.
					var supportDistance = (Sensors[i].worldCollisionPoint - SupportOffset).magnitude;
					if (supportDistance < nosedist)
					{
						nosedist = supportDistance;
						ForwardLockable = i;
					}

					if (Sensors[i].distanceToLanding < lowestDistance)
					{
						lowestDistance = Sensors[i].distanceToLanding;
						NearestToSupport = i;
					}
				}
			}
		}
		
		/// <summary>
		/// When sensors are trusted, velocity is the jump from the old centre of gravity to the new
		/// estimate. Airborne, or with all weighted sensors on the model and no locks, velocity and
		/// position blend toward free fall; otherwise the position integrates. Untrusted input
		/// falls back to ballistic motion.
		/// </summary>
		private void DetermineNewBodyPosition(Transform hips, Vector3 hipsum, bool haslocks, bool trustSensors = true)
		{
			if (trustSensors)
			{
				// pelvis offset correction by Param.cogOffset
				BodyVelocity = (hipsum + Param.cogOffset - CenterOfGravity) / _deltaTime;
			
				if (_flyingTime > 0.7f || ((_isUsingModel == _hasPriority) && (CurrentLocks == 0)))
				{
					// Weight 1-dt keeps most of the measured velocity; position moves only dt of
					// the way from the ballistic guess to the sensor estimate.
					BodyVelocity     =  Vector3.Lerp(_nextFreeVelocity, BodyVelocity, 1.0f - _deltaTime);
					BodyPosition     =  Vector3.Lerp(CenterOfGravity + BodyVelocity * _deltaTime - Param.cogOffset, hipsum, _deltaTime);
				}
				else
				{
					BodyPosition += BodyVelocity * _deltaTime;
				}

			}
			else
			{
				BodyVelocity.y -= _deltaTime* _deltaTime * G;
				BodyPosition   += BodyVelocity * _deltaTime;
			}

			// The same sqrt(dt) scaling used for sensor body accelerations.
			BodyAcceleration  = (BodyVelocity - _previousVelocity) / Mathf.Sqrt(_deltaTime);
			
			// Exits before moving the hips if the position became NaN.
			if (!SelfTest()) { return;}

			hips.position = BodyPosition;
			CenterOfGravity   = BodyPosition + Param.cogOffset;
		}

		/// <summary>
		/// Sets each contact's lock and returns the weighted hip position implied by the locked
		/// contacts, with the lowest locked contact weighted 20 and the rest 1. locks is increased
		/// once per locked contact.
		/// </summary>
		private Vector3 DealWithContacts(Vector3 hipZero, ref int locks)
		{
			Vector3 contactZError   = Vector3.zero;
			Vector2 contactweights = Vector2.zero;

			if (Contacts != null && (!Param.DontDoLocks) && Param.UseContacts)
			{
				int Closest = 0;
				float closestScore = 100000.0f;
				
				for (int j = 0; j < Contacts.Length; ++j)
				{
					_contactProbabilities[j].Update(Vector3.zero);

					if (Param.setlocks)
					{
						// Parameter mode reads per-label values and thresholds them to 0 or 1.
						switch (Contacts[j].Label)
						{
							case "LeftBall":
								Contacts[j].locked = (Param.LeftBall);
							break;
						
							case "LeftHeel":
								Contacts[j].locked = (Param.LeftHeel);
							break;
						
							case "RightBall":
								Contacts[j].locked = (Param.RightBall);
							break;
						
							case "RightHeel":
								Contacts[j].locked = (Param.RightHeel);
								break;
							// Unknown labels get a random value before thresholding.
							default:
								Contacts[j].locked = UnityEngine.Random.value;
							break;
						}

						Contacts[j].locked = (Contacts[j].locked > Param.PredictionThresh) ? 1 : 0;
					}
					else
					{
						Vector3 cp = Contacts[j].WorldPoint();
					
						// Contacts with negative right belong to the left foot.
						int sensor_index = Contacts[j].right < 0 ? Leftfootindex : Rightfootindex;
						var CachedAccel = Sensors[sensor_index].AccelerationInPoint(cp);
					
					
						_contactProbabilities[j].Update(CachedAccel);
						// Locks after more than five consecutive frames with acceleration under
						// 0.02 at the contact.
						Contacts[j].Locking(CachedAccel.magnitude < 0.02f);
					}
					
					if(Contacts[j].locked==1.0f && Contacts[j].Position.y < closestScore){
						Closest = j;
						closestScore = Contacts[j].Position.y;
					}
				}

				for (int j = 0; j < Contacts.Length; ++j)
				{
					if (Mathf.RoundToInt(Contacts[j].locked) == 1)
					{
						// Locked contacts are put on floor level 0 for their next
						// SetModelPosition.
						Contacts[j].SetFloor(0);
						
						Vector3 cp      = Contacts[j].WorldPoint();
						Vector3 error   = hipZero - cp;
						Vector3 correct = Contacts[j].Position + error;

						float weight = (j == Closest) ? 20.0f : 1.0f;
						locks += 1;

						contactZError += correct * weight;
						contactweights += new Vector2(weight, weight);
					}
				}
			}

			// With no locked contact the weights stay zero and these divisions give non-finite
			// values.
			return new Vector3(contactZError.x / contactweights.x, contactZError.y / contactweights.y, contactZError.z / contactweights.x);
		}

		/// <summary>
		/// Draws a debug panel and picks the sensor within 16 px of the mouse, keeping the previous
		/// pick otherwise. Public fields of that sensor are listed through reflection.
		/// </summary>
		public void OnGUI()
		{
			if (Sensors == null)
			{
				return;
			}

			float closest = 100000;
			int index = Cursorselect;

			Camera cam = GuiCamera;
			var        mp     = (Vector2)Input.mousePosition;
			Vector3 spos = Vector2.zero;

			for (int i = 0; i < Sensors.Length; ++i)
			{
				var p  = (Vector2) cam.WorldToScreenPoint(Sensors[i].Position);
				float d = Vector3.Distance(mp, p);

				if (d < closest && d < 16)
				{
					closest = d;
					index = i;
					spos = p;
				}
			}

			// Written back to the static, so Draw highlights the same sensor.
			Cursorselect = index;
			
			var r = Sensors[index];
			spos.y = Screen.height - spos.y;
			
			GUILayout.BeginArea(new Rect(240, 90f, 500.0f, Screen.height - 80.0f));
			GUILayout.Label($"DynamicAction : {Param.action} : {Param.actionProbability:0.00} {Param.UseGaitLocks}");
			GUILayout.Label("Time : delta " + _deltaTime.ToString("0.000") + " current " + _currentTime.ToString("0.00") + " prev " + _previousTime.ToString("0.00"));
			GUILayout.Label($"Locks : Left:{Param.LeftFoot} Right:{Param.RightFoot}");
			GUILayout.Label($"Tracker Attached to :{Param.trackerAttachedToBone} {VP_weight:0.00}");
			GUILayout.Space(8.0f);
			
			
			var addrName = ((HumanBodyBones)Smartsuit.boneIndexforAddr(r.Addr)).ToString();
			var bytestr = BitConverter.ToString(new byte[]{r.Addr});
			GUILayout.Label(addrName+" "+ bytestr);

			// GetFields without flags returns public instance fields only, so private sensor state
			// is not listed.
			var infos = r.GetType().GetFields();

			foreach (var f in infos)
			{
				string str = "";
				if (f != null)
				{
					if (f.GetValue(r) != null)
					{
						if (f.GetValue(r) is Vector3)
						{
							str = ((Vector3) f.GetValue(r)).ToString("0.000");

						} else if (f.GetValue(r) is float)
						{
							str = ((float)f.GetValue(r)).ToString("0.000");
						}else if (f.GetValue(r) is Quaternion)
						{
							str = ((Quaternion) f.GetValue(r)).ToString("0.000");

						} else if (f.GetValue(r).GetType().GetInterfaces().Contains(typeof(System.Collections.IList)))
						{
							// Int arrays are printed comma-joined; other list types show an empty
							// value.
							if (f.GetValue(r).GetType().GetElementType() == typeof(int))
							{
								foreach (var i in (int[]) f.GetValue(r))
								{
									str += i+",";
								}
							}
						}
						else
						{
							str = f.GetValue(r).ToString();
						}

						GUILayout.Label(f.Name + " : " + str);
					}
				}
			}
			
			GUILayout.EndArea();
		}

		/// <summary>
		/// Draws debug rays and circles for body motion, landing zones and each sensor's links;
		/// vectors are divided by G for a readable length.
		/// </summary>
		public void Draw()
		{
			
			Vector3 p = Camera.main.transform.position;

			Debug.DrawRay(CenterOfGravity, BodyVelocity, Color.yellow);
			Debug.DrawRay(CenterOfGravity, _previousVelocity, Color.green);
			Debug.DrawRay(CenterOfGravity, _nextFreeVelocity, Color.magenta);
			Debug.DrawRay(Jalvorix.Physics.ShootBallReachLevel(CenterOfGravity, BodyVelocity, 0, drawit: true),
			              new Vector3(BodyVelocity.x, 0.0f, BodyVelocity.z).normalized * 0.25f, Color.yellow);

			Jalvorix.Draw.Circle(LandingZone, Vector3.up, 0.2f, Color.gray);
			Jalvorix.Draw.Circle(SupportedZone, Vector3.up, 0.15f, Color.blue);
			Jalvorix.Draw.Circle(LandingSpace, Vector3.up, LandingSpace.w + 0.25f, Color.magenta.Alpha(0.2f));

			if (Param.trackerAttachedToBone != HumanBodyBones.LastBone)
			{
				Debug.DrawRay(Param.trackerBonePosition, Vector3.up, Color.magenta );
			}

			if (Sensors == null)
			{
				return;
			}

			for (int i = 0; i < Sensors.Length; ++i)
			{
				Vector3 v  = Sensors[i].Position;
				
				Quaternion q = _filteredActor.Actor.Bone(Sensors[i].humanBodyBone).rotation;
				
				Debug.DrawRay(v, Sensors[i].acceleration /G, Sensors[i].overflowing? Color.black: Color.cyan);

				if (Cursorselect == i)
				{
					Debug.DrawRay(v, Sensors[i].Velocity / G, Sensors[i].usingModel ? Color.red : Color.yellow);
				}

				byte addr = Sensors[i].Addr;
				if (addr == (int)BodyAddress.LeftFoot || addr == (int)BodyAddress.RightFoot)
				{
					// Foot axes are turned ±90° about vertical.
					q *= Quaternion.Euler(0,addr == (int)BodyAddress.LeftFoot ?-90:90,0);
				}
				
				var raycamera = p - v;
				if (Sensors[i].weight.sqrMagnitude > 0.0f && i == Cursorselect)
				{
					Jalvorix.Draw.Circle(v, raycamera, Sensors[i].Velocity.magnitude / G, Sensors[i].usingModel ? Color.red : Color.yellow);
					if (!Sensors[i].usingModel)
					{
						Jalvorix.Draw.Circle(v, raycamera, Sensors[i].modelVelocity.magnitude / G, Color.red.Alpha(0.2f));
					}

					Jalvorix.Draw.Circle(v, raycamera, Mathf.Min((Sensors[i].weight.sqrMagnitude / 20.0f) * 0.01f, 0.25f), Color.green);
				}

				if (Cursorselect  == i)
				{
					Debug.DrawLine(v, Sensors[i].UnAlignedPosition, Color.gray);
				}
				Debug.DrawRay(Sensors[i].UnAlignedPosition, Sensors[i].Velocity / G, Color.yellow);
				
				Debug.DrawRay(Sensors[i].UnAlignedPosition, Sensors[i].modelVelocity / G, Color.red);

				Vector3 sensorPos = Sensors[i].UnAlignedPosition;
				var bone = _filteredActor.Actor.Bone(Sensors[i].humanBodyBone);
				var pw = PositionOfSensor(addr);
				var offset = bone.position - pw;
				sensorPos += offset;
				
				Color deltaColor = Color.white.Alpha(i == Cursorselect ? 1 : 0.25f);
				
				for (int j = 0; j < Sensors[i].ConnectedSensors.Length; j++)
				{
					int jsid = Sensors[i].ConnectedSensors[j].Id;
					var sens = Sensors[i].ConnectedSensors[j];
					if (jsid >= 0)
					{
						var boneJoint = _filteredActor.Actor.Bone(Sensors[i].ConnectedSensors[j].Joint);

						if (boneJoint == null)
						{
							Debug.Log(Sensors[i].ConnectedSensors[j].Joint+" is not set "+j+" of "+Sensors[i].humanBodyBone);
						}
						else
						{
							var boneToJoint = boneJoint.position - bone.position;
							var pw2 = PositionOfSensor(Sensors[jsid].Addr);
							var connectedToJoint = boneJoint.position - pw2;
							var connectedJoint = Sensors[jsid].UnAlignedPosition + connectedToJoint;

							Debug.DrawLine(Sensors[i].UnAlignedPosition, sensorPos + boneToJoint, deltaColor);
							
							float W = WeightOfSensor(Sensors[i].Addr, Sensors[jsid].Addr);
							
							// The ant line reaches from the sensor toward its neighbour by the
							// link weight.
							Jalvorix.Draw.LineWithAnts(Sensors[i].UnAlignedPosition, Vector3.Lerp(Sensors[i].UnAlignedPosition,Sensors[jsid].UnAlignedPosition, W), Color.green);
							
							// Slack is drawn at half its value as a circle at the neighbour's
							// joint guess.
							Jalvorix.Draw.Circle(connectedJoint, raycamera, sens.Slack/2.0f, Color.blue.Alpha(i == Cursorselect ? 1 : 0.25f));

						}
					}
				}

				if (Sensors[i].Lockable)
				{
					Debug.DrawRay(Sensors[i].UnAlignedPosition, Sensors[i].MonkeyModel.Velocity/G, Color.yellow.Alpha(0.5f));
					Debug.DrawRay(Sensors[i].UnAlignedPosition, Sensors[i].MonkeyModel.Acceleration/G, Color.cyan.Alpha(0.5f));
					
					Jalvorix.Draw.Axis(v, Sensors[i].UnityQuaternion, 0.05f);
				}

				
				if (i== Cursorselect)
				{
					Debug.DrawRay(Sensors[i].BodyPosition, Sensors[i].BodyAcceleration*0.1f, Color.cyan);
				}

				Jalvorix.Draw.Circle(Jalvorix.Physics.ShootBallReachLevel(Sensors[i].BodyPosition, Sensors[i].BodyVelocity, Sensors[i].level), Vector3.up, 0.02f,
				            (Cursorselect == i ? Color.magenta : Color.cyan).Alpha(0.5f));
			}
		}
		
		/// <summary>
		/// With contacts enabled, each contact is drawn as a cube when locked and a sphere
		/// otherwise; without contacts, each foot is drawn at ground height.
		/// </summary>
		public void DrawGizmo(BodyModelParam paramOther)
		{
			Quaternion alignedSymbolResting = Quaternion.LookRotation(Vector3.down, Vector3.forward);

			if (Param.UseContacts && Contacts != null)
			{
				for (int j = 0; j < Contacts.Length; ++j)
				{
					Vector3 p = Contacts[j].WorldPoint();
				
					// Parameter mode shows the value from Param.Lock; otherwise the contact's own
					// lock flag.
					float locked = Param.setlocks ? Param.Lock(Contacts[j].Label): Contacts[j].locked;
					Color color = (Contacts[j].right > 0) ? Jalvorix.Colors.Filter.Walk_RightFootTrack : Jalvorix.Colors.Filter.Walk_LeftFootTrack;
					Vector3 size  = Vector3.one * (Contacts[j].radius * 4.0f);

					GizmoDrawer.Shape shape = locked > 0.5f
						? GizmoDrawer.Shape.Cube
						: GizmoDrawer.Shape.Sphere;

					GizmoDrawer.DrawGizmo(Param.GizmoPrefix + Contacts[j].Label, p, alignedSymbolResting, size, color, shape);
				}
			}

			if (!Param.UseContacts)
			{
				for (int i = 0; i < Sensors.Length; ++i)
				{
					if (Sensors[i].Lockable)
					{
						// Placed just above height 0.
						Vector3 position = Sensors[i].monkeyPosition;
						position.y = 0.002f;
						GizmoDrawer.Shape shape = (Sensors[i].locked) ? GizmoDrawer.Shape.Cube : GizmoDrawer.Shape.Sphere;
						GizmoDrawer.DrawGizmo(Param.GizmoPrefix + Sensors[i].Addr, position, alignedSymbolResting, Vector3.one * 0.4f, Jalvorix.Colors.Red, shape);
					}
				}
			}
		}
		
		/// <summary>
		/// Finds the sensor point on the skeleton. It tries a cached transform first, then a child
		/// of the bone whose name has "IMU_0x" plus the address as hex (0x22 gives IMU_0x22).
		/// Failing both, it uses a fixed offset in bone space for the address, or the origin when
		/// there is no bone.
		/// </summary>
		private Vector3 PositionOfSensor(int addr) {
			if (IndexAddressMap != null) {
				int sensorIndex = GetIndexOfAddress((BodyAddress) addr);	
				// Reallocating the cache drops every stored transform, which are then found again
				// by name.
				if (sensorPositionCache == null || sensorPositionCache.Length < sensorIndex) {
					sensorPositionCache = new Transform[Sensors.Length];
				}
				if (sensorPositionCache[sensorIndex] != null) {
					return sensorPositionCache[sensorIndex].position;
				}
			}
			
			var           bone   = (HumanBodyBones)Smartsuit.boneIndexforAddr(addr);
			var           t      = _filteredActor.Actor.Bone(bone);

		    if (t) {
				if (t.childCount > 0)
				{
					// look for a child named after the sensor
					var me = "IMU_0x" + BitConverter.ToString(new[] {(byte) addr});
					for (int i = 0; i < t.childCount; i++) {
						var child = t.GetChild(i);
						if (child.name.Contains(me)) {
							int sensorIndex; 
							// Only caches when the address resolves to a sensor slot.
							if (TryGetIndexOfAdress((BodyAddress)addr, out sensorIndex))
								sensorPositionCache[sensorIndex] = child;
							return child.position;
						}
					}
				}
				
				// Offsets are given in centimetres and divided by 100, e.g. LeftHip becomes
				// (-0.15, 0.15, -0.04) in bone space.
				var localPositionOffset = Vector3.zero;
				switch (addr) {
					case (int)BodyAddress.LeftHip:	localPositionOffset = new Vector3(-15, 15, -4) / 100; break;
					case (int)BodyAddress.RightHip:	localPositionOffset = new Vector3( 15, 15, -4) / 100; break;

					case  (int)BodyAddress.LeftChest: localPositionOffset = new Vector3(-11, -10, -8) / 100; break;
					case  (int)BodyAddress.RightChest: localPositionOffset = new Vector3( 11, -10, -8) / 100; break;
					
					case (int)BodyAddress.LeftShoulder:
					case (int)BodyAddress.RightShoulder:  localPositionOffset = new Vector3(0, -8, -6) / 100; break;

					case (int)BodyAddress.LeftFoot:
					case (int)BodyAddress.RightFoot: localPositionOffset = new Vector3(0, -10, 1.5f) / 100; break;
					
					case  (int)BodyAddress.LeftHand:
					case  (int)BodyAddress.RightHand: localPositionOffset = new Vector3(0, -6, -3)/100; break;

					// Other addresses sit halfway toward the first child, shifted back by a
					// quarter of that half-offset's height.
					default:
						if (t.childCount > 0) {
							localPositionOffset = t.GetChild(0).localPosition/2.0f;
							localPositionOffset.z -= Mathf.Abs(localPositionOffset.y)/4.0f;
						}

						break;
				}

				return t.TransformPoint(localPositionOffset);
			}
			
			return Vector3.zero;
		}
		
		/// <summary>
		/// Shared by all instances and filled on first use.
		/// </summary>
		private static Camera _camera;
		/// <summary>
		/// Transforms of named sensor children, indexed by sensor slot.
		/// </summary>
		private UnityEngine.Transform[] sensorPositionCache;

		private static Camera GuiCamera
		{
			get {
				if (_camera == null) {
					_camera = Camera.main;
				}
				return _camera;
			}
		}
	}
}
