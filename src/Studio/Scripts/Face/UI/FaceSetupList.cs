/*
 * Lists setup entries for faces from DataSourceFaceByBool, accepting only faces whose Parent is
 * null.
 */
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Face;

namespace Studio.Scripts.Face.UI
{
    public class FaceSetupList : ExternalDataSourceInstancer<Definitions.Face.Face, Definitions.Face.Face, FaceSetupEntry
        , DataSourceFaceByBool>
    {
        protected override bool AcceptEntry(Definitions.Face.Face value)
        {
            return value.Parent == null;
        }
    }
}
