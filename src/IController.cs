/// <summary>
/// Runs with an untyped argument array, so implementers define the expected count, order and types.
/// </summary>
internal interface IController
{
    void Execute(params object[] input);
}
