/*
 * Serialized property that also reports an integer version for its format.
 */
namespace Studio.Scripts.Definitions
{
    public interface IHaveVersionedSerializedProperty: IHaveSerializedProperty
    {
        int SerializedPropertyVersion { get; }
    }
}
