/*
 * Contract exposing a read-only Face instance for callers to read.
 */
namespace Studio.Scripts.Definitions.Face
{
    public interface IFaceProvider
    {
        Face Face { get; }
    }
}
