/*
 * Raises a two-string event with a fixed first argument and the license's primary plan as text.
 * When the license value is null, it falls back to Free.
 */
using NorreNix;
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public class DoubleStringRaisePlanBehaviour : MonoBehaviour
{
    [SerializeField]
    private string _firstArg = "upgrade_click";
    [SerializeField]
    private StudioEventStringString _event;
    [SerializeField]
    private LicenseVariable _license;

    public void Raise()
    {
        var primaryPlan = _license.Value?.PrimaryPlan 
            ?? PrimaryPlan.Free;

        _event.Raise(_firstArg, primaryPlan.ToString());
    }
}
}
