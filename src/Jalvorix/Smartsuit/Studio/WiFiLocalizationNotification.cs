/*
 * When the city setting changes, looks up the chosen city and asks every live suit for its stored
 * geo info. Any suit whose coordinates differ is given the magnetic geo data for the city. The
 * counters are reset for each change and are updated from the asynchronous callbacks.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public class WiFiLocalizationNotification : StudioBehavior
	{
		public Sprite sprite;
		Notification notif;

		int successes = 0;
		int failures = 0;
		int total = 0;

		protected override void OnSettingChange(NorreNix.SolutionSettingsManager.Setting setting, object value)
		{
			if (setting == NorreNix.SolutionSettingsManager.Setting.studio_city)
			{
				string name = value.ToString();
				int index = Sources.cities.GetIndex(name);
				GeoCity city = Sources.cities[index] as GeoCity;
				Debug.Log("City selected: " + city);

				total = LiveAliveSuits.Count;
				successes = 0;
				failures = 0;

				foreach (var suit in LiveAliveSuits)
				{
					// The suit is captured so that SetGeoInfo targets the suit that answered.
					var thisSuit = suit;
					thisSuit.GetGeoInfo((info) =>
					{
						Debug.Log("Got GeoInfo: " + info);
						// Coordinates are compared exactly, so any float difference triggers a
						// write, and both branches count as success. Only the failure callback
						// increments failures.
						if (info.longitude != city.longitude || info.latitude != city.latitude)
						{
							var geoInfo = Sources.mags.GetGeoInfo(city.latitude, city.longitude);
							thisSuit.SetGeoInfo(geoInfo);
							successes++;

							Debug.Log("Setting geo info : " + geoInfo);
							Debug.Log("Need to update the info...");
						}
						else
						{
							successes++;
							Debug.Log("Info seems updated...");
						}
					}, () =>
					{
						failures++;
						Debug.LogError("Failed to get GeoInfo...");
					});
				}

			}
		}
	}
}
