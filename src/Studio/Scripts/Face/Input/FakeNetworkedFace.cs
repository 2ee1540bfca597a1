using System.Net;
using System.Net.Sockets;
using System.Text;
using Studio.Scripts.Definitions.Face;
using UnityEngine;

namespace Studio.Scripts.Face.Input
{
    public class FakeNetworkedFace : MonoBehaviour
    {
        /// <summary>
        /// Created in OnEnable and disposed in OnDisable, so it exists only while the component is
        /// enabled.
        /// </summary>
        private UdpClient _client;
        /// <summary>
        /// The message actually sent; its values carry over between frames and move part of the way
        /// toward targetFace each frame.
        /// </summary>
        private FaceInput fakeFace;
        /// <summary>
        /// Goal values, redrawn once per second by ChangeTargetFace and read by the easing; this
        /// object itself is never sent.
        /// </summary>
        private FaceInput targetFace;


        /// <summary>
        /// When set, logs a line every frame before sending.
        /// </summary>
        [SerializeField] private bool _debug;
        /// <summary>
        /// Whole seconds of Time.time at the last target change; because it starts at 0, the first
        /// targets are drawn once Time.time reaches 1 s.
        /// </summary>
        private int lastSecondUpdated = 0;

        /// <summary>
        /// Builds a fresh message on each enable, so re-enabling restarts every value from its
        /// default; faceId comes from the GameObject's instance ID, giving each simulated face its
        /// own identifier.
        /// </summary>
        private void OnEnable()
        {
            _client = new UdpClient();
            fakeFace = new FaceInput()
            {
                type = "Face",
                version = 1,
                provider = "fake",
                faceId = gameObject.GetInstanceID().ToString()
            };
        }

        /// <summary>
        /// Releases the socket; Unity does not call LateUpdate on a disabled component, so no send
        /// follows.
        /// </summary>
        private void OnDisable()
        {
            _client.Dispose();
        }

        /// <summary>
        /// Each frame: redraw targets if a new second began, stamp the time, ease every shape, then
        /// send one datagram, so the send rate equals the frame rate.
        /// </summary>
        private void LateUpdate()
        {
            if (_debug) Debug.Log("Sending");

            // Truncating to int turns continuous time into a seconds counter; going from 2.98 to
            // 3.01 changes it from 2 to 3 and triggers exactly one redraw, done before the easing
            // so the new targets apply this same frame.
            if (lastSecondUpdated != (int) Time.time)
            {
                lastSecondUpdated = (int) Time.time;
                ChangeTargetFace();
            }


            // Time.time is seconds since the game started, not a wall-clock time.
            fakeFace.timestamp = Time.time;

            // Each shape eases exponentially: Mathf.Lerp moves it by deltaTime times the remaining
            // gap, with t clamped to 0..1. At 50 fps (deltaTime 0.02) a value of 0 with target 80
            // becomes 1.6, then about 3.17, covering roughly 63% of the gap per second, so values
            // seldom reach a target before it is redrawn.
            fakeFace.eyeBlinkLeft = Mathf.Lerp(fakeFace.eyeBlinkLeft, targetFace.eyeBlinkLeft, Time.deltaTime);
            fakeFace.eyeLookDownLeft = Mathf.Lerp(fakeFace.eyeLookDownLeft, targetFace.eyeLookDownLeft, Time.deltaTime);
            fakeFace.eyeLookInLeft = Mathf.Lerp(fakeFace.eyeLookInLeft, targetFace.eyeLookInLeft, Time.deltaTime);
            fakeFace.eyeLookOutLeft = Mathf.Lerp(fakeFace.eyeLookOutLeft, targetFace.eyeLookOutLeft, Time.deltaTime);
            fakeFace.eyeLookUpLeft = Mathf.Lerp(fakeFace.eyeLookUpLeft, targetFace.eyeLookUpLeft, Time.deltaTime);
            fakeFace.eyeSquintLeft = Mathf.Lerp(fakeFace.eyeSquintLeft, targetFace.eyeSquintLeft, Time.deltaTime);
            fakeFace.eyeWideLeft = Mathf.Lerp(fakeFace.eyeWideLeft, targetFace.eyeWideLeft, Time.deltaTime);

            // Right-eye, jaw, mouth, brow, cheek, nose and tongue shapes below all use the same
            // per-frame easing.
            fakeFace.eyeBlinkRight = Mathf.Lerp(fakeFace.eyeBlinkRight, targetFace.eyeBlinkRight, Time.deltaTime);
            fakeFace.eyeLookDownRight =
                Mathf.Lerp(fakeFace.eyeLookDownRight, targetFace.eyeLookDownRight, Time.deltaTime);
            fakeFace.eyeLookInRight = Mathf.Lerp(fakeFace.eyeLookInRight, targetFace.eyeLookInRight, Time.deltaTime);
            fakeFace.eyeLookOutRight =
                Mathf.Lerp(fakeFace.eyeLookOutRight, targetFace.eyeLookOutRight, Time.deltaTime);
            fakeFace.eyeLookUpRight = Mathf.Lerp(fakeFace.eyeLookUpRight, targetFace.eyeLookUpRight, Time.deltaTime);
            fakeFace.eyeSquintRight = Mathf.Lerp(fakeFace.eyeSquintRight, targetFace.eyeSquintRight, Time.deltaTime);
            fakeFace.eyeWideRight = Mathf.Lerp(fakeFace.eyeWideRight, targetFace.eyeWideRight, Time.deltaTime);

            fakeFace.jawForward = Mathf.Lerp(fakeFace.jawForward, targetFace.jawForward, Time.deltaTime);
            fakeFace.jawLeft = Mathf.Lerp(fakeFace.jawLeft, targetFace.jawLeft, Time.deltaTime);
            fakeFace.jawRight = Mathf.Lerp(fakeFace.jawRight, targetFace.jawRight, Time.deltaTime);
            fakeFace.jawOpen = Mathf.Lerp(fakeFace.jawOpen, targetFace.jawOpen, Time.deltaTime);

            fakeFace.mouthClose = Mathf.Lerp(fakeFace.mouthClose, targetFace.mouthClose, Time.deltaTime);
            fakeFace.mouthFunnel = Mathf.Lerp(fakeFace.mouthFunnel, targetFace.mouthFunnel, Time.deltaTime);
            fakeFace.mouthPucker = Mathf.Lerp(fakeFace.mouthPucker, targetFace.mouthPucker, Time.deltaTime);
            fakeFace.mouthLeft = Mathf.Lerp(fakeFace.mouthLeft, targetFace.mouthLeft, Time.deltaTime);
            fakeFace.mouthRight = Mathf.Lerp(fakeFace.mouthRight, targetFace.mouthRight, Time.deltaTime);
            fakeFace.mouthSmileLeft = Mathf.Lerp(fakeFace.mouthSmileLeft, targetFace.mouthSmileLeft, Time.deltaTime);
            fakeFace.mouthSmileRight = Mathf.Lerp(fakeFace.mouthSmileRight, targetFace.mouthSmileRight, Time.deltaTime);
            fakeFace.mouthFrownLeft = Mathf.Lerp(fakeFace.mouthFrownLeft, targetFace.mouthFrownLeft, Time.deltaTime);
            fakeFace.mouthFrownRight =
                Mathf.Lerp(fakeFace.mouthFrownRight, targetFace.mouthFrownRight, Time.deltaTime);
            fakeFace.mouthDimpleLeft =
                Mathf.Lerp(fakeFace.mouthDimpleLeft, targetFace.mouthDimpleLeft, Time.deltaTime);
            fakeFace.mouthDimpleRight =
                Mathf.Lerp(fakeFace.mouthDimpleRight, targetFace.mouthDimpleRight, Time.deltaTime);
            fakeFace.mouthStretchLeft =
                Mathf.Lerp(fakeFace.mouthStretchLeft, targetFace.mouthStretchLeft, Time.deltaTime);
            fakeFace.mouthStretchRight =
                Mathf.Lerp(fakeFace.mouthStretchRight, targetFace.mouthStretchRight, Time.deltaTime);
            fakeFace.mouthRollLower = Mathf.Lerp(fakeFace.mouthRollLower, targetFace.mouthRollLower, Time.deltaTime);
            fakeFace.mouthRollUpper = Mathf.Lerp(fakeFace.mouthRollUpper, targetFace.mouthRollUpper, Time.deltaTime);
            fakeFace.mouthShrugLower =
                Mathf.Lerp(fakeFace.mouthShrugLower, targetFace.mouthShrugLower, Time.deltaTime);
            fakeFace.mouthShrugUpper =
                Mathf.Lerp(fakeFace.mouthShrugUpper, targetFace.mouthShrugUpper, Time.deltaTime);
            fakeFace.mouthPressLeft = Mathf.Lerp(fakeFace.mouthPressLeft, targetFace.mouthPressLeft, Time.deltaTime);
            fakeFace.mouthPressRight =
                Mathf.Lerp(fakeFace.mouthPressRight, targetFace.mouthPressRight, Time.deltaTime);
            fakeFace.mouthLowerDownLeft =
                Mathf.Lerp(fakeFace.mouthLowerDownLeft, targetFace.mouthLowerDownLeft, Time.deltaTime);
            fakeFace.mouthLowerDownRight =
                Mathf.Lerp(fakeFace.mouthLowerDownRight, targetFace.mouthLowerDownRight, Time.deltaTime);
            fakeFace.mouthUpperUpLeft =
                Mathf.Lerp(fakeFace.mouthUpperUpLeft, targetFace.mouthUpperUpLeft, Time.deltaTime);
            fakeFace.mouthUpperUpRight =
                Mathf.Lerp(fakeFace.mouthUpperUpRight, targetFace.mouthUpperUpRight, Time.deltaTime);

            fakeFace.browDownLeft = Mathf.Lerp(fakeFace.browDownLeft, targetFace.browDownLeft, Time.deltaTime);
            fakeFace.browDownRight = Mathf.Lerp(fakeFace.browDownRight, targetFace.browDownRight, Time.deltaTime);
            fakeFace.browInnerUp = Mathf.Lerp(fakeFace.browInnerUp, targetFace.browInnerUp, Time.deltaTime);
            fakeFace.browOuterUpLeft = Mathf.Lerp(fakeFace.browOuterUpLeft, targetFace.browOuterUpLeft, Time.deltaTime);
            fakeFace.browOuterUpRight =
                Mathf.Lerp(fakeFace.browOuterUpRight, targetFace.browOuterUpRight, Time.deltaTime);

            fakeFace.cheekPuff = Mathf.Lerp(fakeFace.cheekPuff, targetFace.cheekPuff, Time.deltaTime);
            fakeFace.cheekSquintLeft = Mathf.Lerp(fakeFace.cheekSquintLeft, targetFace.cheekSquintLeft, Time.deltaTime);
            fakeFace.cheekSquintRight =
                Mathf.Lerp(fakeFace.cheekSquintRight, targetFace.cheekSquintRight, Time.deltaTime);

            fakeFace.noseSneerLeft = Mathf.Lerp(fakeFace.noseSneerLeft, targetFace.noseSneerLeft, Time.deltaTime);
            fakeFace.noseSneerRight = Mathf.Lerp(fakeFace.noseSneerRight, targetFace.noseSneerRight, Time.deltaTime);

            fakeFace.tongueOut = Mathf.Lerp(fakeFace.tongueOut, targetFace.tongueOut, Time.deltaTime);

            // The whole message, header fields and eased values, is serialized anew on every
            // frame.
            var json = JsonUtility.ToJson(fakeFace);
            var bytes = Encoding.UTF8.GetBytes(json);

            // The destination endpoint is rebuilt from the parsed address string on every call.
            _client.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Parse("127.0.0.1"), 55606));
        }

        /// <summary>
        /// Draws a new target for every blend shape; with integer arguments Unity's Random.Range
        /// excludes the maximum, so each target is a whole number from 0 to 99.
        /// </summary>
        private void ChangeTargetFace()
        {
            targetFace.eyeBlinkLeft = Random.Range(0, 100);
            targetFace.eyeLookDownLeft = Random.Range(0, 100);
            targetFace.eyeLookInLeft = Random.Range(0, 100);
            targetFace.eyeLookOutLeft = Random.Range(0, 100);
            targetFace.eyeLookUpLeft = Random.Range(0, 100);
            targetFace.eyeSquintLeft = Random.Range(0, 100);
            targetFace.eyeWideLeft = Random.Range(0, 100);

            targetFace.eyeBlinkRight = Random.Range(0, 100);
            targetFace.eyeLookDownRight = Random.Range(0, 100);
            targetFace.eyeLookInRight = Random.Range(0, 100);
            targetFace.eyeLookOutRight = Random.Range(0, 100);
            targetFace.eyeLookUpRight = Random.Range(0, 100);
            targetFace.eyeSquintRight = Random.Range(0, 100);
            targetFace.eyeWideRight = Random.Range(0, 100);

            targetFace.jawForward = Random.Range(0, 100);
            targetFace.jawLeft = Random.Range(0, 100);
            targetFace.jawRight = Random.Range(0, 100);
            targetFace.jawOpen = Random.Range(0, 100);

            targetFace.mouthClose = Random.Range(0, 100);
            targetFace.mouthFunnel = Random.Range(0, 100);
            targetFace.mouthPucker = Random.Range(0, 100);
            targetFace.mouthLeft = Random.Range(0, 100);
            targetFace.mouthRight = Random.Range(0, 100);
            targetFace.mouthSmileLeft = Random.Range(0, 100);
            targetFace.mouthSmileRight = Random.Range(0, 100);
            targetFace.mouthFrownLeft = Random.Range(0, 100);
            targetFace.mouthFrownRight = Random.Range(0, 100);
            targetFace.mouthDimpleLeft = Random.Range(0, 100);
            targetFace.mouthDimpleRight = Random.Range(0, 100);
            targetFace.mouthStretchLeft = Random.Range(0, 100);
            targetFace.mouthStretchRight = Random.Range(0, 100);
            targetFace.mouthRollLower = Random.Range(0, 100);
            targetFace.mouthRollUpper = Random.Range(0, 100);
            targetFace.mouthShrugLower = Random.Range(0, 100);
            targetFace.mouthShrugUpper = Random.Range(0, 100);
            targetFace.mouthPressLeft = Random.Range(0, 100);
            targetFace.mouthPressRight = Random.Range(0, 100);
            targetFace.mouthLowerDownLeft = Random.Range(0, 100);
            targetFace.mouthLowerDownRight = Random.Range(0, 100);
            targetFace.mouthUpperUpLeft = Random.Range(0, 100);
            targetFace.mouthUpperUpRight = Random.Range(0, 100);

            targetFace.browDownLeft = Random.Range(0, 100);
            targetFace.browDownRight = Random.Range(0, 100);
            targetFace.browInnerUp = Random.Range(0, 100);
            targetFace.browOuterUpLeft = Random.Range(0, 100);
            targetFace.browOuterUpRight = Random.Range(0, 100);

            targetFace.cheekPuff = Random.Range(0, 100);
            targetFace.cheekSquintLeft = Random.Range(0, 100);
            targetFace.cheekSquintRight = Random.Range(0, 100);

            targetFace.noseSneerLeft = Random.Range(0, 100);
            targetFace.noseSneerRight = Random.Range(0, 100);

            targetFace.tongueOut = Random.Range(0, 100);
        }
    }
}
