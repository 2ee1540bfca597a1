/*
 * Keeps a tooltip filled with location data for the studio city setting. It shows the city's name
 * and country plus the latitude, longitude, magnetic field components and gravity looked up from
 * the city's coordinates. The text is built on Start from the current setting and rebuilt through
 * the StudioBehavior callback whenever that setting changes.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    public class CityInfoTip : StudioBehavior {
        private GeoCity city;
        public Tooltip tip;

        private void Start() {
            base.Start();
            if (!tip) {
                tip = this.GetComponentPerformance<Tooltip>();
            }

            ChangeTip(this.GetSetting<string>(NorreNix.SolutionSettingsManager.Setting.studio_city));
        }

        protected override void OnSettingChange(NorreNix.SolutionSettingsManager.Setting setting, object value) {
            if (setting == NorreNix.SolutionSettingsManager.Setting.studio_city) {
                ChangeTip(value.ToString());
            }
        }

        private void ChangeTip(string cityStr) {
            // A negative index from GetIndex is raised to 0, so an unknown city name falls back to
            // the first city in the list.
            var index = Mathf.Max(0, Sources.cities.GetIndex(cityStr));
            city = Sources.cities.Data[index];
            var info = Sources.mags.GetGeoInfo(city.latitude, city.longitude, 2f);
            tip.tip = "Location information for " + city.name + ", " + city.country
                      + "\n - Latitude:\t\t\t" + info.latitude
                      + "\n - Longitude:\t\t" + info.longitude
                      + "\n - MagneticField:\t" + info.earthMagFieldX + ", " + info.earthMagFieldZ
                      + "\n - Gravity:\t\t\t\t" + info.gravity;
        }
    }
}
