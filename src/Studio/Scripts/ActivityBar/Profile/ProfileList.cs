/*
 * Instantiates a ProfileEntry for each body profile from ProfileProvider.
 */
using Jalvorix.Smartsuit;

namespace Studio.Scripts.ActivityBar.Profile
{
    public class ProfileList : Definitions.DataSourceProvider.ExternalDataSourceInstancer<BodyModel,
        BodyModel, ProfileEntry, ProfileProvider>
    {
    }
}
