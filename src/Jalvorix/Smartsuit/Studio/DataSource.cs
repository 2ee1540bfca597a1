/*
 * Serializable bundle of cities, countries, mags, filters and playback-actor data.
 */
using System;

namespace Jalvorix.Smartsuit.Studio {
[Serializable]
public struct DataSource {
    public StudioGeoCitiesData cities;
    public StudioGeoCountriesData countries;
    public StudioMagsData mags;
    public FilterData filters;
    public DataSourcePlaybackActors playbacks;
}
}
