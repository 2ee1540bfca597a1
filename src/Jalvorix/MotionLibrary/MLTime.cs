/*
 * Provides a clock that advances only when EvolveTime or EvolveTimeSlightly is called, plus a
 * delta measured between reads of that clock.
 */
using UnityEngine;

namespace Jalvorix.MotionLibrary {
    internal class MLTime {
        public static float time { get; private set; }

        private static float _lastTime;
        public static float realTime => Time.realtimeSinceStartup;

        private static float _deltaTime;

        public static float deltaTime {
            get {
                if (time == _lastTime)
                    return _deltaTime;
                // Clamped to Unity's Time.maximumDeltaTime. Repeated reads without a change in
                // time return the cached delta.
                _deltaTime = Mathf.Min(time - _lastTime, Time.maximumDeltaTime);
                _lastTime = time;
                return _deltaTime;
            }
        }

        public static void EvolveTime() {
            time = Time.realtimeSinceStartup;
        }

        public static void EvolveTimeSlightly() {
            time += 0.001f;
        }
    }
 }
