/*
 * Source of the current time, which toggle entries use to read each series' value at that moment.
 */
namespace Studio.Scripts.Graphs
{
    public interface IKnowTime
    {
        float Time { get; }
    }
}
