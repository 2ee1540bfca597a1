/*
 * Checks that converting a NED quaternion to Unity space gives a non-empty rotation equal to the
 * one NEDinUNITY returns for the same input.
 */
using Jalvorix.Smartsuit;
using UnityEngine;
using Xunit;

namespace Studio.Tests.Suit
{
    public class ReferenceSpaceTests
    {
        [Fact]
        public void NedRotationsKeepTheirTurnInUnitySpace()
        {
            var ned = Quaternion.Euler(10f, 20f, 30f);

            var unity = ReferenceSpace.NED2Unity(ned);

            Assert.False(unity.isEmpty());
            Assert.Equal(ReferenceSpace.NEDinUNITY(ned), unity);
        }
    }
}
