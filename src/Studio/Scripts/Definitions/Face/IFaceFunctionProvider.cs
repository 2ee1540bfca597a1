/*
 * Contract with paired calls that start and stop face tracking.
 */
namespace Studio.Scripts.Definitions.Face
{
    public interface IFaceFunctionProvider
    {
        void StartTracking();
        void StopTracking();
    }
}
