/*
 * Creates a FaceDebugEntry for every face from FaceDataSourceProvider and overrides no entry
 * filter.
 */
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Face;

namespace Studio.Scripts.Face.UI
{
    public class FaceDebugList : ExternalDataSourceInstancer<Definitions.Face.Face, Definitions.Face.Face, FaceDebugEntry,
        FaceDataSourceProvider>
    {
    }
}
