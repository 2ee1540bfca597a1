/*
 * Supplies body profiles from a single DataSourceBodyProfiles source.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.ActivityBar.Profile
{
    public class ProfileProvider : DataSourceProviderSingle<BodyModel, DataSourceBodyProfiles>
    {
    }
}
