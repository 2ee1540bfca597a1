/*
 * Reports per-frame foot lock values as floats, for each foot by name or by index.
 */
namespace Jalvorix.Smartsuit.Studio.Filters
{
    public interface ILocomotionLockProvider : IFilterFeatures
    {
        float LeftFootLocked(int frame);
        float RightFootLocked(int frame);
        float FootLocked(int frame, int footIndex);
    }
}
