/*
 * Holds one organization's profile, read from a dynamic JSON-like object, and lazily downloads its
 * five images. The constructor reads the id and name, then the optional text fields. It joins
 * locations and services into display strings and parses imdb entries into a url-to-code
 * dictionary, which it mirrors into a data source. Each texture getter returns the cached texture,
 * or returns null while it may start a fetch through the fetch controller. The fetch callback
 * stores the texture and clears the matching progressor, which also feeds the progress properties.
 * Cache key and value both come from the id.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using Jalvorix.MotionLibrary.Extensions;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Jalvorix.MotionLibrary
{
	[Serializable]
	internal class MotionLibraryOrganization : IModel, IDisposable, ICacheable, Jalvorix.Smartsuit.IValuable
	{
		[SerializeField] private string id;
		[SerializeField] private string name;
		[SerializeField] private string website;
		[SerializeField] private string email;
		[SerializeField] private StudioStringData locations;
		[SerializeField] private DictionaryValuableDataSource imdbSource;
		/// <summary>
		/// Maps each parsed url to its code. It is filled only by the constructor, and a later
		/// entry with the same url replaces an earlier one.
		/// </summary>
		[SerializeField] private Dictionary<string, string> imdb;
		[SerializeField] private bool verified;
		[SerializeField] private List<string> services;
		[SerializeField] private string shortDescription;
		[SerializeField] private bool preferredPartner;
		[SerializeField] private string shortName;
		[SerializeField] private bool follow;

		[SerializeField] private string profilePicUrl;
		[SerializeField] private string bannerUrl;

		[SerializeField]
		private Texture bannerTexture;

		[SerializeField]
		private Texture bannerSquareTexture;

		[SerializeField]
		private Texture logoTexture;

		[SerializeField]
		private Texture logoColorTexture;

		[SerializeField]
		private Texture logoGreyTexture;

		[MotionLibraryInject] private MotionLibraryStateStore State { get; set; }
		/// <summary>
		/// Set only in the constructor and left null when there are no locations; ServicesText
		/// behaves the same way for services.
		/// </summary>
		public string LocationsText { get; }
		public string ServicesText { get; }

		/// <summary>
		/// Each progressor is set when its fetch starts and cleared by that fetch's callback. While
		/// one is set, its getter will not start another fetch.
		/// </summary>
		private FetchProgressor bannerProgressor;
		private FetchProgressor bannerSquareProgressor;
		private FetchProgressor logoProgressor;
		private FetchProgressor logoColorProgressor;
		private FetchProgressor logoGreyProgressor;

		public string ID => this.id;
		public string Name => this.name;
		/// <summary>
		/// Falls back to the full name when short_name was missing.
		/// </summary>
		public string ShortName => this.shortName ?? this.name;
		public string Description => this.shortDescription;
		public string Email => this.email;
		public string Website => this.website;
		public Dictionary<string, string> Imdb => this.imdb;
		public StudioStringData Locations => this.locations;
		public DictionaryValuableDataSource ImdbSource => imdbSource;
		public List<string> Services => services;
		public bool Verified => verified;
		public bool PreferredPartner => preferredPartner;
		public bool Follow => follow;

		/// <summary>
		/// Holds values of Time.realtimeSinceStartup in seconds, starting at 0. This means no
		/// getter can start a fetch until more than 4 seconds after startup.
		/// </summary>
		private double lastBannerSquareDownloadTime;
		private double lastBannerDownloadTime;
		private double lastLogoDownloadTime;
		private double lastLogoColorDownloadTime;
		private double lastLogoGreyDownloadTime;

		public Texture BannerSquareTexture
		{
			get
			{
				if (bannerSquareTexture != null) 
					return bannerSquareTexture;
				// Throttle example: if a callback at t=11 delivers a null texture, a getter call
				// at t=12 does nothing, while a call at t=14.1 fetches again if the last attempt
				// began at t=10.
				if (bannerSquareProgressor == null && Time.realtimeSinceStartup - lastBannerSquareDownloadTime > 4)
				{
					lastBannerSquareDownloadTime = Time.realtimeSinceStartup;
					FetchSquareBanner();
				}

				// Callers get null until the download lands, so they must poll again, for example
				// on every frame they draw.
				return null;
			}
		}

		public Texture BannerTexture
		{
			get
			{
				if (bannerTexture != null) 
					return bannerTexture;
				if (bannerProgressor == null && Time.realtimeSinceStartup - lastBannerDownloadTime > 4)
				{
					lastBannerDownloadTime = Time.realtimeSinceStartup;
					FetchBanner();
				}

				return null;
			}
		}

		public Texture LogoTexture
		{
			get
			{
				if (logoTexture != null) 
					return logoTexture;
				if (logoProgressor == null && Time.realtimeSinceStartup - lastLogoDownloadTime > 4)
				{
					lastLogoDownloadTime = Time.realtimeSinceStartup;
					FetchLogo();
				}

				return null;
			}
		}
		public Texture LogoColorTexture
		{
			get
			{
				if (logoColorTexture != null) 
					return logoColorTexture;
				if (logoColorProgressor == null && Time.realtimeSinceStartup - lastLogoColorDownloadTime > 4)
				{
					lastLogoColorDownloadTime = Time.realtimeSinceStartup;
					FetchColorLogo();
				}

				return null;
			}
		}
		public Texture LogoGreyTexture
		{
			get
			{
				if (logoGreyTexture != null) 
					return logoGreyTexture;
				if (logoGreyProgressor == null && Time.realtimeSinceStartup - lastLogoGreyDownloadTime > 4)
				{
					lastLogoGreyDownloadTime = Time.realtimeSinceStartup;
					FetchGreyLogo();
				}

				return null;
			}
		}

		/// <summary>
		/// Reads 0 both before a fetch starts and after its callback clears the progressor.
		/// </summary>
		public float BannerProgress => bannerProgressor?.Progress ?? 0;
		public float BannerSquareProgress => bannerSquareProgressor?.Progress ?? 0;
		public float LogoProgress => logoProgressor?.Progress ?? 0;
		public float LogoColorProgress => logoColorProgressor?.Progress ?? 0;
		public float LogoGreyProgress => logoGreyProgressor?.Progress ?? 0;

		public MotionLibraryOrganization(dynamic data)
		{
			this.InjectProperties();

			this.locations = new StudioStringData();
			this.imdbSource = new DictionaryValuableDataSource();

			// Only these two keys are read without the null-conditional, so they are expected to
			// be present.
			this.id = data["id"].ToObject<string>();
			this.name = data["name"].ToObject<string>();
			
			this.shortName = data["short_name"]?.ToObject<string>();
			this.shortDescription = data["short_description"]?.ToObject<string>();
			this.email = data["email"]?.ToObject<string>();
			this.website = data["website"]?.ToObject<string>();

			var jStr_locations = data["locations"];
			List<string> _locations = jStr_locations?.ToObject<List<string>>();
			var _locationsText = new System.Text.StringBuilder();
			if (_locations?.Count > 0)
			{
				foreach (var location in _locations)
				{
					this.locations.Add(new StringValuable { value = location });
					_locationsText.Append(location).Append(" | ");
				}

				// Drops the trailing " | ", so ["A","B"] becomes "A | B | " and then "A | B".
				_locationsText.Remove(_locationsText.Length - 3, 3);
				this.LocationsText = _locationsText.ToString();
			}

			var jStr_imdb = data["imdb"];
			List<string> _imdb = jStr_imdb?.ToObject<List<string>>();
			this.imdb = new Dictionary<string, string>();
			if (_imdb != null && _imdb.Count > 0)
				foreach (var item in _imdb)
				{
					// For "code1 page1", the space is at index 5, so i=6, url="page1" and
					// code="code1". With no space, i=0, so code is empty and the entry is skipped.
					var i = item.Trim().IndexOf(' ') + 1;
					var url = item.Remove(0, i).Trim();
					var code = item.Remove(i).Trim();
					if (!String.IsNullOrEmpty(url) && !String.IsNullOrEmpty(code))
					{
						this.imdb[url] = code;
					}
				}

			// Copies every parsed pair into imdbSource, which stays empty when there were no imdb
			// entries.
			foreach (var item in imdb)
			{
				imdbSource.Add((DictionaryValuable)item);
			}

			var jStr_services = data["services"];
			List<string> _services = jStr_services?.ToObject<List<string>>();
			// Stays null when the services key is missing, so Services can return null.
			this.services = _services;
			var _servicesText = new System.Text.StringBuilder();
			if (this.services?.Count > 0)
			{
				foreach (var item in this.services)
				{
					_servicesText.Append(item).Append(", ");
				}

				// Drops the trailing ", " left by the loop, so ["a","b"] becomes "a, b".
				_servicesText.Remove(_servicesText.Length - 2, 2);
				this.ServicesText = _servicesText.ToString();
			}

			// A missing key counts as false, for this flag and for preferred_partner.
			this.verified = data["verified"] == null ? false : data["verified"].ToObject<bool>();
			this.preferredPartner = data["preferred_partner"] == null ? false : data["preferred_partner"].ToObject<bool>();
		}

		/// <summary>
		/// Resolves the fetch controller at call time and keeps the returned progressor until the
		/// callback stores the texture. The other four fetch methods follow the same pattern for
		/// their own image.
		/// </summary>
		private void FetchBanner()
		{
			var fetchController = (IFetchController)DependencyInitializer.Get(typeof(IFetchController));
			this.bannerProgressor = fetchController.FetchOrganizationBanner(ID, texture =>
			{
				this.bannerTexture = texture;
				bannerProgressor = null;
			});
		}

		private void FetchSquareBanner()
		{
			var fetchController = (IFetchController)DependencyInitializer.Get(typeof(IFetchController));
			this.bannerSquareProgressor = fetchController.FetchOrganizationSquareBanner(ID, texture =>
			{
				this.bannerSquareTexture = texture;
				bannerSquareProgressor = null;
			});
		}

		/// <summary>
		/// Odin's Button exposes this in the inspector. It calls FetchBanner directly, skipping the
		/// getter's four-second throttle and its in-flight check.
		/// </summary>
		[Button] public void FetcBannerPublic() => FetchBanner();

		private void FetchLogo()
		{
			var fetchController = (IFetchController)DependencyInitializer.Get(typeof(IFetchController));
			this.logoProgressor = fetchController.FetchOrganizationLogo(ID, texture =>
			{
				this.logoTexture = texture;
				logoProgressor = null;
			});
		}

		private void FetchColorLogo()
		{
			var fetchController = (IFetchController)DependencyInitializer.Get(typeof(IFetchController));
			this.logoColorProgressor = fetchController.FetchOrganizationColorLogo(ID, texture =>
			{
				this.logoColorTexture = texture;
				logoColorProgressor = null;
			});
		}

		private void FetchGreyLogo()
		{
			var fetchController = (IFetchController)DependencyInitializer.Get(typeof(IFetchController));
			this.logoGreyProgressor = fetchController.FetchOrganizationGreyLogo(ID, texture =>
			{
				this.logoGreyTexture = texture;
				logoGreyProgressor = null;
			});
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// The cache key is the organization id, which is also what AsValue returns.
		/// </summary>
		public string GetKey() => this.id;

		public string AsValue() => ID;
	}
}
