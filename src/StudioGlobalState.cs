/*
 * Abstract passable state, with a concrete check that passes while the coms string data holds at
 * least one entry.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using UnityEngine;


public abstract class StudioGlobalState : StudioPassable
{
    public override abstract bool Pass();
}

public class StudioGlobalNoHub : StudioGlobalState
{
    public StudioStringData coms;
    public override bool Pass()
    {
        return coms.Count > 0;
    }
}
