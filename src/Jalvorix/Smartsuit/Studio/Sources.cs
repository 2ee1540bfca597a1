namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The studio's data sources, as DataSourceManager holds them.
    /// </summary>
    public static class Sources
    {
        public static StudioGeoCitiesData cities => DataSourceManager.I.sources.cities;
        public static StudioGeoCountriesData countries => DataSourceManager.I.sources.countries;
        public static StudioMagsData mags => DataSourceManager.I.sources.mags;
        public static FilterData filters => DataSourceManager.I.sources.filters;
    }
}
