using System;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// A city of the location list; settings store it by name.
    /// </summary>
    [Serializable]
    public class GeoCity : IValuable
    {
        public string name;
        public string country;
        public string iso2Country;
        public float latitude;
        public float longitude;

        public string AsValue()
        {
            return name;
        }

        public override string ToString()
        {
            return name + ", " + country + " (" + latitude + ", " + longitude + ")";
        }
    }

    /// <summary>
    /// A country of the location list; settings store it by full name.
    /// </summary>
    [Serializable]
    public class GeoCountry : IValuable
    {
        public string fullname;
        public string iso2Code;
        public string iso3Code;

        public string AsValue()
        {
            return fullname;
        }
    }

    /// <summary>
    /// The magnetic field at a place, as the Geo editor tool looks it up per city.
    /// </summary>
    [Serializable]
    public class GeoMag
    {
        public float latitude;
        public float longitude;
        public float declination;
        public float inclination;
        public float fieldStrength;

        /// <summary>
        /// Plain distance in degrees, as GeoMagInfo measures it.
        /// </summary>
        public float Distance(float lat, float lon)
        {
            return UnityEngine.Mathf.Sqrt(UnityEngine.Mathf.Pow(lat - latitude, 2) + UnityEngine.Mathf.Pow(lon - longitude, 2));
        }
    }
}
