/*
 * Checks a hand-built Transform type against UnityEngine.Transform. It builds two parent-child
 * chains of equal length, feeds both the same random local or world position, rotation and uniform
 * scale, and asserts that the derived values agree. Each UnityTest waits a frame, builds fresh
 * chains through GetTestData, then runs ten rounds of noise, each followed by one comparison
 * helper, with a frame between rounds. The two arrays are index-aligned, so entry i of one chain
 * always gets the same inputs as entry i of the other. Vectors are compared by distance with a
 * tolerance that can grow with the Jalvorix lossy scale, and rotations by an angle under one
 * degree.
 */
#region IMPORTS

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using NUnit.Framework;

using UnityEngine;
using UnityEngine.TestTools;

#endregion IMPORTS

namespace Jalvorix
{
    /// <summary>
    /// Holds only UnityTest coroutines and private helpers; each test keeps its hierarchy in a
    /// local variable, not a field, so no state is shared between tests.
    /// </summary>
    public class TransformRuntimeTest
    {
        /// <summary>
        /// Pairs the two chains built by GetTestData: both arrays have the same length, element 0
        /// is the root of each, and each later element is the child of the one before it.
        /// </summary>
        private class TestData
        {
            public Transform[] jalvorix = null;
            public UnityEngine.Transform[] unity = null;
        }


        /// <summary>
        /// Runs before each test but prepares nothing, since each coroutine builds its own
        /// hierarchies.
        /// </summary>
        [SetUp]
        public void Init()
        {
        }

        
        /// <summary>
        /// Sets local position, rotation and scale on every node, then checks that the world
        /// rotations composed down the chain match Unity's. The first yield lets one frame pass
        /// before any objects are made; each later yield spaces the ten rounds one frame apart.
        /// </summary>
        [UnityTest]
        public IEnumerator Transform_Rotation_Local2World_Test()
        {
            yield return null;

            var data = GetTestData();

            for(int index = 0; index < 10; ++index)
            {
                // Fresh noise each round overwrites every value set in the previous round, so
                // rounds do not build on one another.
                AddLocalNoise(data.jalvorix, data.unity);
                TestRotations(data.jalvorix, data.unity);

                yield return null;
            }
        }


        /// <summary>
        /// Same local noise, but compares world positions, which depend on the rotation and scale
        /// of every ancestor.
        /// </summary>
        [UnityTest]
        public IEnumerator Transform_Position_Local2World_Test()
        {
            yield return null;

            var data = GetTestData();

            for (int index = 0; index < 10; ++index)
            {
                AddLocalNoise(data.jalvorix, data.unity);
                TestPositions(data.jalvorix, data.unity);

                yield return null;
            }
        }


        /// <summary>
        /// Compares lossyScale after local noise, with a tolerance of 1% of the Jalvorix
        /// lossyScale.x and a floor of 0.01.
        /// </summary>
        [UnityTest]
        public IEnumerator Transform_Scale_Local2World_Test()
        {
            yield return null;

            var data = GetTestData();

            for (int index = 0; index < 10; ++index)
            {
                AddLocalNoise(data.jalvorix, data.unity);
                TestScale(data.jalvorix, data.unity);

                yield return null;
            }
        }


        /// <summary>
        /// The World2Local tests assign world position and rotation instead of local ones. They
        /// then compare world values, which still depend on the parents set earlier in the same
        /// pass.
        /// </summary>
        [UnityTest]
        public IEnumerator Transform_Rotation_World2Local_Test()
        {
            yield return null;

            var data = GetTestData();

            for (int index = 0; index < 10; ++index)
            {
                AddWorldNoise(data.jalvorix, data.unity);
                TestRotations(data.jalvorix, data.unity);

                yield return null;
            }
        }


        /// <summary>
        /// World positions are assigned and then read back from both chains after the whole chain
        /// has been written.
        /// </summary>
        [UnityTest]
        public IEnumerator Transform_Position_World2Local_Test()
        {
            yield return null;

            var data = GetTestData();

            for (int index = 0; index < 10; ++index)
            {
                AddWorldNoise(data.jalvorix, data.unity);
                TestPositions(data.jalvorix, data.unity);

                yield return null;
            }
        }


        /// <summary>
        /// localScale is still set locally here, so lossyScale differs from the assigned scale
        /// whenever an ancestor's scale is not 1.
        /// </summary>
        [UnityTest]
        public IEnumerator Transform_Scale_World2Local_Test()
        {
            yield return null;

            var data = GetTestData();

            for (int index = 0; index < 10; ++index)
            {
                AddWorldNoise(data.jalvorix, data.unity);
                TestScale(data.jalvorix, data.unity);

                yield return null;
            }
        }


        /// <summary>
        /// Compares the forward, right and up axes of every node after local noise.
        /// </summary>
        [UnityTest]
        public IEnumerator Transform_Directions_Test()
        {
            yield return null;

            var data = GetTestData();

            for (int index = 0; index < 10; ++index)
            {
                AddLocalNoise(data.jalvorix, data.unity);
                TestDirections(data.jalvorix, data.unity);

                yield return null;
            }
        }


        /// <summary>
        /// Each node gets a new random vector in [-10, 10] per axis, and the same vector goes to
        /// both implementations.
        /// </summary>
        [UnityTest]
        public IEnumerator Transform_TransformPoint_Test()
        {
            yield return null;
            
            var data = GetTestData();

            for (int index = 0; index < 10; ++index)
            {
                AddLocalNoise(data.jalvorix, data.unity);
                TestTransformPoint(data.jalvorix, data.unity);

                yield return null;
            }
        }


        /// <summary>
        /// Direction mapping is checked against the fixed 0.01 tolerance, not a scale-based one.
        /// </summary>
        [UnityTest]
        public IEnumerator Transform_TransformDirection_Test()
        {
            yield return null;
            
            var data = GetTestData();

            for (int index = 0; index < 10; ++index)
            {
                AddLocalNoise(data.jalvorix, data.unity);
                TestTransformDirection(data.jalvorix, data.unity);

                yield return null;
            }
        }


        /// <summary>
        /// Vector mapping includes scale, so its tolerance is scaled by the Jalvorix lossyScale.x.
        /// </summary>
        [UnityTest]
        public IEnumerator Transform_TransformVector_Test()
        {
            yield return null;

            var data = GetTestData();

            for (int index = 0; index < 10; ++index)
            {
                AddLocalNoise(data.jalvorix, data.unity);
                TestTransformVector(data.jalvorix, data.unity);

                yield return null;
            }
        }


        /// <summary>
        /// The inverse tests map a random world vector into each node's local space and widen the
        /// tolerance by the reciprocal of the lossy scale.
        /// </summary>
        [UnityTest]
        public IEnumerator Transform_InverseTransformPoint_Test()
        {
            yield return null;
            
            var data = GetTestData();

            for (int index = 0; index < 10; ++index)
            {
                AddLocalNoise(data.jalvorix, data.unity);
                TestInverseTransformPoint(data.jalvorix, data.unity);

                yield return null;
            }
        }


        [UnityTest]
        public IEnumerator Transform_InverseTransformDirection_Test()
        {
            yield return null;
            
            var data = GetTestData();

            for (int index = 0; index < 10; ++index)
            {
                AddLocalNoise(data.jalvorix, data.unity);
                TestInverseTransformDirection(data.jalvorix, data.unity);

                yield return null;
            }
        }


        [UnityTest]
        public IEnumerator Transform_InverseTransformVector_Test()
        {
            yield return null;
            
            var data = GetTestData();

            for (int index = 0; index < 10; ++index)
            {
                AddLocalNoise(data.jalvorix, data.unity);
                TestInverseTransformVector(data.jalvorix, data.unity);

                yield return null;
            }
        }


        /// <summary>
        /// LookAt overwrites the rotations it checks; the next round's local noise replaces them
        /// again.
        /// </summary>
        [UnityTest]
        public IEnumerator Transform_LookAt_Test()
        {
            yield return null;
            
            var data = GetTestData();

            for (int index = 0; index < 10; ++index)
            {
                AddLocalNoise(data.jalvorix, data.unity);
                TestLookAt(data.jalvorix, data.unity);

                yield return null;
            }
        }

        /// <summary>
        /// Picks one rank from 5 to 9 (the int overload of Random.Range excludes the upper bound)
        /// and builds both chains with it, so each chain holds rank + 1 nodes, 6 to 10 in all.
        /// </summary>
        private TestData GetTestData()
        {
            int hierarchyRank = UnityEngine.Random.Range(5, 10);
            Transform[]           jalvorix = ThreadableTransformsHierarchy(hierarchyRank);
            UnityEngine.Transform[] unity = UnityTransformHierarchy(hierarchyRank);
            return new TestData()
            {
                jalvorix = jalvorix,
                unity = unity
            };
        }


        /// <summary>
        /// Builds a linear chain, not a tree: the first node is the root and each new node is
        /// parented to the node added just before it, so a size of 3 gives four nodes at depths 0
        /// to 3.
        /// </summary>
        private Transform[] ThreadableTransformsHierarchy(int size)
        {
            var t = new List<Transform>();
            t.Add(new Transform());
            for (int index = 0; index < size; ++index)
            {
                var newTransform = new Transform();
                newTransform.SetParent(t.Last());
                t.Add(newTransform);
            }
            return t.ToArray();
        }


        /// <summary>
        /// Mirrors the Jalvorix chain with the transforms of new GameObjects, using the same
        /// parenting order so the indices line up.
        /// </summary>
        private UnityEngine.Transform[] UnityTransformHierarchy(int size)
        {
            var t = new List<UnityEngine.Transform>();
            t.Add(new UnityEngine.GameObject().transform);
            for (int index = 0; index < size; ++index)
            {
                var newTransform = new UnityEngine.GameObject().transform;
                newTransform.SetParent(t.Last());
                t.Add(newTransform);
            }

            return t.ToArray();
        }


        /// <summary>
        /// Draws a position in [-10, 10] per axis, Euler angles in [0, 259] degrees per axis and
        /// one uniform scale in [-2, 2], then writes the same values to the node at that index in
        /// both chains. The scale can come out negative or close to zero, which also affects every
        /// descendant's lossy scale.
        /// </summary>
        private void AddLocalNoise(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            // Loops over the Jalvorix length and uses the same index on the Unity array, which
            // relies on both chains having the same length.
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                var pos = new Vector3(UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f));
                var rot = UnityEngine.Quaternion.Euler(UnityEngine.Random.Range(0.0f, 259.0f), UnityEngine.Random.Range(0.0f, 259.0f), UnityEngine.Random.Range(0.0f, 259.0f));
                var scale = UnityEngine.Random.Range( -2.0f, 2.0f);
                var scaV = new Vector3(scale, scale, scale);

                jalvorix[index].localPosition = pos;
                jalvorix[index].localRotation = rot;
                jalvorix[index].localScale = scaV;

                unity[index].localPosition = pos;
                unity[index].localRotation = rot;
                unity[index].localScale = scaV;
            }
        }


        /// <summary>
        /// Walks from root to leaf, so each node's parent already has this round's values when the
        /// node's own world values are assigned, and later writes never move earlier nodes. Setting
        /// localScale after the world position leaves that position in place but changes the
        /// descendants, which are assigned next.
        /// </summary>
        private void AddWorldNoise(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                var pos = new Vector3(UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f));
                var rot = UnityEngine.Quaternion.Euler(UnityEngine.Random.Range(0.0f, 259.0f), UnityEngine.Random.Range(0.0f, 259.0f), UnityEngine.Random.Range(0.0f, 259.0f));
                var scale = UnityEngine.Random.Range(-2.0f, 2.0f);
                var scaV = new Vector3(scale, scale, scale);

                jalvorix[index].position = pos;
                jalvorix[index].rotation = rot;
                jalvorix[index].localScale = scaV;

                unity[index].position = pos;
                unity[index].rotation = rot;
                unity[index].localScale = scaV;
            }
        }


        /// <summary>
        /// Passes when, at every index, the world rotations differ by less than one degree.
        /// </summary>
        private void TestRotations(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                Assert.IsTrue(Approximately(jalvorix[index].rotation, unity[index].rotation));
            }
        }


        /// <summary>
        /// Compares local rotations and logs the x component of each pair first, so a failing index
        /// can be found in the log.
        /// </summary>
        private void TestLocalRotations(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                UnityEngine.Debug.Log($"R_L{index} {jalvorix[index].localRotation.x} == {unity[index].localRotation.x}");
                Assert.IsTrue(Approximately(jalvorix[index].localRotation, unity[index].localRotation));
            }
        }


        /// <summary>
        /// Compares world positions with the fixed 0.01 tolerance; the log line shows both x values
        /// and the node's lossy scale.
        /// </summary>
        private void TestPositions(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                UnityEngine.Debug.Log($"({jalvorix[index].position.x}, {unity[index].position.x} / {jalvorix[index].lossyScale.x})");

                Assert.IsTrue(Approximately(jalvorix[index].position, unity[index].position));
            }
        }


        /// <summary>
        /// Compares local positions with the fixed 0.01 tolerance, logging all three components of
        /// each side per index.
        /// </summary>
        private void TestLocalPositions(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                UnityEngine.Debug.Log($"{index} ({jalvorix[index].localPosition.x},{jalvorix[index].localPosition.y},{jalvorix[index].localPosition.z}," +
                                      $" -- {unity[index].localPosition.x},{unity[index].localPosition.y},{unity[index].localPosition.z} / {jalvorix[index].lossyScale.x})");

                Assert.IsTrue(Approximately(jalvorix[index].localPosition, unity[index].localPosition));
            }
        }


        /// <summary>
        /// The tolerance comes from the Jalvorix lossyScale.x: a lossy scale of 8 gives 0.08, while
        /// 0.5 gives 0.005, which the floor in Approximately raises to 0.01.
        /// </summary>
        private void TestScale(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                UnityEngine.Debug.Log($"{jalvorix[index].lossyScale.x} : {unity[index].lossyScale.x}");

                Assert.IsTrue(Approximately(jalvorix[index].lossyScale, unity[index].lossyScale, jalvorix[index].lossyScale.x));
            }
        }


        /// <summary>
        /// The three axes use the default factor, so the tolerance is the 0.01 floor.
        /// </summary>
        private void TestDirections(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                Assert.IsTrue(Approximately(jalvorix[index].forward, unity[index].forward));
                Assert.IsTrue(Approximately(jalvorix[index].right, unity[index].right));
                Assert.IsTrue(Approximately(jalvorix[index].up, unity[index].up));
            }
        }


        /// <summary>
        /// TransformPoint applies scale, rotation and position, so its tolerance follows the
        /// Jalvorix lossyScale.x, as in TestScale.
        /// </summary>
        private void TestTransformPoint(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                var vec = new Vector3(UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f));
                Assert.IsTrue(Approximately(jalvorix[index].TransformPoint(vec), unity[index].TransformPoint(vec), jalvorix[index].lossyScale.x));
            }
        }


        /// <summary>
        /// Uses the default tolerance; in Unity, TransformDirection applies rotation only and keeps
        /// the vector's length.
        /// </summary>
        private void TestTransformDirection(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                var vec = new Vector3(UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f));
                Assert.IsTrue(Approximately(jalvorix[index].TransformDirection(vec), unity[index].TransformDirection(vec)));
            }
        }


        /// <summary>
        /// TransformVector applies scale and rotation but not position, so its tolerance grows with
        /// the lossy scale.
        /// </summary>
        private void TestTransformVector(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                var vec = new Vector3(UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f));
                Assert.IsTrue(Approximately(jalvorix[index].TransformVector(vec), unity[index].TransformVector(vec), jalvorix[index].lossyScale.x));
            }
        }


        /// <summary>
        /// The factor is the reciprocal of the lossy scale: a lossyScale.x of 0.25 gives 4, so the
        /// tolerance is 0.04. A lossyScale.x of exactly zero makes the float division infinite, and
        /// the tolerance with it.
        /// </summary>
        private void TestInverseTransformPoint(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                var vec = new Vector3(UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f));
                
                UnityEngine.Debug.Log($"{jalvorix[index].InverseTransformPoint(vec)} == {unity[index].InverseTransformPoint(vec)}");
                Assert.IsTrue(Approximately(jalvorix[index].InverseTransformPoint(vec), unity[index].InverseTransformPoint(vec), 1.0f / jalvorix[index].lossyScale.x));
            }
        }


        /// <summary>
        /// The inverse direction ignores scale in Unity, so the fixed 0.01 tolerance applies.
        /// </summary>
        private void TestInverseTransformDirection(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                var vec = new Vector3(UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f));
                
                UnityEngine.Debug.Log($"{jalvorix[index].InverseTransformDirection(vec)} == {unity[index].InverseTransformDirection(vec)}");
                Assert.IsTrue(Approximately(jalvorix[index].InverseTransformDirection(vec), unity[index].InverseTransformDirection(vec)));
            }
        }


        /// <summary>
        /// Same reciprocal tolerance as TestInverseTransformPoint, since the inverse vector mapping
        /// divides by scale.
        /// </summary>
        private void TestInverseTransformVector(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                var vec = new Vector3(UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f));

                UnityEngine.Debug.Log($"{jalvorix[index].InverseTransformVector(vec)} == {unity[index].InverseTransformVector(vec)}");
                Assert.IsTrue(Approximately(jalvorix[index].InverseTransformVector(vec), unity[index].InverseTransformVector(vec), 1.0f / jalvorix[index].lossyScale.x));
            }
        }


        /// <summary>
        /// Aims each node at a point within 10 units per axis of its current Unity world position.
        /// A parent's LookAt moves its descendants, so the position is read inside the loop after
        /// earlier nodes have turned. The same target goes to both implementations before their
        /// world rotations are compared.
        /// </summary>
        private void TestLookAt(Transform[] jalvorix, UnityEngine.Transform[] unity)
        {
            for (int index = 0; index < jalvorix.Length; ++index)
            {
                var vec = unity[index].position + new Vector3(UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f), UnityEngine.Random.Range(-10.0f, 10.0f));
                jalvorix[index].LookAt(vec);
                unity[index].LookAt(vec);

                UnityEngine.Debug.Log($"{index} {jalvorix[index].localRotation.x}, {jalvorix[index].localRotation.y}, {jalvorix[index].localRotation.z}, {jalvorix[index].localRotation.w}" +
                                      $" == {unity[index].localRotation.x}, {unity[index].localRotation.y}, {unity[index].localRotation.z}, {unity[index].localRotation.w}");
                Assert.IsTrue(Approximately(jalvorix[index].rotation, unity[index].rotation));
            }
        }


        /// <summary>
        /// Returns true when the distance is strictly below max(0.01, 0.01 * |scaleFactor|). A
        /// factor of 3 gives 0.03, and a factor of -0.2 gives 0.002, which the floor raises to
        /// 0.01. Each call logs the distance and the tolerance.
        /// </summary>
        private bool Approximately(Vector3 one, Vector3 two, float scaleFactor = 1.0f)
        {
            scaleFactor = Mathf.Max(0.01f, 0.01f * Mathf.Abs(scaleFactor));

            UnityEngine.Debug.Log($"{Vector3.Distance(one, two)} / {scaleFactor}");
            return Vector3.Distance(one, two) < scaleFactor;
        }


        /// <summary>
        /// Passes when Quaternion.Angle, the angle in degrees between the two rotations, is under
        /// 1, and logs that angle on every call.
        /// </summary>
        private bool Approximately(Quaternion one, Quaternion two, float scaleFactor = 1.0f)
        {
            scaleFactor = Mathf.Max(0.01f, 0.01f * Mathf.Abs(scaleFactor));

            UnityEngine.Debug.Log(Quaternion.Angle(one, two));
            return Quaternion.Angle(one, two) < 1.0f;
        }
    }
}
