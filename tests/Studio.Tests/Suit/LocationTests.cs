using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Suit
{
    [Collection("Player")]
    public class LocationTests
    {
        // The studio's city goes to the suit as geo info: the nearest entry of the magnetic field
        // table (in nT, sent in 1e5 nT) and the gravity expected at that latitude, relative to 1 g.
        [Fact]
        public void CityBecomesTheSuitsGeoInfo()
        {
            Player.Reset();
            var mags = ScriptableObject.CreateInstance<StudioMagsData>();
            mags.rawData = new TextAsset("date type model lat lon alt d i h x y z f\n" +
                                         "2017.5 M K0 0 0 0 0 0 0 0 30000 0 -10000\n" +
                                         "2017.5 M K0 60 18 0 0 0 0 0 15000 1000 50000\n");
            mags.Init();

            var stockholm = mags.GetGeoInfo(59.3f, 18.1f);
            var equator = mags.GetGeoInfo(1f, 1f);

            Assert.Equal(59.3f, stockholm.latitude);
            Assert.Equal(18.1f, stockholm.longitude);
            Assert.Equal(0.15f, stockholm.earthMagFieldX, 5);
            Assert.Equal(0.5f, stockholm.earthMagFieldZ, 5);
            Assert.Equal(-0.1f, equator.earthMagFieldZ, 5);
            Assert.InRange(equator.gravity, 0.995f, stockholm.gravity);
            Assert.InRange(stockholm.gravity, equator.gravity, 1.002f);
        }
    }
}
