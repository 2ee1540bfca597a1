/*
 * Turns this object to RotationFrom when collapsed and RotationTo when expanded, and subclasses
 * supply IsExpanded. Start sets the rotation directly. After that, Update compares the rotation
 * with the target each frame and starts an iTween RotateTo when they differ. AnimationComplete
 * then snaps to the exact target and clears the running flags.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Serialization;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.UI
{
    public abstract class RotateAnimation : MonoBehaviour
    {
        [FormerlySerializedAs("rotationFrom")]
        public Vector3 RotationFrom;

        [FormerlySerializedAs("rotationTo")]
        public Vector3 RotationTo;

        [FormerlySerializedAs("animationTime")]
        public float AnimationTime = .3f;
        [FormerlySerializedAs("ease")]
        public iTween.EaseType Ease = iTween.EaseType.easeOutCubic;

        protected abstract bool IsExpanded { get; }

        private bool _maximizing;
        private bool _minimizing;

        private void Start()
        {
            transform.eulerAngles = IsExpanded ? RotationTo : RotationFrom;
        }

        private void OnStateChange(bool value)
        {
            _maximizing = value;
            _minimizing = !value;
            iTween.StopByName("rotateAnimationBool_" + gameObject.GetInstanceID());
            iTween.RotateTo(gameObject, iTween.Hash(
                "name", "rotateAnimationBool_" + gameObject.GetInstanceID(),
                "rotation", value ? RotationTo : RotationFrom,
                "time", AnimationTime,
                "onupdatetarget", gameObject,
                "oncompletetarget", gameObject,
                "oncomplete", nameof(AnimationComplete),
                "easetype", Ease
            ));
        }

        private void Update()
        {
            // While a turn runs, no new one starts, so a state change made mid-turn is handled
            // only after AnimationComplete.
            if (_minimizing || _maximizing)
            {
                return;
            }

            var currentRotation = IsExpanded ? RotationTo : RotationFrom;
            // Comparing as quaternions avoids false mismatches between Euler triples for the same
            // orientation, such as (0,360,0) and (0,0,0).
            if (Quaternion.Angle(transform.rotation, Quaternion.Euler(currentRotation)) > 0f)
            {
                OnStateChange(IsExpanded);
            }
        }

        private void UpdateSize(float val)
        {
        }

        private void AnimationComplete()
        {
            transform.rotation = Quaternion.Euler(IsExpanded ? RotationTo : RotationFrom);
            _maximizing = false;
            _minimizing = false;
        }
    }
}
