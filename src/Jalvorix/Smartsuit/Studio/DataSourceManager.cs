/*
 * Tracks which city from the data source is currently selected. It loads the city from the stored
 * studio_city setting on Start and updates it whenever the city or country setting changes. It
 * also initializes the source filters once, at Start.
 */
using Jalvorix.Smartsuit;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Jalvorix.Smartsuit.Studio
{
    public class DataSourceManager : StudioBehavior
    {
        public static DataSourceManager I;
        public DataSource sources;


        public GeoCity selectedCity { get; private set; }

        /// <summary>
        /// Matches by exact float equality of latitude and longitude, not by city name.
        /// </summary>
        public bool IsGeoInfoSelected(SmartsuitGeoInfo info)
        {
            return selectedCity.latitude == info.latitude && selectedCity.longitude == info.longitude;
        }

        private void Awake()
        {
            I = this;
        }

        private void Start()
        {
            base.Start();

            var currentCityName =
                GetSetting<string>(NorreNix.SolutionSettingsManager.Setting.studio_city);
            // A negative index from GetIndex is clamped to 0, so a name that is not found falls
            // back to the first city in the list.
            var index = Mathf.Max(0, sources.cities.GetIndex(currentCityName));
            selectedCity = sources.cities.Data[index];

            sources.filters.Init();
        }

        protected override void OnSettingChange(NorreNix.SolutionSettingsManager.Setting setting,
            object value)
        {
            // A city change looks up the new name the same way Start does, while a country change
            // always resets to the first entry of the city list.
            if (setting == NorreNix.SolutionSettingsManager.Setting.studio_city)
            {
                var currentCityName = value.ToString();
                var index = Mathf.Max(0, sources.cities.GetIndex(currentCityName));
                selectedCity = sources.cities.Data[index];
            }
            else if (setting == NorreNix.SolutionSettingsManager.Setting.studio_country)
            {
                //Set default city of the country.
                selectedCity = sources.cities.Data[0];
            }
        }
    }
}
