/*
 * Creates a Face3DEntry for each face from FaceDataSourceProvider, accepting only faces whose
 * VisibilityState is above zero.
 */
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Face;

namespace Studio.Scripts.Face.UI
{
    public class Face3DList : ExternalDataSourceInstancer<Definitions.Face.Face, Definitions.Face.Face, Face3DEntry,
        FaceDataSourceProvider>
    {
        protected override bool AcceptEntry(Definitions.Face.Face value)
        {
            return value.VisibilityState > 0;
        }
    }
}
