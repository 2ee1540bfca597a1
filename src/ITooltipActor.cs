/// <summary>
/// A component that gives the tooltip text of its object.
/// </summary>
public interface ITooltipActor
{
    string GetTooltip();
}
