/*
 * Contract exposing a read-only BoolVariable as its Value.
 */
namespace Studio.Scripts.Definitions.Variables.Provider
{
    public interface IProvideVariable
    {
        BoolVariable Value { get; }
    }
}
