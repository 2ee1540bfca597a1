/*
 * Adds a readable and writable SmartsuitStudioActor to the studio panel contract.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public interface IStudioActorPanel : IStudioPanel
    {
        public SmartsuitStudioActor Actor { get; set; }
    }
}
