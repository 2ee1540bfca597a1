/*
 * Cache entry contract: each entry exposes a string key and a Dispose method.
 */
namespace Jalvorix.MotionLibrary {
internal interface ICacheable
{
    string GetKey();
    void Dispose();
}



}
