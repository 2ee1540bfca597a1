/*
 * Serves the cities of one selected country. Init parses a CSV asset into allCities. OnEnable
 * groups those cities under each country name from the countries source, picks the country named
 * by the studio_country setting and exposes its cities sorted by name. The setting-change handler
 * repeats that selection and raises a data change. Cities whose country name is not in the
 * countries source are left out of every group.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "Cities.Asset", menuName = "Studio/Sources/Studio Data Cities", order = 2)]
    public class StudioGeoCitiesData : StudioDataSource<GeoCity>
    {

        [HideInInspector]
        public List<GeoCity> allCities = new List<GeoCity>();
        public StudioGeoCountriesData countries;
        public TextAsset rawDataCSV;
        /// <summary>
        /// Maps a country fullname to its cities; it is filled in OnEnable, so the setting handler
        /// relies on OnEnable having run.
        /// </summary>
        private Dictionary<string, List<GeoCity>> countriesToCities = new Dictionary<string, List<GeoCity>>();

        void Awake()
        {

        }

        void OnEnable()
        {
            NorreNix.SolutionSettingsManager.OnSettingChange += SolutionSettingsManager_OnSettingChange;
            countriesToCities.Clear();
            // Every country gets an entry, even one with no cities, so looking up the selected
            // country by fullname finds a list.
            for (int i = 0; i < countries.Count; i++)
            {
                var country = countries[i] as GeoCountry;
                if (!countriesToCities.ContainsKey(country.fullname))
                {
                    countriesToCities.Add(country.fullname, new List<GeoCity>());
                }
            }
            var number = 0;
            foreach (var city in allCities)
            {

                if (countriesToCities.ContainsKey(city.country))
                {
                    number++;
                    countriesToCities[city.country].Add(city);
                }

            }
            

            var setCountry = NorreNix.SolutionSettingsManager.GetString(NorreNix.SolutionSettingsManager.Setting.studio_country);
            // Any negative index from GetIndex is raised to 0, selecting the first country
            // instead.
            var selectedCountryIndex = Mathf.Max(0, countries.GetIndex(setCountry));
            var selectedCountry = countries[selectedCountryIndex] as GeoCountry;
            _data = countriesToCities[selectedCountry.fullname];
            _data = _data.OrderBySlow(x => x.name).ToListSlow();
        }

        [ContextMenu("Initialize")]
        public override void Init()
        {
            // Clear also empties allCities, so each Init run rebuilds the city list from scratch;
            // the loop below skips the first CSV line.
            Clear();
            _data.Clear();
            var lines = rawDataCSV.text.Split('\n');
            Debug.LogError("Parsing : " + lines.Length + " lines");
            for (int i = 1; i < lines.Length; i++)
            {
                if (string.IsNullOrEmpty(lines[i]))
                    continue;

                // Splitting on quote marks alternates between unquoted and quoted text: even parts
                // are split on commas with empty entries dropped, and odd parts are kept whole.
                // Example: a,"b,c",d splits into a, "b,c" and d, so commas inside quotes stay in
                // the field. Empty unquoted fields vanish and shift the later columns.
                var invisibleQuotes = lines[i].Split('"');
                var pieces = new List<string>();
                try
                {
                    for (int ii = 0; ii < invisibleQuotes.Length; ii++)
                    {
                        if (ii % 2 == 0)
                        {

                            var sPieces = invisibleQuotes[ii].Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                            pieces.AddRange(sPieces);
                        }
                        else
                        {
                            pieces.Add(invisibleQuotes[ii]);
                        }
                    }
                    // Column 0 is the city name, 2 and 3 are latitude and longitude read with
                    // invariant culture, 5 is the trimmed country name and 6 is stored lowercased
                    // as iso2Country.
                    allCities.Add(new GeoCity()
                    {
                        country = pieces[5].Trim(),
                        iso2Country = pieces[6].ToLowerInvariant(),
                        name = pieces[0],
                        latitude = float.Parse(pieces[2], CultureInfo.InvariantCulture),
                        longitude = float.Parse(pieces[3], CultureInfo.InvariantCulture)
                    });

                }
                catch (Exception e)
                {
                    Debug.Log("line: " + lines[i]);
                    Debug.Log("quotes: " + invisibleQuotes.Length);
                    foreach (var q in pieces)
                    {
                        Debug.Log(q);
                    }
                    // A bad line logs its content and parts, then aborts Init by throwing; cities
                    // parsed before it remain in allCities.
                    throw new Exception("failed...\n" + e.StackTrace);
                }
            }

        }

        [ContextMenu("Clear")]
        public override void Clear()
        {
            allCities.Clear();
            base.Clear();
        }

        private void SolutionSettingsManager_OnSettingChange(NorreNix.SolutionSettingsManager.Setting setting, object value)
        {
            if (setting == NorreNix.SolutionSettingsManager.Setting.studio_country)
            {
                var setCountry = value.ToString();
                var selectedCountryIndex = Mathf.Max(0, countries.GetIndex(setCountry));
                var selectedCountry = countries[selectedCountryIndex] as GeoCountry;
                _data = countriesToCities[selectedCountry.fullname];
                _data = _data.OrderBySlow(x => x.name).ToListSlow();
                TriggerDataChange();
            }
        }

    }
}
