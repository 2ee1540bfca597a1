/*
 * Contract exposing a property object that can be read only.
 */
namespace Studio.Scripts.Definitions
{
    public interface IHaveReadOnlySerializedProperty
    {
        object Property { get; }
    }
}
