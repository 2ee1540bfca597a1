/*
 * Keeps the default filter list as JSON in PlayerPrefs under one fixed key, serialized with
 * JsonUtility.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
	[CreateAssetMenu(fileName = "PersistorDefaultLiveFiltersJSon.Asset", menuName = "Studio/Persistors/Default live filters json", order = 2)]
	public class SourcePersistorDefaultFiltersJSon : SourcePersistorDefaultFilters
	{
		/// <summary>
		/// Changing this key leaves earlier saves unreachable, so Load returns false until Save
		/// runs again.
		/// </summary>
		const string key = "defaultLiveFilters_1_12";

		public override bool Save(FiltersStaticList filters)
		{
			PlayerPrefs.SetString(key, JsonUtility.ToJson(filters));
			return true;
		}

		public override bool Load(FiltersStaticList filters)
		{
			try
			{
				if (PlayerPrefs.HasKey(key))
				{
					// FromJsonOverwrite fills the caller's existing object, so any field missing
					// from the stored JSON keeps its current value.
					JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(key, ""), filters);
					return true;
				}
				return false;
			}
			catch (System.Exception exception)
			{
				Debug.LogError("Failed to load wifi presets from : " + PlayerPrefs.GetString(key, "") + "\n" + exception.Message + "\n" + exception.StackTrace);
				return false;
			}
		}
	}
}
