/*
 * Holds a grid of geomagnetic samples parsed from a text asset and answers position queries with
 * the nearest sample. GetGeoInfo combines that sample's X and Z field values with a latitude-based
 * gravity estimate. CreateInputFile writes the grid of positions, three degrees apart, into a text
 * file in the parent folder of appProviderPath.
 */
using System;
using System.IO;
using System.Globalization;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "Mags.Asset", menuName = "Studio/Sources/Studio Data Mags", order = 2)]
    public class StudioMagsData : StudioDataSource<GeoMagInfo>
    {
        public string appProviderPath;

        public TextAsset rawData;
        const float oneGrav = 9.81566f;

        [ContextMenu("Initialize")]
        public override void Init()
        {

            Clear();

            var lines = rawData.text.Split('\n');
            for (int i = 1; i < lines.Length; i++)
            {
                if (string.IsNullOrEmpty(lines[i]))
                    continue;

                // Fields are separated by runs of spaces; columns 3 and 4 give latitude and
                // longitude, and 10 to 12 give the x, y and z values. A line that does not parse
                // throws and stops Init.
                var pieces = lines[i].Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                this._data.Add(new GeoMagInfo
                {
                    latitude = float.Parse(pieces[3], CultureInfo.InvariantCulture),
                    longitude = float.Parse(pieces[4], CultureInfo.InvariantCulture),
                    x = float.Parse(pieces[10], CultureInfo.InvariantCulture),
                    y = float.Parse(pieces[11], CultureInfo.InvariantCulture),
                    z = float.Parse(pieces[12], CultureInfo.InvariantCulture),

                });

            }


        }

        [ContextMenu("CreateInputFile")]
        public void CreateInputFile()
        {
            var webPath = CrossPlatform.ParentFolder(appProviderPath);

            using (StreamWriter sw = new StreamWriter(CrossPlatform.Path(webPath, "studioInput.txt")))
            {
                // Latitudes -90 to 87 and longitudes -180 to 177 in steps of 3 give 60 × 120 =
                // 7200 lines.
                for (float lat = -90; lat < 90; lat += 3)
                {
                    for (float lon = -180; lon < 180; lon += 3)
                    {
                        sw.WriteLine("2017.5 M K0 " + lat + " " + lon);
                    }
                }
            }
        }

        /// <summary>
        /// Linear nearest-sample search by Distance; on a tie the earlier sample wins, and an empty
        /// list throws.
        /// </summary>
        public GeoMagInfo Get(float lat, float lon)
        {
            if (_data.Count == 0)
            {
                throw new Exception("Mags is empty");
            }
            GeoMagInfo result = _data[0];
            foreach (var geo in _data)
            {
                if (geo.Distance(lat, lon) < result.Distance(lat, lon))
                {
                    result = geo;
                }
            }
            return result;
        }


        [ContextMenu("Test")]
        public void Test()
        {
            Debug.LogError(Get(37, -122));
        }



        public SmartsuitGeoInfo GetGeoInfo(float latitude, float longitude, float height = 0)
        {
            var mags = Get(latitude, longitude);

            //gravity
            var pi = Mathf.PI;
            var radiansLatitude = latitude * pi / 180f;
            // Gravity at zero height depends only on latitude. At 0° both sine terms vanish and
            // g_expected is 9.780327; at 90° it is 9.780327 × 1.0053024 ≈ 9.8322. Height lowers it
            // by 3.086e-6 per unit, and dividing by oneGrav gives a ratio of about 0.9964 at the
            // equator and 1.0017 at the pole.
            var g_expected = 9.780327f * (1f + 0.0053024f * Mathf.Pow(Mathf.Sin(radiansLatitude), 2) - 0.0000058f * Mathf.Pow(Mathf.Sin(2 * radiansLatitude), 2));
            var delta_g = -3.086f * Mathf.Pow(10, -6) * height;
            var gravity = (g_expected + delta_g) / oneGrav;

            // The field values are scaled down by 100000, and y is not passed on.
            return new SmartsuitGeoInfo
            {
                latitude = latitude,
                longitude = longitude,
                earthMagFieldX = mags.x / 100000f,
                earthMagFieldZ = mags.z / 100000f,
                gravity = gravity
            };
        }
    }
}
