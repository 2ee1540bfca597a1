/*
 * Builds and checks a table of geomagnetic values for a list of cities. GatherGeoMags starts a
 * coroutine that queries a remote web service once per city, one second apart. It parses
 * declination, inclination and field strength from each reply and writes the whole list as JSON to
 * the geoMags file, replacing any earlier file. TestGeoMags logs each city's distance to its
 * nearest entry in mags and counts the cities whose distance is 3 or more. GeoMagData holds the
 * gathered list with a nearest-point lookup, and GeoMagInfo is a point with a flat lat/lon
 * distance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;


namespace Jalvorix.Smartsuit.Studio
{
	public class Geo : MonoBehaviour {

		public StudioMagsData mags;
		public StudioGeoCitiesData cities;

		/// <summary>
		/// Paths are resolved under the resources data folder by CrossPlatform.PathData.
		/// </summary>
		private string GeoMagsPath {
			get {
				return Jalvorix.CrossPlatform.PathData("resources", "geoMags.json");
			}
		}

		private string GeoCountriesPath {
			get {
				return Jalvorix.CrossPlatform.PathData("resources", "countrycodetoname.txt");
			}
		}

		private string GeoCitiesPath {
			get {
				return Jalvorix.CrossPlatform.PathData("resources", "worldcitiespop.csv");
			}
		}

		void Start () {
			
		}
		// Update is called once per frame
		void Update () {
		    


		}
		
		public void Test ()
		{
			for ( float lat = -50F; lat <= 50F; lat += 10F) {
				
			}
		}


		[ContextMenu ("Test geo mags")]
		public void TestGeoMags ()
		{
			Debug.Log(mags.Count);

			int count = 0;
			foreach(GeoCity city in cities.allCities)
			{
				GeoMagInfo nearestMag = mags.Get(city.latitude, city.longitude);
				if(nearestMag.Distance(city.latitude, city.longitude) >= 3 /* Lat / lon distance */)
				{
					count++;
				}

				Debug.Log(city + " : " + nearestMag.Distance(city.latitude, city.longitude) + " - ");
			}

			Debug.Log("Found wrong : " + count);
		}

		[ContextMenu ("Process geo mags")]
		public void GatherGeoMags ()
		{
			StartCoroutine(RequestGeoInfo());
		}


		private System.Collections.IEnumerator RequestGeoInfo ()
		{
			GeoMagData tempMags = new GeoMagData();

			// One entry is added per city, in city order, so index i of the result matches city i.
			for(int i = 0; i < cities.allCities.Count; i++)
			{
				var city = cities.allCities[i];
				Debug.Log("Processing " + i + " / " + cities.allCities.Count + " = " + city);

				// The invariant culture makes the decimal separator a dot whatever the machine's
				// locale.
				WWW w = new WWW("http://www.magnetic-declination.com/srvact/?lat=" + city.latitude.ToString(CultureInfo.InvariantCulture) + "&lng=" + city.longitude.ToString(CultureInfo.InvariantCulture) + "&act=1");

				yield return w;

				// A failed request still adds a default GeoMag so that later entries keep their
				// positions.
				if (!String.IsNullOrEmpty( w.error )) 
				{
					Debug.Log("Got error : " + w.error);
	                Debug.Log(w.text);
	                tempMags.Add( 
					            new GeoMag()
					);
				}
				else
				{
					Debug.Log(w.text);

					GeoMag result = new GeoMag();
	                result.longitude = city.longitude;
	                result.latitude = city.latitude;

					// Splits the reply on <br/> tags; segment 0 is read as declination, segment 2
					// as inclination and segment 3 as field strength.
					string[] res = w.text.Split(new string[]{"<br/>"}, StringSplitOptions.RemoveEmptyEntries);

	                if(res[0].StartsWith("+"))
	                {
	                    res[0] = res[0].Substring(1);
	                }

	                // Parse declination
	                float deg = float.Parse(res[0].Split('&')[0], CultureInfo.InvariantCulture);
					// Degrees are the text before the first '&' and minutes the text after the
					// first ';' up to the next apostrophe, so 12&deg; 30' gives 12 and 30.
					float min = float.Parse(res[0].Split(';')[1].Split('\'')[0], CultureInfo.InvariantCulture);

	                // Parse inclination
	                res[2] = res[2].Substring("Inclination: ".Length);

	                if (res[2].StartsWith("+"))
	                {
	                    res[2] = res[2].Substring(1);
	                }

	                float ideg = float.Parse(res[2].Split('&')[0], CultureInfo.InvariantCulture);
					float imin = float.Parse(res[2].Split(';')[1].Split('\'')[0], CultureInfo.InvariantCulture);

	                // Parse field strength
	                res[3] = res[3].Substring("Magnetic field strength:  ".Length);
					// Field strength is the number before the first nT.
					float fieldStrength = float.Parse(res[3].Split(new string[]{"nT"}, StringSplitOptions.RemoveEmptyEntries)[0], CultureInfo.InvariantCulture);

					Debug.Log(deg + ", " + min + " : " + ideg + ", " + imin + " : " + fieldStrength);

					// Degrees and minutes are combined as deg + min/60. For example, 2° 30' gives
					// 2.5. The minutes take the sign of the degree part.
					result.declination = res[0].StartsWith("-") ? deg - min / 60F : deg + min / 60F;

					result.inclination = res[2].StartsWith("-") ? ideg - imin / 60F : ideg + imin / 60F;

					result.fieldStrength = fieldStrength;

					tempMags.Add(result);
				}

				// One-second pause between requests.
				yield return new WaitForSeconds(1);
			}

	        // Any existing file is deleted first; JsonUtility then writes the full list.
	        if (File.Exists(GeoMagsPath))
	        {
	            File.Delete(GeoMagsPath);
	        }

	        Debug.Log("Writting json file.... " + GeoMagsPath + " - " + tempMags.Count);

	        string json = JsonUtility.ToJson( tempMags );

	        File.WriteAllText( GeoMagsPath, json );
	        
		}
	}


	[Serializable ]
	public struct GeoMagData
	{
		/// <summary>
		/// Created on the first Add; a default GeoMagData has a null list and a Count of 0.
		/// </summary>
		public List<GeoMag> mags;

		public void Add (GeoMag mag)
		{
			if(mags == null)
			{
				mags = new List<GeoMag>();
			}

			mags.Add(mag);
		}

		public int Count
		{
			get
			{
				if(mags != null)
				{
					return mags.Count;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Linear nearest search by GeoMag.Distance; because the test is strict less-than, the
		/// earliest of equal distances wins. An empty list throws.
		/// </summary>
		public GeoMag Get( float lat, float lon )
		{
			if(mags.Count == 0)
			{
				throw new Exception("Mags is empty");
			}

			GeoMag result = mags[0];

			foreach(GeoMag mag in mags)
			{
				if(mag.Distance(lat, lon) < result.Distance(lat, lon))
				{
					result = mag;
				}
			}

			return result;
		}

		public GeoMag Get ( GeoCity city )
		{
			return Get(city.latitude, city.longitude);
		}
	}

	[Serializable]
	public class GeoMagInfo : Jalvorix.Smartsuit.IValuable
	{
		public float longitude;
		public float latitude;
		public float x,y,z;

		/// <summary>
		/// Flat distance in degrees: latitude 10, longitude 20 against 13, 24 gives sqrt(9 + 16) =
		/// 5.
		/// </summary>
		public float Distance ( float lat, float lon )
		{
			return Mathf.Sqrt( Mathf.Pow(lat - latitude, 2) + Mathf.Pow(lon - longitude, 2) );
		}
	  
	    /// <summary>
	    /// Returns the same text as ToString.
	    /// </summary>
	    public string AsValue ()
	    {
	        return ToString();
	    }

		public override string ToString ()
		{
			return "Lan:" + latitude + ", Lon:" + longitude + ", x:" + x +", y:" + y +", z:" + z;
		}
	}
}
