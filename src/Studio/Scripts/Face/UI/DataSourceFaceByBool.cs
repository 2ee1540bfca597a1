/*
 * A concrete DataSourceProviderByBool for Face values drawn from FaceDataSource, with no members
 * of its own.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Face.Shared;

namespace Studio.Scripts.Face.UI
{
    public class DataSourceFaceByBool : DataSourceProviderByBool<Definitions.Face.Face, FaceDataSource>
    {
    }
}
