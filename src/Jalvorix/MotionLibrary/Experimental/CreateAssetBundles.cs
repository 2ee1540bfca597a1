/*
 * Declares the internal class CreateAssetBundles, which has no members.
 */
namespace Jalvorix.MotionLibrary.Experimental {
    internal class CreateAssetBundles
    {
    }
}
