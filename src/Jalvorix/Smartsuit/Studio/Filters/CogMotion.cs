/*
 * Follows one tracked point per frame and decides when a lock held on it should end.
 * UpdateVelocity turns each measured position into three velocities smoothed at different rates
 * plus an acceleration, while Step extrapolates under gravity when no measurement arrives; both
 * finish in Age, which counts down the lock cooldown and ramps weight. The ValidateAgainst
 * overloads test the latest Change for reversals, peaks and drops and only clear the lock, via
 * TrySetLock. DetectUnlocks feeds Monkey2point0, a foot rolled about its ground contact, into
 * UpdateVelocity and ValidateAgainst.
 */
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public struct CogMotion
    {
        const bool verbose = false;
        const float G = 9.80665f;
        /// <summary>
        /// Rolling-contact foot model kept by Monkey2point0; previousRelativeConctact is in the
        /// foot's local frame, and Contact has y = 0 after each update.
        /// </summary>
        public struct MonkeyData
        {
            public Vector3 Position;
            public Vector3 previousRelativeConctact;
            public Vector3 Contact;
            public Vector3 Velocity;
            public Vector3 Acceleration;
            public Vector3 CogPosition;
            public Vector3 CogVelocity;
        }

        public string name;
        public float weight;
        public float fade;

        //Center of pressure
        public float _deltaTime;
        public Vector3 prevPoint;
        public Vector3 nextPoint;
        /// <summary>
        /// Velocities are per-frame displacements chasing the latest change, with smoothing time
        /// 0.08 here, 0.03 for sharp and 0.16 for soft.
        /// </summary>
        public Vector3 velocity;
        public Vector3 sharpVelocity;
        Vector3 sharpSmooth;
        public Vector3 softVelocity;
        Vector3 softSmooth;
        Vector3 smooth;
        public Vector3 acceleration;
        public int steps;
        /// <summary>
        /// Age calls left before TrySetLock may change locked again; direction_cooldown is a
        /// separate 12-call hold-off after a reversal.
        /// </summary>
        public int cooldown;
        int direction_cooldown;

        /// <summary>
        /// Gravity as a per-frame change of displacement: with _deltaTime 0.01 this is 0.0001 ×
        /// 9.80665 ≈ 0.00098.
        /// </summary>
        float gravityconstant => _deltaTime * _deltaTime * G;

        public bool locked;
        public bool previouslockstate;
        public float dotToMotion;
        public float W => weight * fade;

        public Vector3 limpPos;
        public Vector3 limpsmooth;
        public float limpspeed;
        public float noise;
        public LineBuffer line;
        public string msg;

        public MonkeyData MonkeyModel;

        /// <summary>
        /// True when the lag to a smoothed copy of position has shrunk since the last call and is
        /// under 0.05; after LimpReset the stored lag is 0, so the first call returns false.
        /// </summary>
        public bool LimpSlowed(Vector3 position) {
            this.limpPos = Vector3.SmoothDamp(limpPos, position, ref limpsmooth, 0.03f, 0.2f, 0.01f);
            float distance = Vector3.Distance(position, limpPos);
            bool result = distance < this.limpspeed && distance < 0.05f;
            this.limpspeed = distance;
            return result;
        }

        public void LimpReset(Vector3 position) {
            this.limpPos = position;
            this.limpsmooth = Vector3.zero;
            this.limpspeed = 0.0f;
        }

        public Vector3 Prediction()
        {
            return nextPoint + sharpVelocity + acceleration;
        }

        public void Step()
        {
            nextPoint.x += sharpVelocity.x;
            nextPoint.y += sharpVelocity.y;
            nextPoint.z += sharpVelocity.z;

            acceleration = new Vector3(0, -gravityconstant, 0);
            if (sharpVelocity.y < 0)
                acceleration.y *= 1.5f;

            velocity.y += acceleration.y;
            sharpVelocity.y += acceleration.y;
            softVelocity.y += acceleration.y;

            // Makes Change equal the smoothed velocity after a step, so the validators see the
            // predicted motion.
            prevPoint = nextPoint - velocity;

            steps++;
            Age();
        }

        public void UpdateVelocity(Vector3 newPoint, int framenumber = 0)
        {
            Vector3 lastchange = Change;
            prevPoint = nextPoint;
            nextPoint = newPoint;

            var change = Vector3.ClampMagnitude(nextPoint - prevPoint, 1.25f);
            // 0 when the direction holds, 1 on a full reversal.
            float noise = Vector3.Angle(lastchange, change) / 180.0f;
            // Caps upward displacement at 0.03 per frame for the velocity smoothing only;
            // acceleration below uses the unclamped Change.
            change.y = Mathf.Clamp(change.y, -10, 0.03f);
            float t = 0.5f;
            velocity = Vector3.SmoothDamp(velocity, change, ref smooth, 0.08f, t, this._deltaTime);
            sharpVelocity = Vector3.SmoothDamp(sharpVelocity, change, ref sharpSmooth, 0.03f, t, this._deltaTime);
            softVelocity = Vector3.SmoothDamp(softVelocity, change, ref softSmooth, 0.16f, t, this._deltaTime);

            this.noise = Mathf.Lerp(this.noise, noise, 0.25f);
            // Moves halfway toward the newest change in displacement: a jump of 0.02 from zero
            // acceleration gives 0.01.
            acceleration = Vector3.Lerp(acceleration, Change - lastchange, 0.5f);
            Age();
        }

        /// <summary>
        /// Sets _deltaTime to 0.01, which Monkey2point0 divides by, so call this on a fresh struct
        /// first; direction_cooldown, noise, the limp fields and MonkeyModel keep their values.
        /// </summary>
        public void Reset(Vector3 r)
        {
            locked = false;
            velocity = Vector3.zero;
            smooth = Vector3.zero;
            sharpVelocity = Vector3.zero;
            sharpSmooth = Vector3.zero;
            softVelocity = Vector3.zero;
            softSmooth = Vector3.zero;
            acceleration = Vector3.zero;
            prevPoint = r;
            nextPoint = r;
            weight = 0;
            cooldown = 0;
            Debug.DrawLine(Vector3.zero, r, Color.blue, 1.0f);
            this._deltaTime = 0.01f;
        }

        public Vector3 Change => nextPoint - prevPoint;

        public void Age()
        {
            if (cooldown > 0)
                cooldown -= 1;
            // Locked weight climbs 0.075 per call and reaches 1 on the 14th (13 × 0.075 = 0.975),
            // while any unlocked call drops it straight to 0.
            weight = Mathf.Clamp01(weight + (locked ? 0.075f : -1.0f));
        }

        /// <summary>
        /// Ignored during cooldown; any accepted call, even one that keeps the same state, restarts
        /// the two-call cooldown.
        /// </summary>
        public void TrySetLock(bool set)
        {
            if (cooldown == 0)
            {
                this.locked = set;
                cooldown = 2;
            }
        }

        public float CurrentDot => Vector3.Dot(Change.normalized, velocity.normalized);

        /// <summary>
        /// True once per transition; a second call with no lock change in between returns false.
        /// </summary>
        public bool DidChangeState()
        {
            bool didchange = previouslockstate;
            this.previouslockstate = this.locked;
            return didchange != this.locked;
        }

        /// <summary>
        /// Only unlocks, never locks, and each unlock is dropped if the cooldown is still running.
        /// </summary>
        public void ValidateAgainst(ref CogMotion motion, int frame)
        {
            msg = "";
            this.fade = 1;
            dotToMotion = Vector3.Dot(Change, motion.sharpVelocity);

            string debug = name;
            if (direction_cooldown > 0)
                direction_cooldown -= 1;

            // 1 when falling, -1 when rising; an absolute value under 0.7 puts the step more than
            // about 45.6 degrees from vertical.
            float dotdown = Vector3.Dot(Vector3.down, Change.normalized);

            // This point drops while the other rises faster than _deltaTime per frame.
            if (Change.y < -0.001f && motion.velocity.y > _deltaTime)
            {
                TrySetLock(false);
                debug += " :: Upmotion ";
            }
            else
            {
                if (direction_cooldown == 0)
                {
                    // A cosine under 0.2 means the newest step turns more than about 78 degrees
                    // from the soft velocity.
                    bool validchange = Vector3.Dot(Change.normalized, softVelocity.normalized) < 0.2f;
                    if (validchange && Mathf.Abs(dotdown) < 0.7f)
                    {
                        debug += " :: Change of direction ";
                        direction_cooldown = 12;
                        TrySetLock(false);
                        goto forward;
                    }
                }

                // Rising but slowing harder than gravity alone, with displacement opposing
                // acceleration.
                if (Vector3.Dot(Change, acceleration) < 0 && sharpVelocity.magnitude > 0.015f && sharpVelocity.y > 0 && acceleration.y < -gravityconstant)
                {
                    debug += " :: JumpPeak ";
                    TrySetLock(false);
                }
                else if (Mathf.Abs(dotdown) < 0.7f && sharpVelocity.magnitude > 0.01f && acceleration.magnitude > 0.005f)
                {
                    debug += " :: SpeedPeak ";
                    TrySetLock(false);
                }
                else if (dotdown > 0.55f && acceleration.magnitude > 0.001f && sharpVelocity.y > 0.0f)
                {
                    TrySetLock(false);
                    debug += " :: downmotion ";
                }
            }
            forward:
            if (debug != name)
            {
                debug = debug + " :: on frame " + frame;
                msg = debug + "\n" + Change.ToString("0.000") + "\n";
            }
        }

        public void ValidateAgainst(Vector3 FreeVelocity, int frame)
        {
            msg = "";
            this.fade = 1;

            // Only a locked point is checked, so in this overload direction_cooldown counts down
            // only while locked.
            if (!locked)
                return;

            string debug = name;
            if (direction_cooldown > 0)
                direction_cooldown -= 1;

            float dotdown = Vector3.Dot(Vector3.down, Change.normalized);

            // Unlike the other overload, a reversal here also needs a step longer than 0.005 that
            // moves downward, and there is no Upmotion case.
            if (direction_cooldown == 0 && Change.magnitude > 0.005f)
            {
                bool validchange = Vector3.Dot(Change.normalized, softVelocity.normalized) < 0.2f;
                if (validchange && Mathf.Abs(dotdown) < 0.7f && Change.y < 0)
                {
                    debug += " :: Change of direction ";
                    direction_cooldown = 12;
                    TrySetLock(false);
                    goto forward;
                }
            }

            if (Vector3.Dot(Change, acceleration) < 0 && sharpVelocity.magnitude > 0.015f && sharpVelocity.y > 0 && acceleration.y < -gravityconstant)
            {
                debug += " :: JumpPeak ";
                TrySetLock(false);
            }
            else if (Mathf.Abs(dotdown) < 0.7f && sharpVelocity.magnitude > 0.01f && acceleration.magnitude > 0.005f)
            {
                debug += " :: SpeedPeak ";
                TrySetLock(false);
            }
            else if (dotdown > 0.55f && acceleration.magnitude > 0.001f && sharpVelocity.y > 0.0f)
            {
                TrySetLock(false);
                debug += " :: downmotion ";
            }
            
            forward:
            debug = debug + " :: on frame " + frame;
            msg = debug + "\n" + Change.ToString("0.000") + "\n";
        }

        /// <summary>
        /// Returns true only when this call moved locked from true to false.
        /// </summary>
        public bool DetectUnlocks(Collider footCollider, Vector3 Cog, int framenumber = 0)
        {
            bool wasLocked = this.locked;
            var estimatedFreeVelocity = MonkeyModel.CogVelocity + Vector3.down * G * 0.01f;
            Monkey2point0(footCollider, Cog);

            UpdateVelocity(MonkeyModel.CogPosition, 0);
            ValidateAgainst(estimatedFreeVelocity, framenumber);

            return !this.locked && wasLocked;
        }

        public void Monkey2point0(Collider footCollider, Vector3 Cog)
        {
            var trans = footCollider.transform;
            var collisionPoint = Jalvorix.Physics.LowestPointOnCollider(footCollider);
            // Previous contact offset turned by the current rotation; subtracting it from the old
            // contact gives a foot position that keeps that contact still.
            var contactOffset = trans.rotation * MonkeyModel.previousRelativeConctact;
            var prevcontact = MonkeyModel.Contact;
            Vector3 newcontact = prevcontact - contactOffset;
            var contactpoint = collisionPoint - trans.position;
            prevcontact = newcontact + contactpoint;
            // Pins the new contact to the ground plane, then places the foot so that contact sits
            // under it; the raw foot position enters only as an offset.
            prevcontact.y = 0;
            newcontact = prevcontact - contactpoint;
            Vector3 previousvelocity = MonkeyModel.Velocity;
            MonkeyModel.Velocity = (newcontact - MonkeyModel.Position) / _deltaTime;
            MonkeyModel.Acceleration = (MonkeyModel.Velocity - previousvelocity) / _deltaTime;
            MonkeyModel.Contact = prevcontact;
            MonkeyModel.Position = newcontact;
            // Stored in foot-local space so the next call can turn it by the new rotation.
            MonkeyModel.previousRelativeConctact = Quaternion.Inverse(trans.rotation) * contactpoint;

            var cogRelative = Cog - trans.position;
            var result = MonkeyModel.Position + cogRelative;
            MonkeyModel.CogVelocity = (result - MonkeyModel.CogPosition) / _deltaTime;
            MonkeyModel.CogPosition = result;
        }

        public string Values()
        {
            return "";
        }

        public void PostValidate(ref CogMotion motion, int frame)
        {
        }

        private Vector3 EstrimatedDropPoint()
        {
            return Jalvorix.Physics.ShootBallReachLevel(this.prevPoint, this.velocity, level: 0.0f);
        }
    }
}
